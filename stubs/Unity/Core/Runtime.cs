// Stand-in for Unity's scene loading, PlayerPrefs, Application, Debug, Random and the script
// attributes. Application's paths and PlayerPrefs' file come from settings (environment variables),
// so each run can use a fresh folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return name != null; } }
    }

    public static class SceneManager
    {
        static Scene s_Active;
        static (string name, AsyncOperation op)? s_Pending;

        /// <summary>Raised after a scene has replaced the objects of the last one.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_Active; }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_Pending = (sceneName, op);
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_Pending == null || !s_Pending.Value.op.allowSceneActivation) return;
            var (name, op) = s_Pending.Value;
            s_Pending = null;
            EngineLoop.DestroySceneObjects();
            s_Active = new Scene { name = name };
            Time.LevelLoaded();
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
            op.FinishNow();
        }

        internal static void Reset() { s_Active = default(Scene); s_Pending = null; }
    }
}

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        static string Setting(string name, string fallback)
        {
            string dir = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "unity-standin", fallback);
            Directory.CreateDirectory(dir);
            return dir;
        }
        /// <summary>From UNITY_PERSISTENT_DATA_PATH.</summary>
        public static string persistentDataPath { get { return Setting("UNITY_PERSISTENT_DATA_PATH", "persistent"); } }
        /// <summary>From UNITY_DATA_PATH.</summary>
        public static string dataPath { get { return Setting("UNITY_DATA_PATH", "data"); } }
        public static string temporaryCachePath { get { return Setting("UNITY_CACHE_PATH", "cache"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>The device the app runs on; the host is Android, and a test may set another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get { return "1.0"; } }
        public static event Action<string, string, LogType> logMessageReceived;
        internal static void Log(string message, string stack, LogType type) { logMessageReceived?.Invoke(message, stack, type); }
        static readonly System.Collections.Generic.HashSet<UserAuthorization> s_Authorized = new System.Collections.Generic.HashSet<UserAuthorization>();
        /// <summary>The device's user grants what is asked.</summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            s_Authorized.Add(mode);
            var op = new AsyncOperation();
            op.FinishNow();
            return op;
        }
        public static bool HasUserAuthorization(UserAuthorization mode) { return s_Authorized.Contains(mode); }
        public static void Quit() { }
        public static void OpenURL(string url) { }
    }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(text);
            Application.Log(text, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }
        public static void LogErrorFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Kept as JSON in persistentDataPath/PlayerPrefs.json.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return s_Values;
            }
        }
        internal static void Reload() { s_Values = null; }
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();
        public static float value { get { return (float)s_Random.NextDouble(); } }
        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
