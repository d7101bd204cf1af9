/*
 * Records the best star count for each level descriptor and saves it through SaveManager using
 * Unity's JsonUtility. GetLevel finds or creates the entry for a descriptor, and SetStars only
 * ever raises the stored count. OnChange carries a level number: it fires when a level improves,
 * and for every stored entry after a load, so listeners can rebuild their state. LastPassedLevel
 * is the highest Number among stored entries, including entries created with zero stars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace TDCore
{
    public class LevelsProgressManager : Singleton<LevelsProgressManager>, ISavable
    {
        [Serializable]
        private class Progress
        {
            public List<LevelProgress> passedLevels = new List<LevelProgress>();
        }
        /// <summary>
        /// Serialized by Unity as a field, and separately turned into JSON text for the save file.
        /// </summary>
        [SerializeField]
        Progress progress;

        [Serializable]
        public class LevelProgress
        {
            public LevelDescriptor id;
            public int stars;
        }

        public int LastPassedLevel
        {
            get
            {
                if (progress == null || progress.passedLevels == null || progress.passedLevels.Count == 0)
                    return 0;
                // Reads Number only, so different difficulties of the same level count the same
                // here.
                return progress.passedLevels.Max(l => l.id.Number);
            }
        }

        public UnityEventInt OnChange = new UnityEventInt();

        protected override void Awake()
        {
            // Need to add these things BEFORE base.Awake() because 
            // loadable may be executed before Start() event,
            // which we can't take into account.
            var save = Singleton<SaveManager>.Instance;
            if (save != null)
                save.Add(this);

            base.Awake();
        }

        /// <summary>
        /// SaveManager.Remove unregisters only the exact instance it holds under this SaveId.
        /// </summary>
        void OnDestroy()
        {
            var save = Singleton<SaveManager>.Instance;
            if (save != null)
                save.Remove(this);

        }

        private LevelProgress GetLevel(LevelDescriptor level)
        {
            if (progress == null)
                progress = new Progress();

            // Entries are matched with CompareTo returning 0 rather than by reference, so a
            // freshly built descriptor finds its stored entry.
            LevelProgress lp = progress.passedLevels.Find(lvl => lvl.id.CompareTo(level) == 0);

            if (lp == null)
                progress.passedLevels.Add(lp = new LevelProgress() { id = level });

            return lp;
        }

        public int GetStars(int number, int difficulty)
        {
            if (progress == null)
                return 0;

            // Matches on Number and Difficulty only, returning the first such entry.
            var res = progress.passedLevels.Find(lvl => lvl.id.Number == number && lvl.id.Difficulty == difficulty);
            if (res == null) return 0;

            return res.stars;
        }

        public int GetStars(LevelDescriptor level)
        {
            if (progress == null)
                return 0;

            var res = progress.passedLevels.Find(lvl => lvl.id.CompareTo(level) == 0);
            if (res == null) return 0;
            
            return res.stars;
        }

        /// <summary>
        /// GetLevel runs first, so even a rejected call leaves an entry for the level. A value
        /// equal to or below the stored count returns false and raises no event.
        /// </summary>
        public bool SetStars(LevelDescriptor level, int stars)
        {
            var lp = GetLevel(level);

            if (lp.stars >= stars)
                return false;

            lp.stars = stars;
            OnChange.Invoke(level.Number);
            return true;
        }

        #region ISavable

        public string SaveId { get { return "LevelsProgress"; } }

        public string Serialize()
        {
            return JsonUtility.ToJson(progress);
        }

        public bool Deserialize(string serialized)
        {
            try
            {
                progress = JsonUtility.FromJson<Progress>(serialized);
                if (progress == null || progress.passedLevels == null)
                    return false;
                // Raised once per loaded entry so that views refresh after a load.
                foreach (var level in progress.passedLevels)
                {
                    OnChange.Invoke(level.id.Number);
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Can't deserialize: " + e.Message);
            }
            return false;
        }

        public void Initialize()
        {
            progress = new Progress();
        }

        #endregion

        #region Debug
        [ContextMenu("complete next level")]
        void DebugCompleteNextLevel()
        {
            // Random.Range with int arguments excludes the upper bound, giving 1 to 3 stars.
            SetStars(new LevelDescriptor(LastPassedLevel + 1, "Level", 0, 1), UnityEngine.Random.Range(1, 4));
        }
        [ContextMenu("clear last level")]
        void DebugClearLastLevel()
        {
            var level = new LevelDescriptor(LastPassedLevel, "Level", 0, 1);
            GetLevel(level).stars = 0;
            OnChange.Invoke(level.Number);
        }
        #endregion
    }
}
