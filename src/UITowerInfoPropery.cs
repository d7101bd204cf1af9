/*
 * Fills one icon-and-value row of upgrade information, showing the upgrade marker only when
 * isUpgrade is set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tower/Perk upgrade information representation.
/// </summary>
public partial class UITowerInfoPropery : MonoBehaviour
{
	public Text valueText;
	public Image icon;

	public void Build (Sprite iconSprite, string value, bool isUpgrade = false)
	{
		icon.sprite = iconSprite;
		valueText.text = value;
		upgradeIcon.SetActive (isUpgrade);
	}
}
