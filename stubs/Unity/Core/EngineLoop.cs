// The engine stand-in's own entry: it runs frames (Start, Update, coroutines and Invoke, LateUpdate,
// end of frame, destroys), loads scenes, and keeps the objects of the world. Tests and the start
// program call it; Unity's player loop has no such public class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Object> s_Destroys = new List<Object>();
        static readonly Queue<Action> s_MainThread = new Queue<Action>();
        internal static bool s_Building, s_BuildingAsset;
        static int s_MainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Raised at the end of every frame, after the frame's destroys.</summary>
        public static event Action FrameEnded;

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Unregister(GameObject go) { s_Objects.Remove(go); }
        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_IsAsset && !g.m_Destroyed).ToArray(); }
        internal static void PendingStart(MonoBehaviour mb) { if (!s_PendingStart.Contains(mb)) s_PendingStart.Add(mb); }
        internal static void DestroyLater(Object obj) { s_Destroys.Add(obj); }

        /// <summary>Runs an action on the main thread at the start of the next frame; callable from any thread.</summary>
        public static void Schedule(Action action) { lock (s_MainThread) s_MainThread.Enqueue(action); }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static void Each(List<MonoBehaviour> list, Action<MonoBehaviour> action)
        {
            foreach (MonoBehaviour mb in list)
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) action(mb);
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(deltaTime);
            while (true)
            {
                Action a;
                lock (s_MainThread) { if (s_MainThread.Count == 0) break; a = s_MainThread.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            UnityEngine.SceneManagement.SceneManager.ProcessPendingLoad();
            StartPending();
            var all = Behaviours();
            Each(all, mb => { if (mb.m_Enabled && mb.m_Started) mb.Call("Update"); });
            Each(all, mb => mb.Tick());
            Each(Behaviours(), mb => { if (mb.m_Enabled && mb.m_Started) mb.Call("LateUpdate"); });
            foreach (Object d in s_Destroys.ToList())
            {
                s_Destroys.Remove(d);
                Object.DestroyImmediate(d);
            }
            FrameEnded?.Invoke();
        }

        static void StartPending()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart.ToList();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in list)
                    if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.CallStart();
            }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        /// <summary>Runs frames until the condition holds (waiting a little between frames, for real I/O) or the time is out.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f, float deltaTime = 1f / 30f)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(timeoutSeconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) return false;
                Step(deltaTime);
                Thread.Sleep(2);
            }
            return true;
        }

        /// <summary>Destroys every object and clears time and scenes, for a fresh world.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) if (go.transform.parent == null) Object.DestroyImmediate(go);
            s_Objects.Clear();
            s_PendingStart.Clear();
            s_Destroys.Clear();
            lock (s_MainThread) s_MainThread.Clear();
            Time.Reset();
            UnityEngine.SceneManagement.SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            Input.SimulatedTouches.Clear();
        }

        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in SceneObjects().Where(g => g.transform.parent == null && !g.m_DontDestroy).ToList())
                Object.DestroyImmediate(go);
        }

        /// <summary>Runs a body with lifecycle calls held back, then wakes what it built (Instantiate, view loading).</summary>
        internal static T Build<T>(bool asset, Func<T> body, Func<T, GameObject> rootOf)
        {
            bool b = s_Building, a = s_BuildingAsset;
            s_Building = true; s_BuildingAsset = asset;
            T result;
            try { result = body(); }
            finally { s_Building = b; s_BuildingAsset = a; }
            GameObject root = rootOf(result);
            if (!s_Building && root != null && root.activeInHierarchy && !root.m_IsAsset)
                foreach (GameObject g in root.Hierarchy().ToList())
                    if (g.activeInHierarchy) g.OnActiveChanged(true);
            return result;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void Reset() { deltaTime = 0; time = 0; }
    }
}
