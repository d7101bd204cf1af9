// The two-player level's timeline (what its .playable file holds).
using UnityEngine.Timeline;

namespace Host
{
    public static partial class Data
    {
        /// <summary>Each team's story in LevelPVP: one wave of more creeps than a team has Hearts, sent at the other team's base.</summary>
        public static readonly TimelineAsset PvpStory = Story("LevelPVPStory", 3, 1, 12);
    }
}
