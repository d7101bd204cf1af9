/*
 * A singleton that plays music on one dedicated AudioSource and sound effects on pooled
 * AudioSources. Each pooled source is wrapped in a SourceInfo that tracks a use count and a
 * playback coroutine. PlaySound caps the copies of a clip playing at once using AudioInfo
 * settings, and shares existing copies past the cap; StopSound releases one use and stops the
 * source when none remain. Finished sources are deactivated and queued for reuse. BattleManager
 * events stop, mute, pause and resume sounds. Sources and Volume store their settings in
 * PlayerPrefs and apply them to the mixer and the listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;

namespace TDCore
{
    [AddComponentMenu("TDCore/AudioController")]
    public class AudioController : Singleton<AudioController>
    {
        [Flags]
        public enum Mode { None=0, Sound=1, Music=2, All=Sound|Music }

        private const string optionKeySources = "AudioControllerSources";
        private const string optionKeyVolume = "AudioControllerVolume";

        public AudioInfo audioInfoAsset;

        [SerializeField]
        private AudioSource audioSourcePrefab;
        [SerializeField]
        private AudioMixer audioMixer;
        [SerializeField]
        private AudioMixerGroup audioMixerGroupSounds;
        [SerializeField]
        private AudioMixerGroup audioMixerGroupMusic;
        [Header("All, Sound, Music, None")]
        [SerializeField]
        private AudioMixerSnapshot[] audioSnapshots;
        
        private AudioSource musicSource;
        public int defaultMaxInstances = 3;

        /// <summary>
        /// This is static and read only when a SourceInfo is built, so muting affects new sounds,
        /// not ones already playing.
        /// </summary>
        private static bool muteSounds = false;

        /// <summary>
        /// Holds the active wrappers; an entry leaves this set in CleanUp, when its source joins
        /// the unused queue.
        /// </summary>
        private HashSet<SourceInfo> soundSourcesPlaying = new HashSet<SourceInfo>();
        private Queue<AudioSource> soundSourcesUnused = new Queue<AudioSource>();

        /// <summary>
        /// Wraps one pooled AudioSource. Play, Pause, Resume and Stop each replace the single
        /// coroutine stored here, and isFinalizing marks a source that is only waiting to end.
        /// </summary>
        class SourceInfo
        {
            public readonly AudioSource source;
            public readonly AudioInfo.Info audioInfo;

            private readonly AudioController controller;
            private Coroutine routine;
            public bool isFinalizing;

            public SourceInfo(AudioClip clip, AudioInfo.Info audioInfo, AudioController controller)
            {
                // Reuses a pooled source when one is available; otherwise it instantiates the
                // prefab under the controller, routed to the sounds mixer group.
                if (controller.soundSourcesUnused.Count > 0)
                {
                    source = controller.soundSourcesUnused.Dequeue();
                    source.gameObject.SetActive(true);
                }
                else
                {
                    source = Instantiate(controller.audioSourcePrefab, controller.transform);
                    source.outputAudioMixerGroup = controller.audioMixerGroupSounds;
                }
                source.clip = clip;
                this.audioInfo = audioInfo;
                this.controller = controller;
                source.volume = muteSounds? 0: audioInfo != null ? audioInfo.volume : 1;
            }

            public int UseCount { get; private set; }
            public bool InUse { get { return UseCount > 0; } }
            public void Retain() { UseCount++; }
            /// <summary>
            /// Never goes below zero, and returns whether any use remains, which StopSound uses to
            /// decide whether to stop.
            /// </summary>
            public bool Release() { UseCount = Mathf.Max(0, UseCount - 1); return InUse; }

            public void Play(bool fromBegin = true)
            {
                if (routine != null)
                    controller.StopCoroutine(routine);
                routine = controller.StartCoroutine(RoutinePlay(fromBegin));
            }
            
            IEnumerator RoutinePlay(bool fromBegin)
            {
                isFinalizing = false;

                if (fromBegin)
                    source.time = 0;
                else
                    source.time = Mathf.Clamp(source.time, 0, source.clip.length);
                
                // Playback does not start while a battle is paused.
                yield return new WaitWhile(() => BattleManager.Instance != null && BattleManager.Instance.Pause);

                source.Play();
                if (source.loop)
                {
                    // Without a valid loop range, the AudioSource's own looping takes over and
                    // this routine ends.
                    if (audioInfo == null || !audioInfo.loopRange.IsCorrect)
                        yield break;

                    // Example: with loopRange 2..8 and time 0, this waits 6 real seconds, then
                    // keeps jumping back to 2 and waiting loopRange.Magnitude per pass. Realtime
                    // waits ignore timeScale.
                    float timeUntilLoopEnd = audioInfo.loopRange.max - source.time;
                    if (timeUntilLoopEnd > 0)
                        yield return new WaitForSecondsRealtime(timeUntilLoopEnd);

                    while (source.loop)
                    {
                        source.time = audioInfo.loopRange.min;
                        yield return new WaitForSecondsRealtime(audioInfo.loopRange.Magnitude);
                    }
                }
                // A non-looping clip waits out its remainder here before its source returns to the
                // pool.
                yield return RoutineFinalize();
            }

            public void Pause()
            {
                // A finalizing source is left running so it can still finish and be recycled.
                if (isFinalizing)
                    return;

                if (routine != null)
                {
                    controller.StopCoroutine(routine);
                    routine = null;
                }

                source.Pause();
            }
            public void Resume()
            {
                // Only a paused wrapper, whose routine was cleared, restarts, and it continues
                // from its current time.
                if (routine == null)
                    routine = controller.StartCoroutine(RoutinePlay(false));
            }

            public void Stop(bool instant = false)
            {
                if (isFinalizing)
                    return;

                // Example: a sound that is paused, has only just started, or is still before
                // loopRange.min stops at once. Past that point, the loop-jumping routine is
                // dropped and RoutineFinalize lets playback run to the clip's end.
                instant = instant || routine == null || (audioInfo != null && source.time < audioInfo.loopRange.min) || source.time < Time.deltaTime;
                if (routine != null)
                    controller.StopCoroutine(routine);
                routine = null;

                if (instant)
                {
                    CleanUp();
                }
                else
                {
                    routine = controller.StartCoroutine(RoutineFinalize());
                }
            }

            IEnumerator RoutineFinalize()
            {
                isFinalizing = true;
                
                // A source that is no longer playing is recycled without waiting, and waits
                // shorter than one frame are skipped.
                float timeRemaining = source.isPlaying ? source.clip.length - source.time : 0;
                if (timeRemaining > Time.deltaTime)
                    yield return new WaitForSecondsRealtime(timeRemaining);
                
                CleanUp();
            }

            private void CleanUp()
            {
                // Unity's bool check skips the pool step when the source object was destroyed.
                if (source)
                {
                    source.Stop();
                    source.clip = null;
                    source.gameObject.SetActive(false);
                    source.name = "Unused";
                    controller.soundSourcesUnused.Enqueue(source);
                }

                if (routine != null)
                {
                    controller.StopCoroutine(routine);
                    routine = null;
                }

                controller.soundSourcesPlaying.Remove(this);
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder("Source Info:");
                sb.Append(routine == null ? "  Routined" : " NoRoutine");
                sb.Append(isFinalizing ? " Final" : " Start");
                if (source)
                {
                    sb.AppendFormat(" [{0}] \"{1}\"", source.transform.GetSiblingIndex(), source.name);
                    sb.Append(source.isActiveAndEnabled ? " Enabled" : " Disabled");
                    sb.Append((source.isPlaying ? " ▶" : " ■"));
                    if (source.clip)
                    {
                        sb.AppendFormat(" Clip=\"{0}\" {1}/{2}", source.clip.name, source.time, source.clip.length);
                    }
                    else
                    {
                        sb.Append(" Clip=null");
                    }
                }
                return sb.ToString();
            }
        }

        public Mode Sources
        {
            get
            {
                return (Mode)PlayerPrefs.GetInt(optionKeySources, (int)Mode.All);
            }
            set
            {
                PlayerPrefs.SetInt(optionKeySources, (int)value);
                // The weights follow the snapshot order All, Sound, Music, None. For example,
                // Mode.Music gives {0,0,1,0} and switches instantly to the Music snapshot.
                audioMixer.TransitionToSnapshots(audioSnapshots, new float[] { value == Mode.All ? 1 : 0, value == Mode.Sound ? 1 : 0, value == Mode.Music ? 1 : 0, value == Mode.None ? 1 : 0 }, 0);
            }
        }

        public float Volume
        {
            get
            {
                return PlayerPrefs.GetFloat(optionKeyVolume, 1);
            }
            set
            {
                // The same value goes to AudioListener.volume and to PlayerPrefs.
                PlayerPrefs.SetFloat(optionKeyVolume, AudioListener.volume = value);
            }
        }

        virtual protected void Start()
        {
            // Assigning the stored values back to themselves applies them to the mixer and the
            // listener at startup.
            Sources = Sources;
            Volume = Volume;
        }

        protected override void Awake()
        {
            base.Awake();

            // Battle hooks are attached each time a BattleManager instance appears; a null
            // instance clears muting.
            BattleManager.OnInstanceChanged.AddListener(SubscribeBattleManager);
        }

        private void SubscribeBattleManager(BattleManager instance)
        {
            if (instance != null)
            {
                instance.OnStart.AddListener(OnBattleStart);
                instance.OnFinish.AddListener(OnBattleFinish);
                instance.OnQuit.AddListener(StopSounds);
                instance.OnPause.AddListener(OnBattlePause);
            }
            else
            {
                muteSounds = false;
            }
        }

        private void OnBattleFinish()
        {
            StopSounds();
            // After a battle ends, new sounds start silent until the next battle starts or the
            // manager goes away.
            muteSounds = true;
        }

        private void OnBattleStart()
        {
            StopSounds();
            muteSounds = false;
        }

        private void OnBattlePause(bool pause)
        {
            // Pausing affects only single-player levels.
            if (BattleManager.currentLevel.IsSingleplayer)
            {
                if (pause)
                    PauseSounds();
                else
                    ResumeSounds();
            }
        }

        public void PlaySound(AudioClip clip, bool loop = false)
        {
            if (clip == null)
                return;

            // Clips marked battleOnly in the asset are skipped when no BattleManager exists.
            if (audioInfoAsset[clip] != null && audioInfoAsset[clip].battleOnly && !BattleManager.Instance)
                return;
            
            SourceInfo info = null;
            // Clips without an AudioInfo entry use defaultMaxInstances.
            int maxInstances = audioInfoAsset[clip] == null ? defaultMaxInstances : audioInfoAsset[clip].maxInstances;

            if (soundSourcesPlaying.Where(s => s.source.clip == clip).Count() < maxInstances)
            {
                info = new SourceInfo(clip, audioInfoAsset[clip], this);
                soundSourcesPlaying.Add(info);
                info.source.name = clip.name;
                info.source.clip = clip;
                info.source.loop = loop;
                info.Play();
            }
            else
            {
                // At the cap no new source starts; the least shared copy is retained instead.
                // Example: with a cap of 3 and copies at use counts 2, 1 and 4, the second copy's
                // count becomes 2.
                int useCount = int.MaxValue;
                foreach (var item in soundSourcesPlaying)
                {
                    if (item.source.clip == clip && item.UseCount < useCount)
                    {
                        useCount = item.UseCount;
                        info = item;
                    }
                }
            }
            if (info != null)
                info.Retain();
        }

        public void StopSound(AudioClip clip)
        {
            SourceInfo info = null;

            // Releases the most shared copy of the clip. For example, with counts 1 and 3 the
            // second drops to 2 and nothing stops, while a lone copy at 1 drops to 0 and is
            // stopped.
            int useCount = -1;
            foreach (var item in soundSourcesPlaying)
            {
                if (item.source.clip == clip && item.UseCount > useCount)
                {
                    useCount = item.UseCount;
                    info = item;
                }
            }
            if (info != null && !info.Release())
                info.Stop();
        }

        public void StopSounds()
        {
            Debug.Log("Stopping sounds, " + ToString());
            // Iterates over a copy because Stop(true) removes each entry from the set through
            // CleanUp.
            SourceInfo[] copySources = new SourceInfo[soundSourcesPlaying.Count];
            soundSourcesPlaying.CopyTo(copySources, 0);
            foreach (var item in copySources)
                item.Stop(true);
        }

        public void PauseSounds()
        {
            Debug.Log("Pausing sounds, " + ToString());
            foreach (var item in soundSourcesPlaying)
            {
                item.Pause();
            }
        }
        public void ResumeSounds()
        {
            Debug.Log("Resuming sounds begin, " + ToString());
            foreach (var item in soundSourcesPlaying)
            {
                item.Resume();
            }
            Debug.Log("Resuming sounds end, " + ToString());
        }

        public void PlayMusic(AudioClip clip, bool loop = true)
        {
            // The music source is created once, on the music mixer group, and then reused; a new
            // clip replaces the current one.
            if (musicSource == null)
            {
                musicSource = Instantiate(audioSourcePrefab, transform);
                musicSource.outputAudioMixerGroup = audioMixerGroupMusic;
                musicSource.name = "Music";
            }
            musicSource.clip = clip;
            musicSource.loop = loop;
            musicSource.Play();
        }
        public void StopMusic()
        {
            if (musicSource)
                musicSource.Stop();
        }

        /// <summary>
        /// Lists every child AudioSource, pooled or not, for the debug logs.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("AudioController sources:");
            for (int i = 0; i < transform.childCount; i++)
            {
                AudioSource src = transform.GetChild(i).GetComponent<AudioSource>();
                if (src)
                {
                    sb.AppendFormat("\n\t[{0}] Source \"{1}\" active={2} clip={3} isPlaying={4}", i, src.name, src.isActiveAndEnabled, src.clip ? src.clip.name : "null", src.isPlaying);
                }
            }
            return sb.ToString();
        }
    }
}
