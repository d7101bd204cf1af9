/*
 * Displays the current Firebase user's name, stats and leaderboard rating, with a loading state
 * until a user is known. Start clears the fields and subscribes to the manager's user and
 * leaderboard-item events. It then calls both handlers once, so values that are already loaded
 * appear immediately; OnDestroy removes the same listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UICurrentFirebaseUser : UILoadingContentAbstract {
	public Text username;
	public Text rating;
	public Text wins;
	public Text defeats;
	public Text draws;
	public Text winrate;

	public string ratingPattern;
	public string winsPattern;
	public string defeatsPattern;
	public string drawsPattern;
	public string winratePattern;

	void Start() {
		Clear();

		var instance = Singleton<FirebaseUsersManager>.Instance;
		if (instance != null) {
			instance.OnCurrentUserChanged.AddListener(OnCurrentFirebaseUserChanged);
			instance.OnCurrentLeaderboardItemChanged.AddListener(OnCurrentLeaderboardItemChanged);

			OnCurrentFirebaseUserChanged();
			OnCurrentLeaderboardItemChanged();
		}
	}

	void OnDestroy() {
		var instance = Singleton<FirebaseUsersManager>.Instance;
		if (instance != null) {
			instance.OnCurrentUserChanged.RemoveListener(OnCurrentFirebaseUserChanged);
			instance.OnCurrentLeaderboardItemChanged.RemoveListener(OnCurrentLeaderboardItemChanged);
		}
	}

	/// <summary>
	/// Only username and rating are blanked; wins, defeats, draws and winrate keep their scene text
	/// until a user arrives.
	/// </summary>
	void Clear() {
		SetText(username, string.Empty, "{0}");
		SetText(rating, string.Empty, "{0}");
		ToggleLoading(isLoading: true);
	}

	/// <summary>
	/// A null target is skipped. An empty pattern shows the raw value; otherwise the value fills
	/// {0}, so pattern "Rating: {0}" with 1500 gives "Rating: 1500".
	/// </summary>
	void SetText(Text target, string value, string pattern = "{0}") {
		if (target != null) {
			target.text = string.IsNullOrEmpty(pattern) ? value : string.Format(pattern, value);
		}
	}

	void OnCurrentLeaderboardItemChanged() {
		var item = Singleton<FirebaseUsersManager>.Instance.CurrentLeaderboardItem;
		if (item != null) {
			SetText(rating, item.rating.ToString(), ratingPattern);
		}
	}

	void OnCurrentFirebaseUserChanged() {
		var firebaseUser = Singleton<FirebaseUsersManager>.Instance.Current;
		if (firebaseUser != null) {
			SetText(username, firebaseUser.metadata.username, "{0}");
			SetText(wins, firebaseUser.metadata.wins.ToString(), winsPattern);
			SetText(defeats, firebaseUser.metadata.defeats.ToString(), defeatsPattern);
			SetText(draws, firebaseUser.metadata.draws.ToString(), drawsPattern);
			// WinRate is scaled by 100 and formatted with no decimals, so 0.427 becomes 42.7 and
			// shows as 43.
			SetText(winrate, (100f * firebaseUser.WinRate).ToString("0"), winratePattern);
		}
		// Loading stays on only while there is no current user; the leaderboard item has no effect
		// on it.
		ToggleLoading(isLoading: firebaseUser == null);
	}
}
