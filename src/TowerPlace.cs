/*
 * A slot where its team (the slot's tag) builds one tower under towerPivot. Building and upgrading
 * pay the level's buildingCost from the team's battle resources; selling refunds sellRate of the
 * tower's base cost, the cost of level 0 (a sellRate of 0 refunds that cost). The selection marker
 * and the attack area preview are optional.
 */
using System;
using TDCore;
using UnityEngine;

public class TowerPlace : MonoBehaviour
{
    public Transform towerPivot;
    [SerializeField]
    private Vector3 centerOffset;
    public GameObject selectionMarker;
    /// <summary> Scaled to the previewed radius in x and z (a disc of diameter 1 at scale 1). </summary>
    public Transform attackArea;

    public Vector3 CenterOffset { get { return centerOffset; } }
    /// <summary>
    /// The team is read straight from this object's tag, so the slot's tag must name a team.
    /// </summary>
    public BattleManager.TeamId Team { get { return tag; } }
    /// <summary>
    /// Searched afresh on every access, among active children of towerPivot only; a deactivated
    /// tower makes the slot read as empty.
    /// </summary>
    public UpgradableTower Upgradable { get { return towerPivot.GetComponentInChildren<UpgradableTower>(); } }
    public bool IsEmpty { get { return Upgradable == null; } }

    public int CurrentTowerSellingCost
    {
        get
        {
            var upgradable = Upgradable;
            var info = upgradable ? upgradable.CurrentTowerInfo : null;
            if (info == null) return 0;
            // Refunds sellRate times the level-0 cost, rounded: a cost of 100 with sellRate 0.5
            // gives 50, and with sellRate 0 gives the full 100.
            return Mathf.RoundToInt(info.upgrades[0].buildingCost.amount * (info.sellRate > 0 ? info.sellRate : 1));
        }
    }

    private void Awake()
    {
        // Hides both the marker and the attack area, so every slot starts unselected.
        Deselect();
    }

    public bool CanBuild(TowersInfo.TowerInfo info, int level)
    {
        var upgradable = Upgradable;
        // Level 0 needs an empty slot; level n needs the same tower already at level n-1. For
        // example, level 2 requires this tower at level 1.
        bool fits = level == 0 ? upgradable == null
            : upgradable != null && upgradable.CurrentTowerInfo == info && upgradable.Level == level - 1;
        return fits && CanPayLevel(info, level);
    }

    public void Build(TowersInfo.TowerInfo info, int level, Action onDone = null)
    {
        // Only emptiness and cost are checked here, and payment happens before the tower is
        // created.
        if (!IsEmpty || !CanPayLevel(info, level))
            return;
        Pay(info, level);
        var tower = Instantiate(info.prefab, towerPivot, false);
        // Copies the slot's tag, so the tower joins the slot's team.
        tower.tag = tag;
        var upgradable = tower.GetComponent<UpgradableTower>();
        if (upgradable == null) upgradable = tower.AddComponent<UpgradableTower>();
        // Setting the level through Init applies it to the tower's components at once.
        upgradable.Init(Infos.Instance ? Infos.Instance.towersInfo : null, info.Name, level);
        if (BattleManager.Instance)
            BattleManager.Instance.ProcessUnitSpawn(tower, Team);
        if (onDone != null) onDone();
    }

    public void UpgradeCurrent(Action onDone = null)
    {
        var upgradable = Upgradable;
        if (upgradable == null || !upgradable.CanBeUpgraded || !CanBuild(upgradable.CurrentTowerInfo, upgradable.Level + 1))
            return;
        Pay(upgradable.CurrentTowerInfo, upgradable.Level + 1);
        // The Level setter applies the new level to the tower's components and raises
        // OnLevelChanged.
        upgradable.Level++;
        if (onDone != null) onDone();
    }

    public void RemoveCurrent()
    {
        var upgradable = Upgradable;
        if (upgradable == null) return;
        var info = upgradable.CurrentTowerInfo;
        if (info != null && BattleResourcesManager.Instance)
            BattleResourcesManager.Instance.Reward(new GameResource.Price(info.upgrades[0].buildingCost.id, CurrentTowerSellingCost), Team);
        var tower = upgradable.gameObject;
        // Destroy takes effect only at the end of the frame, so unparenting first makes Upgradable
        // and IsEmpty report the slot as empty right away.
        tower.transform.SetParent(null);
        if (BattleManager.Instance)
            BattleManager.Instance.ProcessUnitDespawn(tower);
        Destroy(tower);
    }

    public void ShowAttackArea(float radius)
    {
        if (attackArea == null) return;
        // The scale is the diameter, twice the radius: a radius of 3 gives 6 in x and z, while y
        // is kept.
        attackArea.localScale = new Vector3(2 * radius, attackArea.localScale.y, 2 * radius);
        attackArea.gameObject.SetActive(true);
    }

    public void Select()
    {
        if (selectionMarker) selectionMarker.SetActive(true);
    }

    public void Deselect()
    {
        if (selectionMarker) selectionMarker.SetActive(false);
        if (attackArea) attackArea.gameObject.SetActive(false);
    }

    private bool CanPayLevel(TowersInfo.TowerInfo info, int level)
    {
        // The range check on level comes before the array index, so an out-of-range level returns
        // false instead of throwing.
        return info != null && info.prefab != null && level >= 0 && level < info.upgrades.Length && BattleResourcesManager.Instance
            && BattleResourcesManager.Instance.CanPay(info.upgrades[level].buildingCost, Team);
    }

    private void Pay(TowersInfo.TowerInfo info, int level)
    {
        BattleResourcesManager.Instance.Pay(info.upgrades[level].buildingCost, Team);
    }
}
