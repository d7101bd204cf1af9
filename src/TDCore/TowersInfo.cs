using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDCore
{
	/// <summary>
	/// Consolidated data about all towers player can build: visual and performance
	/// </summary>
	[CreateAssetMenu(fileName = "TowersInfo", menuName = "TDCore/TowersInfo", order = 1)]
	public partial class TowersInfo : ScriptableObject, Upgradable<TowersInfo>.IUpgradesInfo
	{
		[Serializable]
		public class TowerLevel
		{
			public Sprite thumbnail;
			public GameResource.Price buildingCost;
			public GameResource.Price upgradeCost;
		}
		
		public class TowerParams
		{
			public float damagePerSecond; // Or, if no attacks: how much damage tower deals at once
			public float radius; // Radius of tower's aura, farm or repair
			public float health; // How much hp tower has at the particular level
		}

		[Serializable]
		public partial class TowerInfo
		{
			public Sprite icon; // Tower's default gameplay icon. If not specified, full sprite will be used
			public Sprite pictogram; // Tower's pictogram to show near controlling UI. If not specified, full sprite will be used
			[Tooltip("0 - selling cost is equivalent buying cost")] [Range(0, 1)]
			public float sellRate; // What rate of base cost (cost of level 0) player paid earlier is returned 
			public TowerLevel[] upgrades;
			[Range(1, 100)]
			public int availableFromLevel = 1; // After what level passed tower will be automatically unlocked at map

			public int ClampLevel(int level)
			{
				return Mathf.Clamp(level, -1, upgrades.Length - 1);
			}
			
			/// <summary>
			/// Name is used as a key, so we'll rely on it through the tower life
			/// </summary>
			public string Name
			{
				get { return prefab == null ? string.Empty : prefab.name; }
			}

			/// <summary>
			/// Quick and dirty way to get level's data
			/// </summary>
			public TowerParams GetUpgradeParams(int level)
			{
				var ret = new TowerParams();
				if (prefab == null)
					return ret;
				
				var towerInstance = UnityEngine.Object.Instantiate(prefab, -1000000 * Vector3.one, Quaternion.identity);
				// Turn all upgradable components on and read performance stats
				foreach (var upgradable in towerInstance.GetComponentsInChildren<IUpgradableComponent>())
				{
					upgradable.ApplyLevel(level);
				}
				var attack = towerInstance.GetComponent<Attack>();
				if (attack)
				{
					ret.damagePerSecond = attack.GetDamagePerSecond(-1);
				}
				var sight = towerInstance.GetComponent<Sight>();
				if (sight)
				{
					ret.radius = sight.Radius;
				}
				var health = towerInstance.GetComponent<Health>();
				if (health != null)
				{
					ret.health = health.Total;
				}
				
				Destroy(towerInstance);
				return ret;
			}
		}

		public TowerInfo[] towers;

		Dictionary<string, TowerInfo> namedTowers;
		void OnEnable()
		{
			if (namedTowers != null)
				return;
			
			// Make new dictionary instance and cache all towers
			namedTowers = new Dictionary<string, TowerInfo>();
			foreach (var t in towers)
			{
				if (t.prefab != null)
					namedTowers.Add(t.prefab.name, t);
			}
		}
		
		public TowersInfo.TowerInfo GetTowerInfo(string name)
		{
			TowerInfo info; 
			if (namedTowers.TryGetValue(name, out info))
			{
				return info;
			}
			return null;
		}

		// Upgradable<TowersInfo>.IUpgradesInfo
		public TowersInfo.TowerLevel GetUpgrade(string name, int level)
		{
			TowerInfo info; 
			if (namedTowers.TryGetValue(name, out info))
			{
				if (level < 0 || info.upgrades == null || level >= info.upgrades.Length)
					return null;
			
				return info.upgrades[level];
			}
			return null;
		}

		public int GetLevelsCount(string name)
		{
			TowerInfo info; 
			if (namedTowers.TryGetValue(name, out info))
			{
				return info.upgrades.Length;
			}
			return 0;
		}
		
		
		public int IndexOf(TowersInfo.TowerInfo towerInfo)
		{
			return Array.IndexOf(towers, towerInfo);
		}
	}
}
