namespace TDCore
{
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using UnityEngine;
	using UnityEngine.Events;
	
	public class TowersProgressManager : Singleton<TowersProgressManager>, ISavable
	{
		#region Events

		// 1st arg - unlocked tower, 2nd arg - tower level
		public class UnityEventTowerInfo : UnityEvent<TowersInfo.TowerInfo, int> {}
		
		public UnityEventTowerInfo OnNewTowerAvailable = new UnityEventTowerInfo();

		#endregion
		
		[System.Serializable]
		public class TowerProgress
		{
			// 0: tower is available and not built yet, 1: tower has 1st level, 2: tower has 2nd level
			public int level = -1;

			/// <summary>
			/// Is tower available on map
			/// </summary>
			public bool IsAvailable(int level = 0)
			{
				return this.level >= level;
			}
		}

		[System.Serializable]
		public class Progress
		{
			public Dictionary<string, TowerProgress> towers = new Dictionary<string, TowerProgress>();
		}
		
		// Saving is supposed to be used on general level, so we may serialize this class automatically
		[SerializeField] private Progress progress = new Progress();
		
		#region Unity

		protected override void Awake()
		{
			base.Awake();

			if (SaveManager.Instance != null)
				SaveManager.Instance.Add(this);
		}
		
		/// <summary>
		/// Base version can be overriden by derived classes
		/// </summary>
		protected virtual void Start()
		{
			// Subribe to track tower availability
			if (SceneLoader.Instance != null)
				SceneLoader.Instance.OnSceneLoadEnd.AddListener(OnSceneLoadEnd);
			
			// Can we enable another tower? Note that it's possible not to pass any levels to unlock more towers
			if (LevelsProgressManager.Instance != null)
				ProcessTowersAvailability(LevelsProgressManager.Instance.LastPassedLevel);
		}

		private void OnSceneLoadEnd(string sceneName)
		{
			if (sceneName != "Map")
				return;
			
			if (LevelsProgressManager.Instance != null)
				ProcessTowersAvailability(LevelsProgressManager.Instance.LastPassedLevel);
		}
		
		private void ProcessTowersAvailability(int levelPassed)
		{
			if (LevelsProgressManager.Instance == null)
				return;
			
			if (levelPassed > 0 && LevelsProgressManager.Instance.GetStars(new LevelDescriptor(levelPassed)) <= 0)
				return;
			
			if (NullableSingleton<Infos>.Instance == null || NullableSingleton<Infos>.Instance.towersInfo == null)
				return;

			foreach (var towerInfo in NullableSingleton<Infos>.Instance.towersInfo.towers)
			{
				if (towerInfo.availableFromLevel <= levelPassed + 1)
				{
					TowerProgress towerProgress = GetTowerProgress(towerInfo.Name);
					if (towerProgress.level < 0)
					{
						towerProgress.level = 0;
						
						if (towerInfo.availableFromLevel > 1)
							OnNewTowerAvailable.Invoke(towerInfo, towerProgress.level);
					}
				}
			}
		}

		#endregion
		
		// Get info about particular tower. Will create new entry if not saved
		public TowerProgress GetTowerProgress(string towerName)
		{
			if (!progress.towers.TryGetValue(towerName, out var t))
				progress.towers.Add(towerName, t = new TowerProgress());
		
			return t;
		}

		// Get all available towers. Note that tower may be unavailable actually
		public TowersInfo.TowerInfo[] GetAvailableTowersInfo()
		{
			List<TowersInfo.TowerInfo> ret = new List<TowersInfo.TowerInfo>();
			if (NullableSingleton<Infos>.Instance != null && NullableSingleton<Infos>.Instance.towersInfo != null)
			{
				foreach (var towerInfo in NullableSingleton<Infos>.Instance.towersInfo.towers)
				{
					var towerProgress = GetTowerProgress(towerInfo.Name);
					if (towerProgress.IsAvailable())
						ret.Add(towerInfo);
				}
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Player upgrades the tower
		/// </summary>
		public void UpgradeTo(string towerName, int newTowerLevel)
		{
			var towerProgress = GetTowerProgress(towerName);
			towerProgress.level = newTowerLevel;
		}

		// Can new upgrade be build on tower with current level
		public bool CanBuildNextUpgrade(string towerName, int currentTowerLevel)
		{
			var towerProgress = GetTowerProgress(towerName);

			return towerProgress.IsAvailable(currentTowerLevel + 1);
		}
		
		public string SaveId
		{
			get { return "TowerProgress"; }
		}
		
		public string Serialize()
		{
			return JsonConvert.SerializeObject(progress);
		}

		public bool Deserialize(string serialized)
		{
			try
			{
				progress = JsonConvert.DeserializeObject<Progress>(serialized);
				return progress != null && progress.towers != null;
			}
			catch (System.Exception ex)
			{
				Debug.LogError("Can't deserialize: " + ex);
			}
			return false;
		}

		public void Initialize()
		{
			progress = new Progress();
		}
	}
}
