// Stand-in for Unity's coroutine scheduler, yield instructions and MonoBehaviour.Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal int m_Frame;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        class InvokeEntry { public MonoBehaviour owner; public string method; public float at, repeat; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = MethodName(routine) };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        static string MethodName(IEnumerator r)
        {
            var n = r.GetType().Name; // compiler-generated: <Name>d__N
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Owner == null || c.m_Stack.Count == 0) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y ?? Phase.Update;
                c.m_Frame = Time.frameCount;
                if (y is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c) { c.m_Done = true; s_All.Remove(c); }

        internal static void Step(Phase phase)
        {
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner == null) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
            if (phase == Phase.Update) RunInvokes();
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            var w = c.m_Wait;
            switch (w)
            {
                case WaitForFixedUpdate _: return phase == Phase.FixedUpdate;
                // This phase is stepped right after LateUpdate in Engine.Frame. In Unity,
                // WaitForEndOfFrame resumes only after cameras and GUI have rendered the frame.
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || c.m_Frame == Time.frameCount) return false;
            switch (w)
            {
                case WaitForSeconds _: return Time.time >= c.m_WaitUntil;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_All.Where(x => x.m_Owner == (object)owner && match(x)).ToList()) Finish(c);
        }
        internal static void StopOwner(Behaviour owner)
        {
            foreach (var c in s_All.Where(x => ReferenceEquals(x.m_Owner, owner)).ToList()) Finish(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }
        static void RunInvokes()
        {
            foreach (var e in s_Invokes.ToArray())
            {
                if (e.owner == null) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.at || !s_Invokes.Contains(e)) continue;
                if (e.repeat > 0) e.at += e.repeat; else s_Invokes.Remove(e);
                // A method name with no match is skipped silently, since Engine.Call just returns
                // false. Unity logs an error that the invoked method couldn't be called.
                Engine.Call(e.owner, e.method);
            }
        }
    }
}
