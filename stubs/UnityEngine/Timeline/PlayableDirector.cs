// Stand-in for Unity's PlayableDirector (UnityEngine.Playables): plays a TimelineAsset, calling its clips' behaviours as time passes.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        [SerializeField] PlayableAsset m_PlayableAsset;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] DirectorUpdateMode m_UpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField] DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        [SerializeField] double m_InitialTime;
        [SerializeField] List<Object> m_BindingKeys = new List<Object>(), m_BindingValues = new List<Object>();

        sealed class ClipRun { public TimelineClip clip; public Playable playable; public bool active; }
        sealed class TrackRun { public TrackAsset track; public Playable mixer; public readonly List<ClipRun> clips = new List<ClipRun>(); }

        double m_Time, lastEvaluated;
        PlayableGraph graph;
        readonly List<TrackRun> runs = new List<TrackRun>();
        ulong frameId;

        public event Action<PlayableDirector> played, paused, stopped;

        public PlayableAsset playableAsset { get => m_PlayableAsset; set { if (m_PlayableAsset != value) { DestroyGraph(); m_PlayableAsset = value; } } }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public DirectorUpdateMode timeUpdateMode { get => m_UpdateMode; set => m_UpdateMode = value; }
        public double time { get => m_Time; set => m_Time = value; }
        public double duration => m_PlayableAsset ? m_PlayableAsset.duration : 0;
        public PlayState state { get; private set; } = PlayState.Paused;

        public Object GetGenericBinding(Object key) { int i = m_BindingKeys.IndexOf(key); return i < 0 ? null : m_BindingValues[i]; }

        void Awake() { m_Time = lastEvaluated = m_InitialTime; if (m_PlayOnAwake && m_PlayableAsset) Play(); }

        void Update()
        {
            if (state != PlayState.Playing || m_UpdateMode == DirectorUpdateMode.Manual) return;
            m_Time += m_UpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            double d = duration;
            if (m_Time >= d)
            {
                if (m_WrapMode == DirectorWrapMode.None) { Evaluate(); Stop(); return; }
                m_Time = m_WrapMode == DirectorWrapMode.Loop && d > 0 ? m_Time % d : d;
            }
            Evaluate();
        }

        void OnDestroy() => DestroyGraph();

        public void Play(PlayableAsset asset) { playableAsset = asset; Play(); }
        public void Play()
        {
            if (!m_PlayableAsset) return;
            RebuildGraphIfNeeded();
            graph.Play();
            state = PlayState.Playing;
            played?.Invoke(this);
        }
        public void Pause() { if (state != PlayState.Playing) return; state = PlayState.Paused; if (graph.IsValid()) graph.Stop(); paused?.Invoke(this); }
        public void Resume() { if (state == PlayState.Paused && m_PlayableAsset) { RebuildGraphIfNeeded(); graph.Play(); state = PlayState.Playing; } }
        public void Stop()
        {
            bool had = graph.IsValid() || state == PlayState.Playing;
            DestroyGraph();
            state = PlayState.Paused;
            m_Time = lastEvaluated = m_InitialTime;
            if (had) stopped?.Invoke(this);
        }

        /// <summary>Evaluates the timeline at the current time: clips entered get OnBehaviourPlay, active ones PrepareFrame and ProcessFrame, clips left OnBehaviourPause.</summary>
        public void Evaluate()
        {
            if (!m_PlayableAsset) return;
            RebuildGraphIfNeeded();
            var t = m_Time;
            var info = new FrameData { frameId = ++frameId, deltaTime = (float)Math.Max(0, t - lastEvaluated), weight = 1, effectiveWeight = 1, effectiveSpeed = 1,
                evaluationType = state == PlayState.Playing ? FrameData.EvaluationType.Playback : FrameData.EvaluationType.Evaluate,
                seekOccurred = t < lastEvaluated, effectivePlayState = state };
            lastEvaluated = t;
            foreach (var run in runs.ToArray())
            {
                object playerData = GetGenericBinding(run.track);
                for (int i = 0; i < run.clips.Count; i++)
                {
                    var c = run.clips[i];
                    bool active = !run.track.muted && t >= c.clip.start && t < c.clip.end;
                    if (!c.playable.IsValid()) continue;
                    if (active) c.playable.SetTime(c.clip.ToLocalTime(t));
                    if (run.mixer.IsValid() && i < run.mixer.GetInputCount()) run.mixer.SetInputWeight(i, active ? 1 : 0);
                    if (active == c.active) continue;
                    c.active = active;
                    var b = Beh(c.playable);
                    if (active) { c.playable.Play(); b?.OnBehaviourPlay(c.playable, info); }
                    else { c.playable.Pause(); b?.OnBehaviourPause(c.playable, info); }
                }
                foreach (var c in run.clips) if (c.active && c.playable.IsValid()) Beh(c.playable)?.PrepareFrame(c.playable, info);
                if (run.mixer.IsValid()) Beh(run.mixer)?.PrepareFrame(run.mixer, info);
                foreach (var c in run.clips) if (c.active && c.playable.IsValid()) Beh(c.playable)?.ProcessFrame(c.playable, info, playerData);
                if (run.mixer.IsValid()) { run.mixer.SetTime(t); Beh(run.mixer)?.ProcessFrame(run.mixer, info, playerData); }
            }
        }

        static IPlayableBehaviour Beh(Playable p) => p.node?.behaviour as IPlayableBehaviour;

        // Builds the graph: for each track a mixer and, once per clip, the track's CreatePlayable(graph, gameObject, clip).
        void RebuildGraphIfNeeded()
        {
            if (graph.IsValid() || !m_PlayableAsset) return;
            graph = PlayableGraph.Create(name);
            runs.Clear();
            lastEvaluated = m_Time;
            if (m_PlayableAsset is TimelineAsset timeline)
            {
                foreach (var track in timeline.GetOutputTracks())
                {
                    var clips = new List<TimelineClip>(track.GetClips());
                    clips.Sort((a, b) => a.start.CompareTo(b.start));
                    var run = new TrackRun { track = track, mixer = track.CreateTrackMixer(graph, gameObject, clips.Count) };
                    for (int i = 0; i < clips.Count; i++)
                    {
                        var p = track.CreateClipPlayable(graph, gameObject, clips[i]);
                        if (p.IsValid())
                        {
                            p.SetDuration(clips[i].duration);
                            p.Pause();
                            if (run.mixer.IsValid()) run.mixer.ConnectInput(i, p, 0, 0);
                        }
                        run.clips.Add(new ClipRun { clip = clips[i], playable = p });
                    }
                    runs.Add(run);
                }
            }
            else m_PlayableAsset.CreatePlayable(graph, gameObject);
            foreach (var n in graph.data.nodes.ToArray()) (n.behaviour as IPlayableBehaviour)?.OnGraphStart(new Playable(n));
        }

        // Tears the graph down: active clips get OnBehaviourPause, then every behaviour OnGraphStop and OnPlayableDestroy.
        void DestroyGraph()
        {
            if (!graph.IsValid()) return;
            var info = new FrameData { frameId = ++frameId, weight = 1, effectiveWeight = 1, effectiveSpeed = 1, effectivePlayState = PlayState.Paused };
            foreach (var run in runs)
                foreach (var c in run.clips)
                    if (c.active && c.playable.IsValid()) { c.active = false; Beh(c.playable)?.OnBehaviourPause(c.playable, info); }
            foreach (var n in graph.data.nodes.ToArray()) (n.behaviour as IPlayableBehaviour)?.OnGraphStop(new Playable(n));
            var g = graph;
            graph = default(PlayableGraph);
            runs.Clear();
            g.Destroy();
        }
    }
}
