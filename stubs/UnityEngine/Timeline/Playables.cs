// Stand-in for Unity's Playables API (UnityEngine.Playables): graphs of playables with script behaviours, driven by PlayableDirector.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }
    public enum DirectorWrapMode { Hold, Loop, None }

    internal sealed class PlayableNode
    {
        internal GraphData graph;
        internal object behaviour;
        internal double time, duration = double.MaxValue;
        internal PlayState state = PlayState.Playing;
        internal readonly List<PlayableNode> inputs = new List<PlayableNode>();
        internal readonly List<float> weights = new List<float>();
        internal bool valid = true;
    }

    internal sealed class GraphData
    {
        internal string name;
        internal bool valid = true, playing;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;
        public static PlayableHandle Null => default(PlayableHandle);
        public bool IsValid() => node != null && node.valid;
    }

    public interface IPlayable { PlayableHandle GetHandle(); }

    public struct PlayableGraph
    {
        internal GraphData data;
        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { data = new GraphData { name = name } };
        public bool IsValid() => data != null && data.valid;
        public bool IsPlaying() => IsValid() && data.playing;
        /// <summary>
        /// Play and Stop only set a flag here, and nothing evaluates the graph. No behaviour ever
        /// receives OnGraphStart, PrepareFrame or ProcessFrame, unlike Unity, where a playing graph
        /// makes these calls as it runs.
        /// </summary>
        public void Play() { if (IsValid()) data.playing = true; }
        public void Stop() { if (IsValid()) data.playing = false; }
        public void Destroy()
        {
            if (!IsValid()) return;
            foreach (var n in data.nodes.ToArray()) new Playable(n).Destroy();
            data.valid = data.playing = false;
        }
        internal PlayableNode NewNode(object behaviour, int inputCount)
        {
            var n = new PlayableNode { graph = data, behaviour = behaviour };
            for (int i = 0; i < inputCount; i++) { n.inputs.Add(null); n.weights.Add(0); }
            data.nodes.Add(n);
            return n;
        }
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode node;
        internal Playable(PlayableNode node) { this.node = node; }
        public static Playable Null => default(Playable);
        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable(graph.NewNode(null, inputCount));
        public PlayableHandle GetHandle() => new PlayableHandle { node = node };
        public bool Equals(Playable other) => node == other.node;
        public override bool Equals(object obj) => obj is Playable p && Equals(p);
        public override int GetHashCode() => node?.GetHashCode() ?? 0;
        public static bool operator ==(Playable a, Playable b) => a.node == b.node;
        public static bool operator !=(Playable a, Playable b) => a.node != b.node;
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode node;
        public static ScriptPlayable<T> Null => default(ScriptPlayable<T>);
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Create(graph, null, inputCount);
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            var behaviour = template == null ? new T() : (T)Clone.Invoke(template, null);
            var p = new ScriptPlayable<T> { node = graph.NewNode(behaviour, inputCount) };
            behaviour.OnPlayableCreate(p);
            return p;
        }
        static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        public T GetBehaviour() => node?.behaviour as T;
        public PlayableHandle GetHandle() => new PlayableHandle { node = node };
        public bool Equals(ScriptPlayable<T> other) => node == other.node;
        public static implicit operator Playable(ScriptPlayable<T> p) => new Playable(p.node);
        public static explicit operator ScriptPlayable<T>(Playable p)
        {
            if (p.node != null && !(p.node.behaviour is T)) throw new InvalidCastException("Can't cast Playable to ScriptPlayable<" + typeof(T).Name + ">");
            return new ScriptPlayable<T> { node = p.node };
        }
    }

    public static class PlayableExtensions
    {
        static PlayableNode N<U>(U p) where U : struct, IPlayable => p.GetHandle().node;
        static PlayableNode V<U>(U p) where U : struct, IPlayable
        {
            var n = N(p);
            if (n == null || !n.valid) throw new InvalidOperationException("This playable is not valid.");
            return n;
        }
        public static bool IsNull<U>(this U p) where U : struct, IPlayable => N(p) == null;
        public static bool IsValid<U>(this U p) where U : struct, IPlayable => N(p) != null && N(p).valid;
        public static PlayableGraph GetGraph<U>(this U p) where U : struct, IPlayable => new PlayableGraph { data = V(p).graph };
        public static double GetTime<U>(this U p) where U : struct, IPlayable => V(p).time;
        public static void SetTime<U>(this U p, double value) where U : struct, IPlayable => V(p).time = value;
        public static double GetDuration<U>(this U p) where U : struct, IPlayable => V(p).duration;
        public static void SetDuration<U>(this U p, double value) where U : struct, IPlayable => V(p).duration = value;
        public static PlayState GetPlayState<U>(this U p) where U : struct, IPlayable => V(p).state;
        /// <summary>
        /// Play and Pause here only set the stored state. No OnBehaviourPlay or OnBehaviourPause
        /// reaches the behaviour, unlike Unity, where evaluating the graph after such a change
        /// calls them.
        /// </summary>
        public static void Play<U>(this U p) where U : struct, IPlayable => V(p).state = PlayState.Playing;
        public static void Pause<U>(this U p) where U : struct, IPlayable => V(p).state = PlayState.Paused;
        public static int GetInputCount<U>(this U p) where U : struct, IPlayable => V(p).inputs.Count;
        public static void SetInputCount<U>(this U p, int count) where U : struct, IPlayable
        {
            var n = V(p);
            while (n.inputs.Count < count) { n.inputs.Add(null); n.weights.Add(0); }
            if (n.inputs.Count > count) { n.inputs.RemoveRange(count, n.inputs.Count - count); n.weights.RemoveRange(count, n.weights.Count - count); }
        }
        public static Playable GetInput<U>(this U p, int index) where U : struct, IPlayable => new Playable(V(p).inputs[index]);
        public static float GetInputWeight<U>(this U p, int index) where U : struct, IPlayable => V(p).weights[index];
        public static void SetInputWeight<U>(this U p, int index, float weight) where U : struct, IPlayable => V(p).weights[index] = weight;
        /// <summary>
        /// sourceOutputIndex is ignored, since nodes in this stub keep no outputs. Only the input
        /// list and its weight record the link, while Unity connects the given output port of the
        /// source.
        /// </summary>
        public static void ConnectInput<U, V2>(this U p, int inputIndex, V2 source, int sourceOutputIndex, float weight = 0) where U : struct, IPlayable where V2 : struct, IPlayable
        {
            var n = V(p);
            if (inputIndex >= n.inputs.Count) p.SetInputCount(inputIndex + 1);
            n.inputs[inputIndex] = N(source);
            n.weights[inputIndex] = weight;
        }
        public static void Destroy<U>(this U p) where U : struct, IPlayable
        {
            var n = N(p);
            if (n == null || !n.valid) return;
            (n.behaviour as IPlayableBehaviour)?.OnPlayableDestroy(new Playable(n));
            n.valid = false;
            n.graph.nodes.Remove(n);
        }
    }

    public struct FrameData
    {
        public enum EvaluationType { Evaluate, Playback }
        public ulong frameId { get; internal set; }
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
        public float effectiveWeight { get; internal set; }
        public float effectiveSpeed { get; internal set; }
        public EvaluationType evaluationType { get; internal set; }
        public bool seekOccurred { get; internal set; }
        public PlayState effectivePlayState { get; internal set; }
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual object Clone() => MemberwiseClone();
    }

    public interface IPlayableAsset
    {
        double duration { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => double.PositiveInfinity;
    }
}
