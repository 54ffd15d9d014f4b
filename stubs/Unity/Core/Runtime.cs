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
    }

    public static class SceneManager
    {
        static Scene s_Active;
        static (string name, AsyncOperation op)? s_Pending;

        /// <summary>Raised after a scene has replaced the objects of the last one.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_Active; }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            s_Pending = (sceneName, op);
            return op;
        }

        internal static void ProcessPendingLoad()
        {
            if (s_Pending == null) return;
            var (name, op) = s_Pending.Value;
            s_Pending = null;
            EngineLoop.DestroySceneObjects();
            s_Active = new Scene { name = name };
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
            op.FinishNow();
        }

        internal static void Reset() { s_Active = default(Scene); s_Pending = null; }
    }
}

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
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
        public static bool isPlaying { get { return true; } }
        /// <summary>The device the app runs on; the host is Android, and a test may set another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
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
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogError(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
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
        /// <summary>
        /// Each set writes the file at once, where Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
        static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }
        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : 0;
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}
