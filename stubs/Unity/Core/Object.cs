// Stand-in for the Unity engine's object model: Object, GameObject, Component and Behaviour, with
// names, activity, component lookup, Instantiate, Destroy and DontDestroyOnLoad as Unity has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        static int s_NextID;
        readonly int m_ID = ++s_NextID;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && IsNull(this)); }
        public override int GetHashCode() { return m_ID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>At the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) EngineLoop.DestroyLater(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, so an object built as an asset is destroyed either
        /// way. Unity refuses to destroy an asset without that flag and logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { m_Destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) list.Add(g);
                foreach (Component c in go.m_Components)
                    if (c is T t && (!(c is Behaviour b) || b.enabled)) list.Add(t);
            }
            return list.ToArray();
        }

        public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        internal bool m_IsAsset;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_IsAsset = EngineLoop.s_BuildingAsset;
            EngineLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, and any int as a layer. Unity throws for a tag
        /// that is not defined and reports an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string t) { return tag == t; }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = Hierarchy().Select(g => g.activeInHierarchy).ToList();
            m_ActiveSelf = value;
            var objs = Hierarchy().ToList();
            for (int i = 0; i < objs.Count; i++)
            {
                bool now = objs[i].activeInHierarchy;
                if (now != before[i]) objs[i].OnActiveChanged(now);
            }
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform c in transform.m_Children.ToArray())
                foreach (GameObject g in c.gameObject.Hierarchy()) yield return g;
        }

        internal void OnActiveChanged(bool active)
        {
            if (EngineLoop.s_Building) return;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (active) mb.Activate();
                else mb.Deactivate();
            }
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = m_Transform;
            t.m_GameObject = this;
            t.CopyFrom(old);
            m_Components[m_Components.IndexOf(old)] = t;
            m_Transform = t;
            old.m_Destroyed = true;
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(m_Transform)) return m_Transform;
                ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && !EngineLoop.s_Building) mb.Activate();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed); }
        public T GetComponent<T>() { return (T)(object)m_Components.FirstOrDefault(c => c is T && !c.m_Destroyed); }
        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform c in go.transform.m_Children) Collect(c.gameObject, includeInactive, list);
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null && t.gameObject.activeInHierarchy) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = MonoBehaviour.FindMethod(mb.GetType(), methodName);
                if (m == null) continue;
                received = true;
                int n = m.GetParameters().Length;
                // A receiver's exception is logged, as Unity does, and the sender goes on.
                try { m.Invoke(mb, n == 0 ? null : new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int i = path.IndexOf('/');
                foreach (GameObject root in EngineLoop.SceneObjects().Where(g => g.transform.parent == null && g.activeInHierarchy))
                {
                    if (root.name != path.Substring(0, i)) continue;
                    Transform t = root.transform.Find(path.Substring(i + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Every primitive gets a MeshRenderer and a MeshCollider here, and no MeshFilter.
            // Unity adds a MeshFilter and a collider that fits the shape: a BoxCollider for Cube,
            // a SphereCollider for Sphere, a CapsuleCollider for Capsule and Cylinder, and a
            // MeshCollider for Plane and Quad.
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            return go;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) OnActiveChanged(false);
            foreach (Transform c in transform.m_Children.ToArray()) c.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.Destroyed();
                c.m_Destroyed = true;
            }
            transform.DetachFromParent();
            m_Destroyed = true;
            EngineLoop.Unregister(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public virtual Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // Destroying a Transform takes its whole GameObject down here. Unity refuses to
            // destroy a Transform and logs an error that the game object should be destroyed
            // instead.
            if (this is Transform) { m_GameObject.DestroyNow(); return; }
            if (this is MonoBehaviour mb)
            {
                if (m_GameObject.activeInHierarchy) mb.Deactivate();
                mb.Destroyed();
            }
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.m_Awoken)
                {
                    if (value) mb.CallEnable(); else mb.CallDisable();
                }
            }
        }
    }
}
