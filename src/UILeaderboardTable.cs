/*
 * Lists either the top users or the users near the current player, and ToggleTables switches
 * between them. Start subscribes Redraw to both list-changed events, labels the top-users button
 * with the page size, and draws once. Redraw rebuilds every row from the selected list and shows
 * only the button for the other list.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UILeaderboardTable : UILoadingContentAbstract {
	public UILeaderboardItem itemPrefab;
	public Transform itemsPivot;

	public string topUsersLabelPattern = "TOP {0}";

	/// <summary>
	/// False selects topUsers; ToggleTables flips it.
	/// </summary>
	private bool isNearUsersShown = false;

	private void Start() {
		if (Singleton<FirebaseUsersManager>.Instance == null) {
			return;
		}

		Singleton<FirebaseUsersManager>.Instance.OnLeaderboardTopUsersChanged.AddListener(Redraw);
		Singleton<FirebaseUsersManager>.Instance.OnLeaderboardNearUsersChanged.AddListener(Redraw);
	
		if (topUsersButton) {
			var text = topUsersButton.GetComponentInChildren<Text>();
			if (text) {
				// With the default pattern and a page size of 10, the label reads "TOP 10".
				text.text = string.Format(topUsersLabelPattern, Singleton<FirebaseUsersManager>.Instance.leaderBoardPageSize);
			}
		}

		Redraw();
	}

	private void OnDestroy() {
		if (Singleton<FirebaseUsersManager>.Instance == null) {
			return;
		}

		Singleton<FirebaseUsersManager>.Instance.OnLeaderboardTopUsersChanged.RemoveListener(Redraw);
		Singleton<FirebaseUsersManager>.Instance.OnLeaderboardNearUsersChanged.RemoveListener(Redraw);
	}

	private void Redraw() {
		// If any reference is missing, drawing is skipped and the loading state is left as it was.
		if (itemPrefab == null || itemsPivot == null || topUsersButton == null || nearUsersButton == null) {
			return;
		}

		// Old rows are removed first, so repeated redraws from either event don't stack
		// duplicates.
		itemsPivot.RemoveAllChilds();
		var users = isNearUsersShown 
			? Singleton<FirebaseUsersManager>.Instance.nearUsers
			: Singleton<FirebaseUsersManager>.Instance.topUsers;
		for (int i = 0; i < users.Count; i++) {
			UILeaderboardItem item = Instantiate(itemPrefab, itemsPivot, false);
			item.Build(users[i]);
		}

		nearUsersButton.SetActive(!isNearUsersShown);
		topUsersButton.SetActive(isNearUsersShown);

		// An empty list keeps the loading icon on, so a list with no entries looks the same as one
		// still loading.
		ToggleLoading(isLoading: users.Count <= 0);
	}

	public void ToggleTables() {
		isNearUsersShown = !isNearUsersShown;
		Redraw();
	}
}
