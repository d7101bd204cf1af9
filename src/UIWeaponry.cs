/*
 * The weaponry panel on the map: shown on GUIEvents.OnToggleWeaponry, it lists one UITowerItem per tower
 * with the tower's level; a clicked item (OnWeaponryData, then OnToggleWeaponryUpgrade) buys the tower's
 * next upgrade for that upgrade's upgradeCost.
 */
using TDCore;
using UnityEngine;

public class UIWeaponry : MonoBehaviour
{
    public UITowerItem itemPrefab;
    public Transform itemsPivot;

    private string _towerName;
    private int _towerLevel;

    void Start()
    {
        var events = GUIEvents.Instance;
        events.OnToggleWeaponry.AddListener(OnToggleWeaponry);
        events.OnWeaponryData.AddListener(OnWeaponryData);
        events.OnToggleWeaponryUpgrade.AddListener(OnToggleWeaponryUpgrade);
        events.OnToggleWeaponry.Invoke(false);
    }

    void OnDestroy()
    {
        var events = GUIEvents.Instance;
        if (events == null)
            return;
        events.OnToggleWeaponry.RemoveListener(OnToggleWeaponry);
        events.OnWeaponryData.RemoveListener(OnWeaponryData);
        events.OnToggleWeaponryUpgrade.RemoveListener(OnToggleWeaponryUpgrade);
    }

    /// <summary>
    /// Shows or hides the panel. Called by UI interactions.
    /// </summary>
    public void Toggle(bool show)
    {
        GUIEvents.Instance.OnToggleWeaponry.Invoke(show);
    }

    void OnToggleWeaponry(bool show)
    {
        gameObject.SetActive(show);
        if (!show)
            return;

        itemsPivot.RemoveAllChilds();
        foreach (var info in Infos.Instance.towersInfo.towers)
            Instantiate(itemPrefab, itemsPivot, false).Build(info, TowersProgressManager.Instance.GetTowerProgress(info.Name).level);
    }

    void OnWeaponryData(string towerName, int level)
    {
        _towerName = towerName;
        _towerLevel = level;
    }

    void OnToggleWeaponryUpgrade(bool show)
    {
        var info = Infos.Instance.towersInfo.GetTowerInfo(_towerName);
        if (!show || info == null || _towerLevel + 1 >= info.upgrades.Length)
            return;

        if (ResourcesManager.Instance.Pay(info.upgrades[_towerLevel + 1].upgradeCost))
        {
            TowersProgressManager.Instance.UpgradeTo(_towerName, _towerLevel + 1);
            OnToggleWeaponry(true);
        }
        else
            UIMessageBoxManager.Instance.BuildCoinsNotEnough();
    }
}
