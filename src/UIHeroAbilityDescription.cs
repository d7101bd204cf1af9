/*
 * One ability of the chosen hero on the level card: its icon, name and description (the phrases
 * "<ability>" and "<ability>_desc", shown as ids when untranslated).
 */
using TDCore;
using UnityEngine;
using UnityEngine.UI;

public class UIHeroAbilityDescription : MonoBehaviour
{
    public Image icon;
    public Text title;
    public Text description;

    public void Build(AbilitiesInfo.AbilityInfo info)
    {
        if (info == null) return;
        if (icon) icon.sprite = info.icon;
        if (title) title.text = Localization.Translate(info.Name);
        if (description) description.text = Localization.Translate(info.Name + "_desc");
    }
}
