/*
 * Keeps the hero display on the chosen hero index. The index is set at Start and set again
 * whenever the hero room is toggled, whether it opens or closes.
 */
using TDCore;
using UnityEngine;

public class UIMuiltiplayerStart : MonoBehaviour {
	public UIHero uiHero;

	void Start() {
		if (Singleton<GUIEvents>.Instance != null) {
			Singleton<GUIEvents>.Instance.OnToggleHeroRoom.AddListener(OnToggleHeroRoom);
		}
		uiHero.HeroIndex = HeroesProgressManager.ChoosenHeroIndex;
	}

	void OnDestroy () {
		if (Singleton<GUIEvents>.Instance != null) {
			Singleton<GUIEvents>.Instance.OnToggleHeroRoom.RemoveListener(OnToggleHeroRoom);
		}
	}

	void OnToggleHeroRoom(bool isShown) {
		uiHero.HeroIndex = HeroesProgressManager.ChoosenHeroIndex;
	}
}
