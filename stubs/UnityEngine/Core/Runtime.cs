// Stand-in for Unity's Time, Debug, Application, PlayerPrefs, JsonUtility, Resources, TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Runs clocks, logging, settings and asset loading inside a plain process: time advances only
    /// by what the host passes to BeginFrame, logs go to standard output, prefs and the data path
    /// live on disk, and resources come from a table filled in code or from files beside the
    /// executable.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Time
    {
        static float s_Time, s_Unscaled, s_Delta, s_UnscaledDelta, s_FixedTime, s_LevelLoad, s_SavedTime, s_SavedDelta;
        static bool s_InFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_Delta; } }
        /// <summary>
        /// Same as deltaTime here, with none of Unity's smoothing.
        /// </summary>
        public static float smoothDeltaTime { get { return s_Delta; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
        /// <summary>
        /// Sum of the steps passed to BeginFrame rather than a wall clock, unlike Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoad; } }

        internal static void BeginFrame(float unscaled)
        {
            s_UnscaledDelta = unscaled;
            s_Unscaled += unscaled;
            s_Delta = Mathf.Min(unscaled, maximumDeltaTime) * timeScale;
            s_Time += s_Delta;
        }
        internal static void BeginFixed()
        {
            s_InFixed = true;
            s_FixedTime += fixedDeltaTime;
            s_SavedTime = s_Time; s_SavedDelta = s_Delta;
            s_Time = s_FixedTime; s_Delta = fixedDeltaTime;
        }
        internal static void EndFixed() { s_InFixed = false; s_Time = s_SavedTime; s_Delta = s_SavedDelta; }
        internal static void EndFrame() { frameCount++; }
        internal static void LevelLoaded() { s_LevelLoad = s_Time; }
    }

    public static class Debug
    {
        static void Write(string prefix, object message) { Console.Out.WriteLine(prefix + (message ?? "Null")); }
        public static void Log(object message) { Write("", message); }
        /// <summary>
        /// context is ignored in every overload; Unity uses it to point at the object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception e) { Write("Exception: ", e); }
        public static void LogException(Exception e, Object context) { Write("Exception: ", e); }
        /// <summary>
        /// DrawLine and DrawRay do nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void Assert(bool condition, string message = null) { if (!condition) LogError("Assertion failed: " + message); }
    }

    public static class Application
    {
        static string s_Path;
        public static string persistentDataPath
        {
            get
            {
                if (s_Path == null)
                {
                    var env = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                    s_Path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "save" : env);
                    Directory.CreateDirectory(s_Path);
                }
                return s_Path;
            }
        }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.tdgame.td"; } }
        /// <summary>
        /// Fixed: the platform always reads as Android, and never as the editor.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        static int s_FrameRate = -1;
        public static int targetFrameRate { get { return s_FrameRate; } set { s_FrameRate = value; Debug.Log("Application.targetFrameRate = " + value); } }
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        /// <summary>
        /// OpenURL and Quit only log; Unity opens the link or ends the player.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return s_Values;
            }
        }
        static void Set(string key, object v) { Values[key] = v; Save(); }
        static T Get<T>(string key, T def)
        {
            object v;
            if (!Values.TryGetValue(key, out v)) return def;
            // A value of another type is converted, so a saved float 2.7 read with GetInt gives 3;
            // Unity's typed prefs give the default instead.
            try { return (T)Convert.ChangeType(v, typeof(T)); } catch { return def; }
        }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        /// <summary>
        /// Writes the whole table as JSON under the data path, and Set calls it on every change;
        /// Unity keeps prefs in platform storage.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>JsonUtility handed on to Newtonsoft.Json with Unity's rules: public or [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = new List<MemberInfo>();
                for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                    list.AddRange(x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)));
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(), ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var o = JsonConvert.DeserializeObject(json, type, s_Settings);
            (o as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Assets the host registers in code under a Resources path (prefabs, textures...).</summary>
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (s_Assets.TryGetValue(path, out asset) && type.IsInstanceOfType(asset)) return asset;
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static void UnloadAsset(Object assetToUnload) { }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.FindObjects(typeof(T), true).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true).ToArray(); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.EnsureSerialized(so, 0);
            Created(so);
            return so;
        }
        /// <summary>An asset as loaded from its file: its data is in place before Awake and OnEnable (used by the host).</summary>
        internal static T CreateAsset<T>(string name, Action<T> fill) where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.name = name;
            Cloner.EnsureSerialized(so, 0);
            fill(so);
            Created(so);
            return so;
        }
        internal static void Created(ScriptableObject so)
        {
            Engine.s_ScriptableObjects.Add(so);
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
        }
    }
}
