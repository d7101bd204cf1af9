// Stand-in for Unity's audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers): silent holders that keep play state and time.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    /// <summary>Keeps playing for the clip's length (real time at its pitch, as Unity's audio ignores timeScale) or, looped, until stopped.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1;
        public bool loop, mute, playOnAwake = true, ignoreListenerPause;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        float m_Time;
        bool playing, pausedByCall;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool isPlaying => playing && !pausedByCall;
        public float time { get => m_Time; set => m_Time = m_Clip ? Mathf.Clamp(value, 0, m_Clip.length) : 0; }

        public void Play() { if (!m_Clip || !isActiveAndEnabled) return; if (m_Time >= m_Clip.length) m_Time = 0; playing = true; pausedByCall = false; Debug.Log("Audio: playing " + m_Clip.name); }
        public void Stop() { playing = pausedByCall = false; m_Time = 0; }
        public void Pause() { if (playing) pausedByCall = true; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        /// <summary>
        /// The body is empty, so a one-shot is dropped and neither time nor isPlaying changes.
        /// Unity plays the clip once, scaled by volumeScale, on top of whatever the source is
        /// playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        void OnEnable() { if (playOnAwake && m_Clip) Play(); }
        void OnDisable() => Stop();

        void Update()
        {
            if (!isPlaying || (AudioListener.pause && !ignoreListenerPause)) return;
            if (!m_Clip) { Stop(); return; }
            float len = m_Clip.length;
            // Mathf.Abs makes a negative pitch still move time forward. In Unity a negative pitch
            // plays the clip in reverse.
            m_Time += Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            if (m_Time < len) return;
            if (loop && len > 0) m_Time %= len; else Stop();
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_Volume = 1;
        public static float volume { get => s_Volume; set => s_Volume = Mathf.Clamp01(value); }
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>The weights of the last TransitionToSnapshots, by snapshot name.</summary>
        internal readonly Dictionary<string, float> snapshotWeights = new Dictionary<string, float>();

        /// <summary>
        /// This always returns true and stores any name. Unity returns false for a name that is not
        /// an exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
        /// <summary>
        /// timeToReach is ignored: the weights are recorded and logged at once, where Unity blends
        /// towards them over that time.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            snapshotWeights.Clear();
            if (snapshots == null) return;
            for (int i = 0; i < snapshots.Length && weights != null && i < weights.Length; i++)
                if (snapshots[i] != null) snapshotWeights[snapshots[i].name ?? i.ToString()] = weights[i];
            Debug.Log("Audio mixer: " + string.Join(", ", System.Linq.Enumerable.Select(snapshotWeights, p => p.Key + "=" + p.Value)));
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
