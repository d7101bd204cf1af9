/*
 * Creates a button for each hero the HeroesSpawner reports as spawned. Awake passes the current
 * spawner to SetHeroesSpawner. If there is none yet, it waits on OnInstanceChanged; once a spawner
 * arrives, it stops waiting and subscribes Add to OnHeroSpawned.
 */
using TDCore;
using UnityEngine;

public class UIActiveHeroes : MonoBehaviour {
	public UIActiveHeroButton buttonPrefab;
	public Transform buttonsPivot;

	void Awake () {
		SetHeroesSpawner(HeroesSpawner.Instance);
	}
	
	void SetHeroesSpawner(HeroesSpawner spawner) {
		if (spawner) {
			HeroesSpawner.OnInstanceChanged.RemoveListener(SetHeroesSpawner);
			spawner.OnHeroSpawned.AddListener(Add);
		} else {
			HeroesSpawner.OnInstanceChanged.AddListener(SetHeroesSpawner);
		}
	}

	void Add(GameObject hero) {
		if (buttonPrefab == null || buttonsPivot == null) {
			return;
		}

		var heroInfo = NullableSingleton<Infos>.Instance.heroesInfo[hero];
		var newElement = Instantiate(buttonPrefab, buttonsPivot, false);
		newElement.Build(hero, heroInfo);
	}
}
