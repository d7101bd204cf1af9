// The towers (TowersInfo entries): names, levels with their battle building cost and their coin upgrade cost on the map.
// Each prefab is a plain named prefab for now; the battle's tower components are the Towers area's.
using TDCore;
using static Host.Build;

namespace Host
{
    public static partial class Data
    {
        static TowersInfo.TowerInfo Tower(string name, int availableFromLevel, params int[] buildingCosts)
        {
            var upgrades = new TowersInfo.TowerLevel[buildingCosts.Length];
            for (int i = 0; i < upgrades.Length; i++)
                upgrades[i] = new TowersInfo.TowerLevel
                {
                    thumbnail = Pic(name + (i + 1)),
                    buildingCost = P(GameResource.Id.Build, buildingCosts[i]),
                    upgradeCost = P(GameResource.Id.Soft, i == 0 ? 300 : 100 * i),
                };
            return new TowersInfo.TowerInfo
            {
                prefab = Prefab(name, go => { }), pictogram = Pic(name), icon = Pic(name), sellRate = 0.5f,
                upgrades = upgrades, availableFromLevel = availableFromLevel,
            };
        }

        static TowersInfo.TowerInfo[] TowerInfos()
        {
            return new[] { Tower("Cannon", 1, 50, 60, 80), Tower("Lightning", 1, 70, 80, 100), Tower("Flame", 2, 60, 70, 90) };
        }
    }
}
