/*
 * An asset listing playback settings per clip, looked up by clip through a dictionary filled in
 * OnEnable. Clips without an entry return null, and callers fall back to defaults.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TDCore
{
    [CreateAssetMenu(fileName = "AudioInfo", menuName = "TDCore/AudioInfo")]
    public class AudioInfo : ScriptableObject
    {
        public List<Info> infos;

        private Dictionary<AudioClip, Info> infosDict = new Dictionary<AudioClip, Info>();

        public void OnEnable()
        {
            foreach (var item in infos)
            {
                if (item.clip != null)
                    infosDict[item.clip] = item;
            }
        }

        public Info this[AudioClip clip]
        {
            get
            {
                Info info;
                return infosDict.TryGetValue(clip, out info) ? info : null;
            }
        }

        [System.Serializable]
        public class Info
        {
            public AudioClip clip;
            public RangeFloat loopRange = new RangeFloat(float.PositiveInfinity, float.NegativeInfinity);
            [Range(0, 1)]
            public float volume = 1;
            /// <summary>
            /// Caps how many copies of this clip AudioController.PlaySound runs at once.
            /// </summary>
            public int maxInstances = 3;
            public bool battleOnly = true;
        }
    }
}
