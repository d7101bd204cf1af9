// Stand-in for Unity's UnityEngine.Events (UnityEvent family, UnityAction delegates): runtime listeners (duplicates allowed, invoked over a snapshot,
// destroyed targets skipped) plus host-wired persistent calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A call wired as in the inspector: method name on a target object, with an optional fixed argument (converted from text) or, when null, the event's own arguments.
        [Serializable]
        internal class PersistentCall { public Object target; public string method; public string argument; }

        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> _calls;

        List<Delegate> Calls => _calls ?? (_calls = new List<Delegate>());

        protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
        protected void RemoveCall(Delegate d) { Calls.RemoveAll(c => c.Equals(d)); }
        public void RemoveAllListeners() => _calls?.Clear();   // the runtime listeners; persistent calls stay, as in Unity

        /// <summary>Host hook: wire a call as the inspector would (kept through Instantiate, target remapped by the copier).</summary>
        internal void AddPersistentListener(Object target, string method, string argument = null)
            => (m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>())).Add(new PersistentCall { target = target, method = method, argument = argument });

        /// <summary>The listeners at the time of the call; as in Unity, one whose target is a destroyed Object is skipped.</summary>
        protected IEnumerable<Delegate> Snapshot()
        {
            if (_calls == null) yield break;
            foreach (var d in _calls.ToArray()) if (!(d.Target is Object o) || o != null) yield return d;
        }
        protected bool HasPersistent => m_PersistentCalls != null && m_PersistentCalls.Count > 0;

        protected void InvokePersistent(object[] args)
        {
            foreach (var c in m_PersistentCalls.ToArray())
            {
                if (c == null || c.target == null || string.IsNullOrEmpty(c.method)) continue;
                MethodInfo best = null;
                foreach (var m in c.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != c.method) continue;
                    int n = m.GetParameters().Length;
                    if (c.argument != null ? n == 1 : n == args.Length) { best = m; break; }
                    if (n == 0 && best == null) best = m;
                }
                if (best == null) throw new MissingMethodException(c.target.GetType().Name, c.method);
                var ps = best.GetParameters();
                object[] a = ps.Length == 0 ? null : c.argument == null ? args : new[] { Convert(c.argument, ps[0].ParameterType) };
                best.Invoke(c.target, a);
            }
        }

        static object Convert(string s, Type t)
            => t == typeof(string) ? s : t.IsEnum ? Enum.Parse(t, s) : System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke()
        {
            if (HasPersistent) InvokePersistent(Array.Empty<object>());
            foreach (var d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0)
        {
            if (HasPersistent) InvokePersistent(new object[] { arg0 });
            foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            if (HasPersistent) InvokePersistent(new object[] { arg0, arg1 });
            foreach (var d in Snapshot()) ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            if (HasPersistent) InvokePersistent(new object[] { arg0, arg1, arg2 });
            foreach (var d in Snapshot()) ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
