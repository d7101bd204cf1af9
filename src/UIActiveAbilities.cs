/*
 * Adds a button for each ability name the active abilities manager announces. Start attaches
 * AddAbility to its OnAdded event, and OnDestroy detaches it; each name instantiates a button
 * under the pivot.
 */
using TDCore;
using UnityEngine;

public class UIActiveAbilities : MonoBehaviour {
	public UIActiveAbilityButton abilityButtonPrefab;
	public Transform buttonsPivot;

	void Start() {
		ActiveAbilitiesManager.DoOnInstanced(instance => {
			instance.OnAdded.AddListener(AddAbility);
		});
	}

	void OnDestroy() {
		ActiveAbilitiesManager.DoOnInstanced(instance => {
			instance.OnAdded.RemoveListener(AddAbility);
		});
	}

	void AddAbility(string abilityName) {
		// Without a prefab or pivot, an announced ability is ignored, and no button is created for
		// it later.
		if (abilityButtonPrefab == null || buttonsPivot == null) {
			return;
		}

		var newElement = Instantiate(abilityButtonPrefab, buttonsPivot, false);
		newElement.Build(abilityName);
	}
}
