// Stand-in for Unity's UnityEngine.SceneManagement: scenes that the host registers by name and builds in code,
// Single and Additive loading, DontDestroyOnLoad, AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name; public int buildIndex; public bool loaded;
        public readonly List<Transform> roots = new List<Transform>();
    }

    internal static class Scenes
    {
        internal static readonly List<KeyValuePair<string, Action>> s_Registered = new List<KeyValuePair<string, Action>>();
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static readonly SceneData s_DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static readonly SceneData s_Untitled = new SceneData { name = "", buildIndex = -1, loaded = true };
        internal static SceneData s_Active;
        static readonly List<Action> s_Pending = new List<Action>();

        internal static SceneData Active { get { return s_Active ?? s_Untitled; } }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            if (!scene.roots.Contains(go.transform)) scene.roots.Add(go.transform);
        }
        internal static void RemoveRoot(GameObject go) { go.m_Scene?.roots.Remove(go.transform); }
        internal static List<Transform> RootTransforms(GameObject go) { return go.m_Scene != null ? go.m_Scene.roots : new List<Transform>(); }
        internal static void MoveToDontDestroy(GameObject go) { RemoveRoot(go); AddRoot(go, s_DontDestroy); }

        internal static int IndexOf(string name) { return s_Registered.FindIndex(p => p.Key == name); }

        internal static void Queue(Action a) { s_Pending.Add(a); }
        internal static void ProcessPending()
        {
            var todo = s_Pending.ToList(); s_Pending.Clear();
            foreach (var a in todo) a();
        }

        internal static SceneData Load(int index, SceneManagement.LoadSceneMode mode)
        {
            var entry = s_Registered[index];
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToList()) Unload(s);
                s_Untitled.roots.ToList().ForEach(r => Engine.DestroyNow(r.gameObject));
            }
            var scene = new SceneData { name = entry.Key, buildIndex = index };
            s_Loaded.Add(scene);
            // The active scene changes here without raising activeSceneChanged, whereas Unity
            // raises that event when a Single load makes the new scene active.
            if (mode == SceneManagement.LoadSceneMode.Single || s_Active == null) s_Active = scene;
            var prev = Engine.s_LoadingScene;
            Engine.s_LoadingScene = scene;
            try { entry.Value(); }
            finally { Engine.s_LoadingScene = prev; }
            scene.loaded = true;
            Debug.Log("Scene loaded: " + scene.name);
            if (mode == SceneManagement.LoadSceneMode.Single) Time.LevelLoaded();
            Engine.AwakeScene(scene);
            SceneManagement.SceneManager.RaiseLoaded(scene, mode);
            return scene;
        }

        internal static void Unload(SceneData scene)
        {
            foreach (var r in scene.roots.ToList()) Engine.DestroyNow(r.gameObject);
            scene.loaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene) s_Active = s_Loaded.FirstOrDefault();
            SceneManagement.SceneManager.RaiseUnloaded(scene);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done; internal float m_Progress;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_Progress = 1f; m_Done = true; completed?.Invoke(this); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        internal SceneData Data { get { return m_Data; } }
        public string name { get { return m_Data?.name; } }
        /// <summary>
        /// The path is always built from the name under Assets/Scenes, whereas Unity gives the real
        /// path of the scene asset.
        /// </summary>
        public string path { get { return m_Data == null ? null : "Assets/Scenes/" + m_Data.name + ".unity"; } }
        public int buildIndex { get { return m_Data?.buildIndex ?? -1; } }
        public bool isLoaded { get { return m_Data != null && m_Data.loaded; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects() { return m_Data == null ? new GameObject[0] : m_Data.roots.Select(t => t.gameObject).ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return m_Data?.GetHashCode() ?? 0; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return Scenes.s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return Scenes.s_Registered.Count; } }
        public static Scene GetActiveScene() { return new Scene(Scenes.Active); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var old = GetActiveScene();
            Scenes.s_Active = scene.Data;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) { return new Scene(Scenes.s_Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(Scenes.s_Loaded.FirstOrDefault(s => s.name == name)); }
        public static Scene GetSceneByBuildIndex(int index) { return new Scene(Scenes.s_Loaded.FirstOrDefault(s => s.buildIndex == index)); }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        /// <summary>
        /// This synchronous form still goes through the queued steps of LoadSceneAsync, so the
        /// scene appears only after the pending queue has run three times (frames 0 and 1 wait,
        /// frame 2 loads), while Unity finishes a LoadScene by the next frame.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAsync(name, mode); }
        public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(index, mode); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = Scenes.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return LoadSceneAsync(index, mode);
        }
        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // An index outside the registered list gives null with nothing logged, while Unity
            // logs an error that the scene is not in the build settings.
            if (index < 0 || index >= Scenes.s_Registered.Count) return null;
            var op = new AsyncOperation { m_Progress = 0.1f };
            Scenes.Queue(() => Step(op, index, mode, 0));
            return op;
        }
        // The load takes a few frames; it waits at 0.9 while allowSceneActivation is false, as Unity's does.
        static void Step(AsyncOperation op, int index, LoadSceneMode mode, int frames)
        {
            if (frames < 2 || !op.allowSceneActivation)
            {
                op.m_Progress = Mathf.Min(0.9f, op.m_Progress + 0.4f);
                Scenes.Queue(() => Step(op, index, mode, frames + 1));
                return;
            }
            Scenes.Load(index, mode);
            op.Complete();
        }

        public static AsyncOperation UnloadSceneAsync(string name) { return UnloadSceneAsync(GetSceneByName(name)); }
        public static AsyncOperation UnloadSceneAsync(int index) { return UnloadSceneAsync(GetSceneByBuildIndex(index)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Nothing here stops the last loaded scene from being unloaded, whereas Unity refuses
            // that case, logs an error and returns null.
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            Scenes.Queue(() => { if (scene.Data.loaded) Scenes.Unload(scene.Data); op.Complete(); });
            return op;
        }

        internal static void RaiseLoaded(SceneData s, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(s), mode); }
        internal static void RaiseUnloaded(SceneData s) { sceneUnloaded?.Invoke(new Scene(s)); }
    }
}
