/*
 * A component with levels described by an upgrades info asset (looked up by upgradeName). Setting
 * Level applies it to every IUpgradableComponent of the object and raises OnLevelChanged.
 */
using UnityEngine;

namespace TDCore
{
    public abstract class Upgradable<T> : MonoBehaviour where T : class, Upgradable<T>.IUpgradesInfo
    {
        public interface IUpgradesInfo
        {
            TowersInfo.TowerLevel GetUpgrade(string name, int level);
            int GetLevelsCount(string name);
        }

        public T upgradesInfo;
        public string upgradeName;

        public readonly UnityEventInt OnLevelChanged = new UnityEventInt();

        private int _level;
        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                foreach (var component in GetComponentsInChildren<IUpgradableComponent>())
                    component.ApplyLevel(value);
                OnLevelChanged.Invoke(value);
            }
        }

        public int LevelsCount { get { return upgradesInfo == null ? 0 : upgradesInfo.GetLevelsCount(upgradeName); } }
        public bool CanBeUpgraded { get { return Level + 1 < LevelsCount; } }

        public void Init(T info, string name, int level)
        {
            upgradesInfo = info;
            upgradeName = name;
            Level = level;
        }
    }
}
