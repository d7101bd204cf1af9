/*
 * A tower's level, set by its TowerPlace; tower views and aims follow OnLevelChanged.
 */
namespace TDCore
{
    public class UpgradableTower : Upgradable<TowersInfo>
    {
        public TowersInfo.TowerInfo CurrentTowerInfo
        {
            get { return upgradesInfo ? upgradesInfo.GetTowerInfo(upgradeName) : null; }
        }
    }
}
