// Stand-in for Unity's Timeline package (UnityEngine.Timeline): timeline assets of tracks and clips, buildable in code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags] public enum ClipCaps { None = 0, Looping = 1, Extrapolation = 2, ClipIn = 4, SpeedMultiplier = 8, Blending = 16, All = ~0 }
    public interface ITimelineClipAsset { ClipCaps clipCaps { get; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public readonly bool allowAutoCreate;
        public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) { }
        public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate) { inspectedType = clipClass; this.allowAutoCreate = allowAutoCreate; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public Color color { get; private set; }
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public TrackBindingTypeAttribute(Type type) { this.type = type; }
    }

    [Serializable]
    public class TimelineClip
    {
        public const double kDefaultClipDurationInSeconds = 5;
        [SerializeField] double m_Start, m_Duration = kDefaultClipDurationInSeconds, m_ClipIn, m_TimeScale = 1;
        [SerializeField] Object m_Asset;
        [SerializeField] string m_DisplayName;
        [NonSerialized] TrackAsset m_ParentTrack;

        internal TimelineClip(TrackAsset parent) { m_ParentTrack = parent; }
        public double start { get => m_Start; set => m_Start = Math.Max(0, value); }
        public double duration { get => m_Duration; set => m_Duration = Math.Max(0, value); }
        public double end => m_Start + m_Duration;
        public double timeScale { get => m_TimeScale; set => m_TimeScale = value > 0 ? value : 1; }
        public Object asset { get => m_Asset; set => m_Asset = value; }
        public string displayName { get => m_DisplayName; set => m_DisplayName = value; }
        public double ToLocalTime(double time) => (time - m_Start) * m_TimeScale + m_ClipIn;
        public override string ToString() => displayName;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] bool m_Muted;
        [SerializeField] internal List<TimelineClip> m_Clips = new List<TimelineClip>();
        [NonSerialized] internal TimelineAsset m_Timeline;

        public bool muted { get => m_Muted; set => m_Muted = value; }
        public bool hasClips => m_Clips.Count > 0;
        public double start => hasClips ? m_Clips.Min(c => c.start) : 0;
        public double end => hasClips ? m_Clips.Max(c => c.end) : 0;
        public override double duration => end - start;
        public IEnumerable<TimelineClip> GetClips() => m_Clips.ToArray();

        /// <summary>A clip of asset type T placed after the track's last clip, lasting the asset's duration (5 s if it has none).</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset => AddClip(ScriptableObject.CreateInstance<T>());
        TimelineClip AddClip(ScriptableObject asset)
        {
            var d = ((IPlayableAsset)asset).duration;
            var clip = new TimelineClip(this) { asset = asset, start = end, displayName = asset.GetType().Name, duration = d > 0 && !double.IsInfinity(d) ? d : TimelineClip.kDefaultClipDurationInSeconds };
            m_Clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Create(graph);
        protected virtual Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
            => clip.asset is IPlayableAsset a ? a.CreatePlayable(graph, gameObject) : Playable.Null;
        internal Playable CreateClipPlayable(PlayableGraph graph, GameObject go, TimelineClip clip) => CreatePlayable(graph, go, clip);
    }

    public class TimelineAsset : PlayableAsset, ITimelineClipAsset
    {
        [SerializeField] List<TrackAsset> m_Tracks = new List<TrackAsset>();

        public ClipCaps clipCaps => ClipCaps.All;
        /// <summary>Ends with the last clip.</summary>
        public override double duration => m_Tracks.Count == 0 ? 0 : m_Tracks.Max(t => t.end);
        public IEnumerable<TrackAsset> GetOutputTracks() => m_Tracks.ToArray();

        public T CreateTrack<T>(string name) where T : TrackAsset, new() => (T)CreateTrack(typeof(T), null, name);
        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new() => (T)CreateTrack(typeof(T), parent, name);
        /// <summary>
        /// In this stub the parent argument is ignored and every track joins the timeline's
        /// top-level list, unlike Unity, which nests a track created with a parent under that
        /// parent track.
        /// </summary>
        public TrackAsset CreateTrack(Type type, TrackAsset parent, string name)
        {
            var track = (TrackAsset)ScriptableObject.CreateInstance(type);
            track.name = name ?? type.Name;
            track.m_Timeline = this;
            m_Tracks.Add(track);
            return track;
        }

        /// <summary>
        /// In this stub the timeline's playable is an empty one with no inputs, unlike Unity, where
        /// it builds a playable that plays the timeline's tracks and clips.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Create(graph);
    }
}
