/*
 * Shows a loading icon until the current user's leaderboard item exists, then shows the main
 * content. Start subscribes to the item-changed event and checks once immediately; OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class UIWaitForCurrentLeaderboardItem : UILoadingContentAbstract {
	void Start() {
		var instance = Singleton<FirebaseUsersManager>.Instance;
		if (instance != null) {
			instance.OnCurrentLeaderboardItemChanged.AddListener(OnCurrentLeaderboardItemChanged);

			OnCurrentLeaderboardItemChanged();
		}
	}

	void OnDestroy() {
		var instance = Singleton<FirebaseUsersManager>.Instance;
		if (instance == null) {
			return;
		}
		instance.OnCurrentLeaderboardItemChanged.RemoveListener(OnCurrentLeaderboardItemChanged);
	}

	void OnCurrentLeaderboardItemChanged() {
		// Loading turns back on if the item becomes null again.
		ToggleLoading(isLoading: Singleton<FirebaseUsersManager>.Instance.CurrentLeaderboardItem == null);
	}
}
