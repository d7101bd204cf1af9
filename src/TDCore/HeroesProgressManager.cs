/*
 * Tracks experience, badges and ability levels for each hero, keyed by hero index, and saves them
 * as JSON through SaveManager. A hero's level is never stored: it is computed from exp by
 * GetLevelByExp, the inverse of the cumulative-exp formula in GetExpByLevel. SetExperience grants
 * one badge per level gained, and AddAbilityLevel spends those badges. Experience is capped at the
 * exp of MaxLevel, which comes from the hero's ability limits in Infos. The chosen hero index is
 * kept apart from this data, in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Events;
using System.Linq;

namespace TDCore
{
    public class HeroesProgressManager : Singleton<HeroesProgressManager>, ISavable
    {
        /// <summary>
        /// Price of 1000 experience points, scaled to the exp actually needed in
        /// GetPriceForNextLevel.
        /// </summary>
        public GameResource.Price thousandExpPrice;

        /// <summary>
        /// Raised by SetExperience and AddAbilityLevel with the hero index and its live progress
        /// object.
        /// </summary>
        public readonly UnityEvent<int, HeroProgress> OnHeroProgressChanged = new UnityEventHeroProgress();

        [Serializable]
        public class HeroProgress
        {
            public float exp;
            public int badges;

            public HeroProgress() : this(0, 0) { }
            
            public HeroProgress(float exp, int badges)
            {
                this.exp = exp;
                this.badges = badges;

                abilitiesLevels = new Dictionary<string, int>();
            }

            /// <summary>
            /// Maps ability name to level; GetAbilityLevel adds a 0 entry for any name it has not
            /// seen.
            /// </summary>
            public Dictionary<string, int> abilitiesLevels { get; private set; }

            public int Level
            {
                // Yields 0 when no manager instance exists.
                get { return Singleton<HeroesProgressManager>.Instance ? Singleton<HeroesProgressManager>.Instance.GetLevelByExp(exp) : 0; }
            }

            /// <summary>
            /// Sums maxLevel over the hero's abilities and subtracts initialBadges, since those
            /// badges are granted at creation. For example, abilities with limits 3, 3 and 4 give
            /// 10; minus 3 starting badges gives MaxLevel 7, so the level-up badges plus the
            /// starting ones add up to exactly 10.
            /// </summary>
            public int MaxLevel
            {
                get
                {
                    var res = 0;

                    var heroesProgress = Singleton<HeroesProgressManager>.Instance;
                    if (NullableSingleton<Infos>.Instance != null && NullableSingleton<Infos>.Instance.heroesInfo != null
                           && heroesProgress != null)
                    {
                        // Finds the hero's index by reference equality with this object in
                        // Progress.
                        var heroIndex = heroesProgress.Progress.Keys.FirstOrDefault(k => heroesProgress.Progress[k] == this);
                        var heroInfo = NullableSingleton<Infos>.Instance.heroesInfo.heroes[heroIndex];

                        foreach (var ability in heroInfo.abilities)
                        {
                            var aInfo = NullableSingleton<Infos>.Instance.abilitiesInfo[ability];
                            if(aInfo != null)
                                res += aInfo.maxLevel;
                        }

                        // Clamped so that starting badges exceeding the ability total cannot
                        // produce a negative level.
                        res = Math.Max(0, res - heroesProgress.initialBadges);
                    }

                    return res;
                }
            }

            public float MaxExpirience
            {
                get
                {
                    return Singleton<HeroesProgressManager>.Instance ? Singleton<HeroesProgressManager>.Instance.GetExpByLevel(MaxLevel) : 0;
                }
            }

            /// <summary>
            /// Fraction of the way from the current level's threshold to the next one. With 500/100
            /// settings, level 1 starts at 500 and level 2 at 1100, so exp 800 gives 0.5.
            /// </summary>
            public float CurrentLevelProgress
            {
                get
                {
                    if (Singleton<HeroesProgressManager>.Instance == null)
                        return 0;

                    int curLevel = Level;
                    float minExp = Singleton<HeroesProgressManager>.Instance.GetExpByLevel(curLevel);
                    float maxExp = Singleton<HeroesProgressManager>.Instance.GetExpByLevel(curLevel + 1);
                    return (exp - minExp) / (maxExp - minExp);
                }
            }

            public int GetAbilityLevel(string name)
            {
                var res = 0;

                if (!abilitiesLevels.TryGetValue(name, out res))
                {
                    abilitiesLevels.Add(name, res);
                }

                return res;
            }

            public void SetAbilityLevel(string name, int level)
            {
                if (abilitiesLevels.ContainsKey(name))
                {
                    abilitiesLevels[name] = level;
                }
                else
                {
                    abilitiesLevels.Add(name, level);
                }
            }

            /// <summary>
            /// Copies exp, badges and every ability entry into a new dictionary, so changing the
            /// clone leaves the original unchanged.
            /// </summary>
            public HeroProgress Clone()
            {
                var res = new HeroProgress(exp, badges);
                foreach (var kvp in abilitiesLevels)
                {
                    res.SetAbilityLevel(kvp.Key, kvp.Value);
                }
                return res;
            }

            public override string ToString()
            {
                return (string.Format("hero progress: Level {0}, exp {1}, badges: {2}", Level, exp, badges));
            }
        }

        /// <summary>
        /// Cumulative thresholds: level 1 costs expForFirstLevel, and each later level costs
        /// expForNextLevel more than the one before.
        /// </summary>
        public float expForFirstLevel = 500;
        public float expForNextLevel = 100;
        public Dictionary<int, HeroProgress> Progress { get; private set; }

        private const string keyChoosenHeroIndex = "HeroesProgressManagerChoosenHero";
        public static readonly UnityEvent<int> OnHeroChosen = new UnityEventInt();

        public float expByAds = 200;
        public float expByVictory = 500;
        public int initialBadges = 3;

        private class UnityEventHeroProgress : UnityEvent<int, HeroProgress> { }

        protected override void Awake()
        {
            base.Awake();

            if (Singleton<SaveManager>.Instance != null)
                Singleton<SaveManager>.Instance.Add(this);
        }

		/// <summary>
		/// Creates Progress lazily. An unknown hero index gets a new entry with 0 exp and
		/// initialBadges.
		/// </summary>
		public HeroProgress GetProgress(int index)
		{
            if (Progress == null)
                Initialize();

            HeroProgress value;
            if (!Progress.TryGetValue(index, out value))
            {
                Progress.Add(index, value = new HeroProgress(exp: 0, badges: initialBadges));
            }

			return value;
		}

        /// <summary>
        /// Compares the level before and after the change. Only a rise grants badges, one per
        /// level, so lowering exp keeps the badges already earned.
        /// </summary>
        private void SetExperience(int index, float newValue)
        {
            var progress = GetProgress(index);

            int curLevel = progress.Level;

            progress.exp = newValue;

            int newLevel = progress.Level;

            if(newLevel > curLevel)
            {
                progress.badges += newLevel - curLevel;
            }

            OnHeroProgressChanged.Invoke(index, progress);
        }

		/// <summary>
		/// Caps the result at MaxExpirience. For example, at 1700 exp with a cap of 1800, adding
		/// 500 stores 1800.
		/// </summary>
		public void AddExperience(int index, float delta)
		{
            var progress = GetProgress(index);
            var maxExp = progress.MaxExpirience;

            if (progress.exp + delta > maxExp)
            {
                SetExperience(index, maxExp);
            }
            else
            {
                SetExperience(index, progress.exp + delta);
            }
        }

        public void AddAbilityLevel(int heroIndex, string abilityName, int abilityLevelDelta)
        {
            var progress = GetProgress(heroIndex);

            // Rejects the whole request when there are too few badges, so nothing is partly
            // applied.
            if (progress.badges < abilityLevelDelta)
                return;

            progress.SetAbilityLevel(abilityName, progress.GetAbilityLevel(abilityName) + abilityLevelDelta);
            progress.badges -= abilityLevelDelta;

			OnHeroProgressChanged.Invoke(heroIndex, progress);
		}

        public void LevelUp(int index)
        {
            var curProgress = GetProgress(index);
            // Jumps exp to the exact threshold of the next level, and never past MaxLevel.
            var newLevel = Mathf.Min(curProgress.Level + 1, curProgress.MaxLevel);
            var requeredExp = GetExpByLevel(newLevel);
            SetExperience(index, requeredExp);
        }

        public bool IsMaxLevelAchieved(int heroIndex)
        {
            var progress = GetProgress(heroIndex);
            return progress.Level >= progress.MaxLevel;
        }

        public float GetExpByLevel(int level)
        {
            if (level == 0)
                return 0;
            // Cumulative exp for level L is L/2 * (2*first + (L-1)*next). With 500/100, level 3
            // gives (500+500+200)*3*0.5 = 1800; the formula also yields 500 at level 1, matching
            // the shortcut.
            return level <= 1 ? expForFirstLevel : (expForFirstLevel + expForFirstLevel + (level - 1) * expForNextLevel) * level * 0.5f;
        }

        /// <summary>
        /// Solves next*L^2 + (2*first - next)*L - 2*exp = 0 for its positive root and floors it.
        /// For exp 1100 with 500/100: d = sqrt(900^2 + 8*100*1100) = 1300, so (-900+1300)/200 = 2.
        /// </summary>
        public int GetLevelByExp(float exp)
        {
            //solve for level: exp == (2 * expFL + (level-1)*expNL) * level * 0.5f
            float a = expForNextLevel;
            float b = 2 * expForFirstLevel - expForNextLevel;
            float c = -2 * exp;
            float d = Mathf.Sqrt(b * b - 4 * a * c);

            return Mathf.FloorToInt((-b + d) / (2 * a));
        }

        public GameResource.Price GetPriceForNextLevel(int heroIndex)
        {
            var curProgress = GetProgress(heroIndex);
            var newLevel = Mathf.Min(curProgress.Level + 1, curProgress.MaxLevel);
            var deltaExp = GetExpByLevel(newLevel) - curProgress.exp;

            var res = thousandExpPrice;

            // Price scales linearly with missing exp: an amount of 100 per 1000 exp and 600 exp
            // missing gives 60.
            res.amount = Mathf.RoundToInt(thousandExpPrice.amount * 0.001f * deltaExp);

            return res;
        }

        /// <summary>
        /// Static and backed by PlayerPrefs, so it works without a manager instance. The setter
        /// writes and raises OnHeroChosen only when the value actually changes.
        /// </summary>
        public static int ChoosenHeroIndex      
        {
            get { return PlayerPrefs.GetInt(keyChoosenHeroIndex, 0); }
            set
            {
                if (ChoosenHeroIndex == value)
                    return;

                PlayerPrefs.SetInt(keyChoosenHeroIndex, value);
                OnHeroChosen.Invoke(value);
            }
        }

        #region ISavable      

        /// <summary>
        /// Key under which SaveManager stores this object's JSON.
        /// </summary>
        public string SaveId { get { return "HeroesProgress"; } }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(Progress);
        }

        public bool Deserialize(string serialized)
        {
            try
            {
                Progress = JsonConvert.DeserializeObject<Dictionary<int, HeroProgress>>(serialized);

                // An empty dictionary counts as failure, so SaveManager calls Initialize instead.
                return Progress != null && Progress.Count > 0;
            }
            catch (Exception e)
            {
                Debug.LogError("Can't deserialize: " + e);
            }
            return false;
        }

        public void Initialize()
        {
            Progress = new Dictionary<int, HeroProgress>();
        }
        #endregion

        #region Debug
        [ContextMenu("Log")]
        private void Log()
        {
            foreach (var kvp in Progress)
            {
                Debug.Log(kvp.Key + ": " + kvp.Value.exp);
            }
        }

        [ContextMenu("ResetProgress")]
        void ResetProgress()
        {
            Progress.Clear();
        }
        #endregion
    }
}
