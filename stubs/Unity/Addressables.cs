// Stand-in for Addressables (UnityEngine.AddressableAssets) and its ResourceManagement types: a load
// or instantiate completes on a later frame with a blank placeholder model named after the key (a
// MeshRenderer and a MeshCollider); an empty key fails (Status Failed, with an error logged, as
// Addressables logs a failed operation). ReleaseInstance destroys an instance it made; Release gives back
// a load's handle (HeldLoads counts the loads not given back).
using System.Collections.Generic;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class AddressableOperation<TObject>
    {
        public AsyncOperationStatus Status;
        public TObject Result;
        public string DebugName;
        public event Action<AsyncOperationHandle<TObject>> Completed;

        /// <summary>Ends the operation on the main thread at the next frame (making its result then) and raises Completed.</summary>
        public void FinishLater(AsyncOperationStatus status, Func<TObject> result, string error)
        {
            EngineLoop.Schedule(() =>
            {
                Status = status;
                Result = result == null ? default(TObject) : result();
                if (error != null) Debug.LogError(error);
                Completed?.Invoke(new AsyncOperationHandle<TObject>(this));
                Completed = null;
            });
        }

        public void AddCompleted(Action<AsyncOperationHandle<TObject>> a)
        {
            // As in Addressables, a callback added after the end still runs, on the next frame.
            if (Status != AsyncOperationStatus.None) EngineLoop.Schedule(() => a(new AsyncOperationHandle<TObject>(this)));
            else Completed += a;
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AddressableOperation<TObject> m_Op;
        internal AsyncOperationHandle(AddressableOperation<TObject> op) { m_Op = op; }

        public AsyncOperationStatus Status { get { return m_Op.Status; } }
        public TObject Result { get { return m_Op.Result; } }
        public string DebugName { get { return m_Op.DebugName; } }
        public bool IsValid() { return m_Op != null; }
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { m_Op.AddCompleted(value); }
            remove { m_Op.Completed -= value; }
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    /// <summary>Named by a using only; nothing of it is called.</summary>
    public struct SceneInstance { }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly HashSet<GameObject> s_Instances = new HashSet<GameObject>();

        static AsyncOperationHandle<T> Later<T>(object key, string what, Func<T> make)
        {
            var op = new AddressableOperation<T> { DebugName = what + "(" + key + ")" };
            if (key == null || key.ToString().Length == 0) op.FinishLater(AsyncOperationStatus.Failed, null, op.DebugName + " failed: an empty key names no asset");
            else op.FinishLater(AsyncOperationStatus.Succeeded, make, null);
            return new AsyncOperationHandle<T>(op);
        }

        static readonly Dictionary<string, GameObject> s_Models = new Dictionary<string, GameObject>();

        /// <summary>The blank placeholder model of a key, an asset outside the scene, made once per key.</summary>
        static GameObject Model(object key)
        {
            string name = key.ToString();
            if (!s_Models.TryGetValue(name, out GameObject model) || model == null)
                s_Models[name] = model = EngineLoop.Build(true, () => new GameObject(name, typeof(MeshRenderer), typeof(MeshCollider)), g => g);
            return model;
        }

        static readonly HashSet<object> s_Loads = new HashSet<object>();

        /// <summary>How many LoadAssetAsync handles are held, not yet given back by Release.</summary>
        public static int HeldLoads { get { return s_Loads.Count; } }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            AsyncOperationHandle<TObject> handle = Later(key, "LoadAssetAsync", () => (TObject)(object)Model(key));
            s_Loads.Add(handle);
            return handle;
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { s_Loads.Remove(handle); }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            return Later(key, "InstantiateAsync", () =>
            {
                GameObject instance = Object.Instantiate(Model(key), parent, instantiateInWorldSpace);
                s_Instances.Add(instance);
                return instance;
            });
        }

        /// <summary>Only an instance that Addressables made is released (destroyed); for any other this is false.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!s_Instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }
    }
}
