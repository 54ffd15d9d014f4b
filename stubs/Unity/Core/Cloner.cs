// Stand-in for Unity's Instantiate: a deep copy of an object's hierarchy whose serialized fields are
// copied, with references that point inside the original pointing inside the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Unlike Unity, which copies serialized fields into a new object named with "(Clone)",
            // any other Object only gets a memberwise copy. That copy keeps the original's name,
            // shares its lists and arrays, and keeps its m_ID, so both give the same GetHashCode.
            if (source == null) return original.ShallowCopy();
            var map = new Dictionary<Object, Object>();
            GameObject copy = EngineLoop.Build(false, () =>
            {
                GameObject root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                if (parent != null) root.transform.SetParent(parent, worldStays);
                return root;
            }, g => g);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            map[source] = go;
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            Transform st = source.transform;
            if (st.GetType() != typeof(Transform)) go.AddComponent(st.GetType());
            go.transform.localPosition = st.localPosition;
            go.transform.localRotation = st.localRotation;
            go.transform.localScale = st.localScale;
            map[st] = go.transform;
            if (st.GetType() != typeof(Transform)) CopyFields(st, go.transform, map);
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                go.m_Components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static readonly Assembly s_Engine = typeof(Object).Assembly;

        /// <summary>Copies the fields Unity would serialize (and the stand-in's own state) from one component to its copy.</summary>
        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool own = t.Assembly == s_Engine;
                    // Private fields of script types are always skipped here, even with
                    // SerializeField, which Unity copies. Public readonly fields are copied,
                    // although Unity does not serialize readonly fields.
                    if (!own && !f.IsPublic) continue;
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    object v = f.GetValue(from);
                    if (!TryCopy(v, f.FieldType, map, out object copied)) continue;
                    f.SetValue(to, copied);
                }
            }
        }

        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null || type.IsValueType || v is string) return true;
            if (v is Object o) { result = map.TryGetValue(o, out Object m) ? m : o; return true; }
            if (v is Array arr)
            {
                Type et = type.GetElementType() ?? typeof(object);
                Array n = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) { TryCopy(arr.GetValue(i), et, map, out object e); n.SetValue(e, i); }
                result = n;
                return true;
            }
            if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                var n = (IList)Activator.CreateInstance(type);
                foreach (object item in list) { TryCopy(item, et, map, out object e); n.Add(e); }
                result = n;
                return true;
            }
            if (v.GetType().IsSerializable && v.GetType().Assembly != typeof(object).Assembly)
            {
                // A serializable class (a filter, an event) is copied as Unity serializes it.
                result = Activator.CreateInstance(v.GetType(), true);
                CopyFields(v, result, map);
                return true;
            }
            // Other references (caches) keep the fresh copy's own value.
            return false;
        }
    }
}
