// Stand-in for the Unity player's native core: object registry, message dispatch in Unity's order, the frame loop,
// end-of-frame destruction and Instantiate's copy of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<float, Object>> s_DestroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        /// <summary>Objects created while this is set are assets (prefabs): in no scene and given no messages.</summary>
        internal static bool s_BuildingAsset;
        /// <summary>Objects created while a scene is being built wait for the whole scene before Awake.</summary>
        internal static SceneData s_LoadingScene;
        /// <summary>Hooks run each frame after Update (input clearing etc.).</summary>
        internal static event Action EndOfFrame;
        internal static event Action BeforeUpdate;

        internal static void Register(GameObject go)
        {
            go.m_IsAsset = s_BuildingAsset;
            s_GameObjects.Add(go);
            if (!go.m_IsAsset) Scenes.AddRoot(go, s_LoadingScene ?? Scenes.Active);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Cloner.EnsureSerialized(c, 0);
            if (c is Behaviour b) s_Behaviours.Add(b);
        }

        internal static void ComponentAdded(Component c)
        {
            var go = c.gameObject;
            if (go.m_IsAsset || s_LoadingScene != null && go.transform.root.gameObject.m_Scene == s_LoadingScene) return;
            if (go.activeInHierarchy) Activate(c);
        }

        static bool Live(GameObject go) { return !go.m_IsAsset && (s_LoadingScene == null || go.transform.root.gameObject.m_Scene != s_LoadingScene); }

        /// <summary>Awake (once) and OnEnable for a component whose object is active in the hierarchy.</summary>
        static void Activate(Component c)
        {
            if (!(c is Behaviour b) || c.m_Destroyed) return;
            if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.m_OnEnableCalled && b.gameObject.activeInHierarchy && !b.m_Destroyed) { b.m_OnEnableCalled = true; Call(b, "OnEnable"); }
        }

        static void Deactivate(Behaviour b)
        {
            if (b.m_OnEnableCalled) { b.m_OnEnableCalled = false; Call(b, "OnDisable"); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        /// <summary>After a change that may have activated or deactivated a hierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!Live(go)) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var objects = Subtree(go).ToList();
            foreach (var o in objects)
            {
                if (now && !o.activeInHierarchy) continue;
                foreach (var c in o.m_Components.ToArray())
                    if (now) Activate(c);
                    else if (c is Behaviour b) { Deactivate(b); Coroutines.StopOwner(b); }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.m_Children.ToArray())
                foreach (var g in Subtree(c.gameObject)) yield return g;
        }

        internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
        {
            foreach (var g in Subtree(go))
                if (includeInactive || g.activeInHierarchy)
                    foreach (var c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
        }

        internal static IEnumerable<GameObject> ActiveGameObjects()
        {
            return s_GameObjects.Where(g => !g.m_Destroyed && Live(g) && g.activeInHierarchy);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool all)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (var so in s_ScriptableObjects.ToArray()) if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            foreach (var g in s_GameObjects.ToArray())
            {
                if (g.m_Destroyed || !all && (!Live(g) || !g.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----
        internal static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return s_Methods[key] = m;
        }

        internal static bool Call(Object target, string name)
        {
            var m = Method(target.GetType(), name, 0);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }

        internal static bool Send(Object target, string name, object value)
        {
            var m = Method(target.GetType(), name, 1) ;
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { Invoke(target, m, new[] { value }); return true; }
            m = Method(target.GetType(), name, 0);
            if (m == null) return false;
            Invoke(target, m, null);
            return true;
        }

        static void Invoke(Object target, MethodInfo m, object[] args)
        {
            object r;
            try { r = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
            if (r is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine);
        }

        internal static void CallAll(string name, bool includeDisabled = false)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && (includeDisabled || b.isActiveAndEnabled) && Live(b.gameObject)) Call(b, name);
        }

        // ---- frame loop ----
        internal static void Frame(float unscaledDelta)
        {
            Time.BeginFrame(unscaledDelta);
            BeforeUpdate?.Invoke();
            Scenes.ProcessPending();
            RunStarts();
            // Each fixed step here only calls FixedUpdate and resumes WaitForFixedUpdate
            // coroutines. Unlike Unity's player loop, this loop runs no physics simulation and
            // sends no collision or trigger messages after them, and it renders nothing after
            // LateUpdate.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                foreach (var b in s_Behaviours.ToArray()) if (Updatable(b)) Call(b, "FixedUpdate");
                Coroutines.Step(Coroutines.Phase.FixedUpdate);
                Time.EndFixed();
            }
            foreach (var b in s_Behaviours.ToArray()) if (Updatable(b)) Call(b, "Update");
            Coroutines.Step(Coroutines.Phase.Update);
            RunStarts();
            foreach (var b in s_Behaviours.ToArray()) if (Updatable(b)) Call(b, "LateUpdate");
            Coroutines.Step(Coroutines.Phase.EndOfFrame);
            EndOfFrame?.Invoke();
            ProcessDestroy();
            Time.EndFrame();
        }

        static bool Updatable(Behaviour b) { return !b.m_Destroyed && b.m_Started && b.isActiveAndEnabled; }

        static void RunStarts()
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled && Live(b.gameObject) && !DestroyPending(b))
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
        }

        /// <summary>Destroyed (with no delay) before its Start: as in Unity, it gets no Start.</summary>
        static bool DestroyPending(Behaviour b)
        {
            if (b.m_DestroyQueued) return true;
            for (var t = b.transform; t != null; t = t.m_Parent) if (t.gameObject.m_DestroyQueued) return true;
            return false;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object o, float t)
        {
            if (t <= 0) { if (o.m_DestroyQueued) return; o.m_DestroyQueued = true; }
            s_DestroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, o));
        }

        internal static void ProcessDestroy()
        {
            var due = s_DestroyQueue.Where(p => p.Key <= Time.time).ToList();
            foreach (var p in due) s_DestroyQueue.Remove(p);
            foreach (var p in due) if (!p.Value.m_Destroyed) DestroyNow(p.Value);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (var g in Subtree(go).Reverse().ToList())
                    foreach (var c in g.m_Components.ToArray()) if (c is Behaviour b && active && Live(g)) Deactivate(b);
                foreach (var g in Subtree(go).Reverse().ToList())
                {
                    // Every component gets OnDestroy while its siblings can still be found (as in Unity), then all are gone.
                    var cs = g.m_Components.ToArray();
                    foreach (var c in cs) DestroyComponent(c, false);
                    foreach (var c in cs) c.m_Destroyed = true;
                    g.m_Destroyed = true;
                    s_GameObjects.Remove(g);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else Scenes.RemoveRoot(go);
            }
            else if (o is Component c)
            {
                if (c is Behaviour b && c.gameObject.activeInHierarchy) Deactivate(b);
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else
            {
                if (o is ScriptableObject so) { Call(so, "OnDisable"); Call(so, "OnDestroy"); s_ScriptableObjects.Remove(so); }
                o.m_Destroyed = true;
            }
        }

        static void DestroyComponent(Component c, bool mark = true)
        {
            if (c.m_Destroyed) return;
            if (c is Behaviour b)
            {
                Coroutines.StopOwner(b);
                if (b.m_Awoken) Call(b, "OnDestroy");
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = mark;
        }

        // ---- application events ----
        internal static void Quit() { CallAll("OnApplicationQuit", true); foreach (var so in s_ScriptableObjects.ToArray()) Call(so, "OnApplicationQuit"); }

        /// <summary>Called when a scene finished building: Awake/OnEnable in hierarchy order.</summary>
        internal static void AwakeScene(SceneData scene)
        {
            foreach (var root in scene.roots.ToArray())
                foreach (var g in Subtree(root.gameObject).ToList())
                    if (g.activeInHierarchy) foreach (var c in g.m_Components.ToArray()) Activate(c);
        }
    }

    /// <summary>Instantiate: copies a hierarchy with its serialized fields, remapping references into the copy.</summary>
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                EnsureSerialized(copy, 0);
                copy.name = so.name + "(Clone)";
                ScriptableObject.Created(copy);
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool asset = Engine.s_BuildingAsset;
            var pending = new List<GameObject>();
            var rootCopy = CopyObject(srcGo, map, pending);
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) { CopyFields(sc, pair.Value, map); EnsureSerialized(pair.Value, 0); }
                else if (pair.Key is Transform st) CopyFields(st, pair.Value, map);
            rootCopy.name = srcGo.name + "(Clone)";
            var t = rootCopy.transform;
            if (parent != null) t.SetParent(parent, worldStays);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            if (!asset)
            {
                foreach (var g in pending) g.m_IsAsset = false;
                if (Engine.s_LoadingScene == null && rootCopy.activeInHierarchy)
                    foreach (var g in Engine.Subtree(rootCopy).ToList())
                        if (g.activeInHierarchy) foreach (var c in g.m_Components.ToArray()) Engine.ComponentAdded(c);
            }
            return map[original];
        }

        static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map, List<GameObject> created)
        {
            var prev = Engine.s_BuildingAsset;
            Engine.s_BuildingAsset = true;   // no messages until the whole copy is made
            var go = new GameObject(src.name);
            Engine.s_BuildingAsset = prev;
            created.Add(go);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            if (!prev) { Scenes.AddRoot(go, Engine.s_LoadingScene ?? Scenes.Active); }   // after the RectTransform, which replaces the Transform
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Engine.Attach(go, nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
            {
                var cg = CopyObject(child.gameObject, map, created);
                if (!prev) Scenes.RemoveRoot(cg);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (fi.IsInitOnly || fi.IsNotSerialized) continue;
                    bool engineType = t.Assembly == s_Engine;
                    if (!engineType && !fi.IsPublic && fi.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engineType && !Serializable(fi.FieldType)) continue;
                    list.Add(fi);
                }
            return s_Fields[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and List<T> are checked through their element type, so an array of arrays or
            // a list of lists counts as serializable and is copied here. Unity's serializer skips
            // such nested collections.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == s_Engine) return !typeof(Delegate).IsAssignableFrom(t);
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Delegate d)
            {
                var list = d.GetInvocationList().Select(x => x.Target is Object to && map.TryGetValue(to, out var nt)
                    ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray();
                return Delegate.Combine(list);
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in l) nl.Add(Copy(e, map));
                return nl;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(t);
            if (!Serializable(t)) return t.IsValueType ? v : null;
            object copy = t.IsValueType ? Activator.CreateInstance(t)
                : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        /// <summary>Unity's serializer never leaves a serializable field null: strings, lists, arrays and [Serializable] classes get empty values.</summary>
        internal static void EnsureSerialized(object o, int depth)
        {
            // Nested serializable objects are filled only down to depth 7, eight levels counting
            // the component itself. Unity's serializer goes down to a limit of 10 levels.
            if (depth > 7 || o.GetType().Assembly == s_Engine) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null && !typeof(Object).IsAssignableFrom(t))
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsClass && t.Assembly != s_Engine && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) v = Activator.CreateInstance(t, true);
                    else if (t.IsClass && t.Assembly == s_Engine && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    if (v == null) continue;
                    f.SetValue(o, v);
                }
                if (v != null && !t.IsValueType && !(v is string) && !(v is Object) && !(v is IList) && t.Assembly != s_Engine) EnsureSerialized(v, depth + 1);
            }
        }
    }
}
