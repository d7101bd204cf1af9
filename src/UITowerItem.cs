/*
 * Fills a tower card from its info and level and wires its button to send that tower and level
 * through GUIEvents; Build calls Reset first so missing title and button links are found.
 */
using UnityEngine;
using UnityEngine.UI;
using TDCore;

/// <summary>
/// Tower item. Represents tower on the map.
/// </summary>
public partial class UITowerItem : MonoBehaviour
{
	[Header ("editor")]
	[SerializeField] private Text _title;
	[SerializeField] private Image _pic;
	[SerializeField] private Image _thumbnail;
	[SerializeField] private Image _thumbnailOutline;
	[SerializeField] private Button _button;

	/// <summary>
	/// Try to resolwe links. 
	/// </summary>
    void Reset ()
	{
		if(_title == null)
		{
			_title = Extensions.Find<Text> (transform, "Title") ?? GetComponentInChildren <Text> ();
		}

		if (_button == null)
		{
			_button = GetComponent<Button> ();
		}
	}
	/// <summary>
	/// Build UI view.
	/// </summary>
	/// <param name="info">Tower info.</param>
	/// <param name="level">Level.</param>
	public void Build (TowersInfo.TowerInfo info, int level = 0)
	{		
		Reset ();
		
		// Clamps into the upgrade array, so level -1 uses the first thumbnail.
		int upgradeLevel = Mathf.Clamp (level, 0, info.upgrades.Length - 1);
		
		if(_title)
		{
			_title.text = info.Name.ToUpper ();
		}

		if(_pic)
		{
			_pic.sprite = info.pictogram;
		}

		if(_thumbnail)
		{
			_thumbnail.sprite = info.upgrades [upgradeLevel].thumbnail;
		}

		if(_thumbnailOutline)
		{
			_thumbnailOutline.sprite = info.upgrades[upgradeLevel].thumbnail;
		}

		if(_iconUpgrade)
		{
			// With three upgrades, levels 0 and 1 show the upgrade icon, while level 2 and -1 do
			// not.
			_iconUpgrade.SetActive (0 <= level && level < info.upgrades.Length - 1);
		}

		if(_iconBuy)
		{
			_iconBuy.SetActive (level == -1);
		}

		// Clearing first stops repeated Build calls from stacking handlers.
		_button.onClick.RemoveAllListeners ();
		_button.onClick.AddListener (delegate 
		{
			GUIEvents.Instance.OnWeaponryData.Invoke (info.Name, level);
			GUIEvents.Instance.OnToggleWeaponryUpgrade.Invoke (true);
		});
	}
}
