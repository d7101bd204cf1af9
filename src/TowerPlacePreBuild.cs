/*
 * Builds the named tower at level 0 on this TowerPlace once BattleManager reports initialization.
 */
using TDCore;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(TowerPlace))]
public class TowerPlacePreBuild : MonoBehaviour
{
    public string towerName;

    private TowerPlace towerPlace;

    private void Awake()
    {
        towerPlace = GetComponent<TowerPlace>();
        BattleManager.SafeSubscribe(b => b.OnInitialized, Build);
    }

    private void Build()
    {
        var towersInfo = Infos.Instance.towersInfo;
        var tInfo = towersInfo.GetTowerInfo(towerName);
        // Grants the first upgrade's buildingCost as a reward before calling Build, so the two
        // steps run in that order.
        BattleResourcesManager.Instance.Reward(tInfo.upgrades[0].buildingCost);
        towerPlace.Build(tInfo, 0);
    }
}
