/*
 * Identifies a level by prefix, number, difficulty and player count, builds its scene name from
 * these, and orders levels so they can be sorted.
 */
using System;
using UnityEngine;

namespace TDCore {
    [Serializable]
    public struct LevelDescriptor : IComparable<LevelDescriptor> {
        public bool IsSingleplayer => PlayersCount < 2;
        public bool HasNumber => Number > 0;
        /// <summary>
        /// Prefix "Level" with Number 3 gives the scene "Level3"; a Number of zero or less gives
        /// the bare prefix.
        /// </summary>
        public string SceneName => HasNumber ? Prefix + Number : Prefix;

        public string Prefix;
        public int Number;

        [Range(0, 1)] public int Difficulty;

        [Range(1, 2)] public int PlayersCount;

        public LevelDescriptor(
            int number = 0, string prefix = "Level",
            int difficulty = 0, int playersCount = 1)
        {
            Prefix = prefix;
            Number = number;
            Difficulty = difficulty;
            // A player count of zero or below is raised to one, which makes the level
            // single-player.
            PlayersCount = Mathf.Max(1, playersCount);
        }

        public override string ToString() =>
            $"[{Prefix}#{(HasNumber ? Number.ToString() : "NaN")} " +
            $"difficulty={Difficulty} for {PlayersCount}-players]";

        /// <summary>
        /// Compares prefix, then number, then difficulty; PlayersCount is not compared, so
        /// descriptors that differ only in it compare equal.
        /// </summary>
        public int CompareTo(LevelDescriptor other) {
            var cmp = Prefix.CompareTo(other.Prefix);
            if (cmp != 0) {
                return cmp;
            }
            
            cmp = Number.CompareTo(other.Number);
            if (cmp != 0) {
                return cmp;
            }

            return Difficulty.CompareTo(other.Difficulty);
        }
    }
}
