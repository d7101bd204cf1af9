/*
 * Fills one leaderboard row from a LeaderboardItem: a 1-based position, a medal for ranks 0 to 2,
 * alternating row colours, the name and a rating clamped at zero. The border is switched off
 * first, so only the current user's row ends up with it on.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UILeaderboardItem : MonoBehaviour {
	public Text number;
	public Text username;
	public Text userRating;

	public Image background;
	public Image medalLabel;

	public Color evenColor;
	public Color oddColor;
	public Color currentUserColor;
	public Font currentUserFont;
	public Sprite goldStarSprite;
	public Sprite silverStarSprite;
	public Sprite bronzeStarSprite;

	public void Build(FirebaseUsersManager.LeaderboardItem item) {
		if (border) {
			border.SetActive(false);
		}
		if (number) {
			// rank is zero-based, so rank 0 is shown as 1.
			number.text = (item.rank + 1).ToString();

			if(medalLabel) {
				medalLabel.gameObject.SetActive(item.rank < 3);
				if (item.rank == 0 && goldStarSprite) {
					medalLabel.sprite = goldStarSprite;
				}
				if (item.rank == 1 && silverStarSprite) {
					medalLabel.sprite = silverStarSprite;
				}
				if (item.rank == 2 && bronzeStarSprite) {
					medalLabel.sprite = bronzeStarSprite;
				}
			}
		}
		if (background) {
			// Rows alternate by rank, so ranks 0, 2 and 4 get evenColor.
			background.color = item.rank % 2 == 0 ? evenColor : oddColor;
		}
		if (username) {
			username.text = item.username;

			// The highlight applies only when currentUserFont is set, and it replaces the even/odd
			// colour chosen above.
			if (item.uid == Singleton<FirebaseUsersManager>.Instance.Current.uid && currentUserFont != null) {
				username.font = currentUserFont;
				if (background) {
					background.color = currentUserColor;
				}
				if (border) {
					border.SetActive(true);
				}
			}
		}
		if (userRating) {
			// A negative rating is displayed as 0.
			userRating.text = Mathf.Max(0, item.rating).ToString();
		}
	}
}
