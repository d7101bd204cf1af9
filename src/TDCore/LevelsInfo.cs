using System.Linq;
using TDCore;
using UnityEngine;

namespace TDCore
{
	/// <summary>
	/// Design-related data about levels. In common case could be any kind of info, not only about inner level content,
	/// but about root level stuff
	/// CAUTION: This object isn't scene-dependent, so avoid referencing scene objects in fields. Anyways it's impossible to 
	/// reference scene objects since this class in placed into Resources folder, but still looks at least contradictory to 
	/// assume we'll have references inside the object
	/// </summary>
	[CreateAssetMenu(fileName = "LevelsInfo", menuName = "TDCore/LevelsInfo", order = 1)]
	public class LevelsInfo : ScriptableObject
	{
		[System.Serializable]
		public class LevelDifficulty
		{
			/// <summary>
			/// Resources player has at the beginninng of the level. Order is important - match with GameResource.Id
			/// </summary>
			public GameResource.Price[] initialResources;

			/// <summary>
			/// Rewards player get for final victory. Order is important - match with GameResource.Id. Non-specified resources
			/// won't be rewarded
			/// </summary>
			public GameResource.Price[] rewards;

			[Range(0.1f, 10.0f)]
			public float healthRatio = 1; // How hard monsters are

		}
		
		[System.Serializable]
		public class LevelInfo
		{
			public string sceneName;
			public Texture2D preview; // Will be used in the future
			public GameResource.Price cost;
			public LevelDifficulty[] difficulties;
			public int heartsFor2Stars = 5; // How many heart player should save to get 2 stars for the level. 3rd star is for no heart losses
			public int heartsFor3Stars = 10;
		}
		
		[System.Serializable]
		public class PVPLevelInfo
		{
			/// <summary>
			/// Rewards for win. Order is important - match with GameResource.Id
			/// </summary>
			public GameResource.Price[] winRewards;
			public GameResource.Price[] drawRewards;
			public GameResource.Price[] defeatRewards;
		}

		/// <summary>
		/// Original variant for singeplayer levels' data
		/// </summary>
		public LevelInfo[] levels;

		/// <summary>
		/// Old variant for PVP levels' data
		/// </summary>
		public PVPLevelInfo pvpLevelInfo = new PVPLevelInfo();

		/// <summary>
		/// Reward for manual wave start (first part feature). Order is important - match with GameResource.Id
		/// </summary>
		public GameResource.Price manualWaveStartReward;
		
		#region Helpers

		// All the methods are static for a lazy reason: we don't want to determine every time where to get this data at every place.
		// So, just having item of this class, we may get corresponding info at all places. 
		// We have LevelsInfo stuff only for static data, so we don't expect same data retrieval order at different places 
		
		/// <summary>
		/// Get description of resources player will get from the very beginning of the level
		/// </summary>
		public static GameResource.Price[] GetLevelStartResources(LevelDescriptor level)
		{
			var diff = GetDifficulty(level);
			if (diff == null || diff.initialResources == null)
				return null;

			return diff.initialResources;
		}

		// Invoked after building the level - level was won or lost 
		public static GameResource.Price[] GetLevelRewards(LevelDescriptor level, BattleManager.Outcome outcome)
		{
			var ret = new GameResource.Price[0];
			if (BattleManager.currentLevel.IsSingleplayer)
			{
				if (outcome == BattleManager.Outcome.Lose)
					return ret;
				
				var diff = GetDifficulty(level);
				if (diff == null || diff.rewards == null)
					return ret;

				return diff.rewards;
			}
			
			if (NullableSingleton<Infos>.Instance == null || 
			    NullableSingleton<Infos>.Instance.levelsInfo.pvpLevelInfo == null)
				return ret;

			switch (outcome)
			{
				case BattleManager.Outcome.Lose:
					return NullableSingleton<Infos>.Instance.levelsInfo.pvpLevelInfo.defeatRewards;
				case BattleManager.Outcome.Win:
					return NullableSingleton<Infos>.Instance.levelsInfo.pvpLevelInfo.winRewards;
				case BattleManager.Outcome.Draw:
					return NullableSingleton<Infos>.Instance.levelsInfo.pvpLevelInfo.drawRewards;
				default:
					return ret;
			}
		}
		
		public static GameResource.Price GetLevelReward(LevelDescriptor level, BattleManager.Outcome outcome, GameResource.Id res)
		{
			var rewards = GetLevelRewards(level, outcome);
			if (rewards == null || rewards.Length == 0)
				return new GameResource.Price(res.ToString(), 0);
			
			return rewards.FirstOrDefault(r => r.id == res.ToString());
		}
		
		/// <summary>
		/// Price of the level in resources player should spend at the very beginning
		/// </summary>
		public static GameResource.Price GetLevelStartPrice(int level = -1)
		{
			var lvlInfo = GetLevel(level);
			if (lvlInfo == null)
				return new GameResource.Price();
			
			return lvlInfo.cost;
		}
		
		/// <summary>
		/// Return difficulty structure by descriptor with easy fallback for non-matched instances 
		/// </summary>
		public static LevelsInfo.LevelDifficulty GetDifficulty(LevelDescriptor level)
		{
			var lvlInfo = GetLevel(level.Number);
			if (lvlInfo == null)
				return null;

			var difficulties = lvlInfo.difficulties;
			if (difficulties == null || difficulties.Length < 1)
				return null;
			if (level.Difficulty < 0 || level.Difficulty >= difficulties.Length)
				level.Difficulty = 0;

			var diff = difficulties[level.Difficulty];
			if (diff == null)
				return null;
			
			return diff;
		}
		
		/// <summary>
		/// Return level info by level number with easy fallback for non-matched instances
		/// </summary>
		public static LevelsInfo.LevelInfo GetLevel(int levelNumber, LevelsInfo levelsData = null)
		{
			if (levelsData == null && NullableSingleton<Infos>.Instance)
			{
				var infos = NullableSingleton<Infos>.Instance;
				if (infos != null)
					levelsData = infos.levelsInfo;
			} 
			if (levelsData == null) // No data at all
				return new LevelInfo();

			if (levelNumber < 0)
				levelNumber = BattleManager.currentLevel.Number;

			var levels = levelsData.levels;
			if (levels == null || levels.Length < 1)
				return new LevelInfo();  // No data at all
			
			int index = levelNumber - 1;
			if (index < 0  || index >= levels.Length)
				index = 0;
			var lvl = levels[index];
			if (lvl == null)
				return new LevelInfo(); // Still no data at all
			
			return lvl;
		}

		#endregion
	}
}
