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
        if (title) title.text = Translate(info.Name);
        if (description) description.text = Translate(info.Name + "_desc");
    }

    private static string Translate(string phraseId)
    {
        string translation;
        var localization = Localization.Instance;
        return localization != null && localization.phrases != null && localization.phrases.TryGetValue(phraseId, out translation)
            ? translation : phraseId;
    }
}
