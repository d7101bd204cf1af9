/*
 * The tower menu's info panel: a tower's damage per second, range and health at a level, or, for
 * an upgrade, at the next level with the improved rows marked. Rows with nothing to show are hidden.
 */
using TDCore;
using UnityEngine.UI;

public class UITowerMenuInfo : UIAnimatedAppearance
{
    public Text title;
    public UITowerInfoPropery damage;
    public UITowerInfoPropery radius;
    public UITowerInfoPropery health;

    public void Build(TowersInfo.TowerInfo info, int level)
    {
        var levelParams = info.GetUpgradeParams(level);
        Fill(info, levelParams, levelParams);
    }

    public void BuildUpgrade(TowersInfo.TowerInfo info, int level)
    {
        Fill(info, info.GetUpgradeParams(level + 1), info.GetUpgradeParams(level));
    }

    private void Fill(TowersInfo.TowerInfo info, TowersInfo.TowerParams shown, TowersInfo.TowerParams before)
    {
        if (title) title.text = info.Name;
        Row(damage, shown.damagePerSecond, before.damagePerSecond);
        Row(radius, shown.radius, before.radius);
        Row(health, shown.health, before.health);
    }

    private static void Row(UITowerInfoPropery row, float value, float before)
    {
        if (row == null) return;
        row.gameObject.SetActive(value > 0);
        row.Build(row.icon ? row.icon.sprite : null, value.ToString("0.#"), value > before);
    }
}
