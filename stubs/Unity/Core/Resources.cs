// Stand-in for Unity's Resources: a view (prefab) is a JSON file under a Resources folder beside the
// program, read into an object tree that is not in the scene until it is instantiated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

        internal static void Reset() { s_Loaded.Clear(); lock (Texture.s_Alive) Texture.s_Alive.Clear(); }

        /// <summary>The textures of the type not yet destroyed (the stand-in lists no other objects).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Texture { lock (Texture.s_Alive) return Texture.s_Alive.OfType<T>().ToArray(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (!s_Loaded.TryGetValue(path, out GameObject root) || root == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file)) return null;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    root = EngineLoop.Build(true, () => ReadView(doc.RootElement), g => g);
                s_Loaded[path] = root;
            }
            if (type.IsInstanceOfType(root)) return root;
            // Only JSON views load here, so asking for a texture or any other asset type gives
            // null, where Unity would return that asset.
            return typeof(Component).IsAssignableFrom(type) ? root.GetComponent(type) : null;
        }

        static GameObject ReadView(JsonElement e)
        {
            var fields = new List<(Component, JsonElement)>();
            GameObject root = ReadNode(e, null, fields);
            foreach (var (c, f) in fields)
                foreach (JsonProperty p in f.EnumerateObject()) SetField(c, root.transform, p.Name, p.Value);
            return root;
        }

        static GameObject ReadNode(JsonElement e, Transform parent, List<(Component, JsonElement)> fields)
        {
            var go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
            if (parent != null) go.transform.SetParent(parent, false);
            if (e.TryGetProperty("active", out JsonElement a)) go.m_ActiveSelf = a.GetBoolean();
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    Type t = FindType(c.GetProperty("type").GetString());
                    Component comp = go.GetComponent(t) ?? go.AddComponent(t);
                    if (c.TryGetProperty("fields", out JsonElement f)) fields.Add((comp, f));
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray()) ReadNode(c, go.transform, fields);
            return go;
        }

        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (s_Types.TryGetValue(name, out Type t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm => { try { return asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { return ex.Types.Where(x => x != null); } })
                .Where(x => typeof(Component).IsAssignableFrom(x)).ToList();
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name)
                ?? throw new ArgumentException("No component type named " + name);
            return s_Types[name] = t;
        }

        static void SetField(Component c, Transform root, string name, JsonElement v)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            FieldInfo f = null;
            for (Type t = c.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(name, flags | BindingFlags.DeclaredOnly);
            PropertyInfo p = f == null ? c.GetType().GetProperty(name, flags) : null;
            Type type = f?.FieldType ?? p?.PropertyType ?? throw new ArgumentException(c.GetType().Name + " has no field " + name);
            object value = Convert(v, type, root);
            if (f != null) f.SetValue(c, value); else p.SetValue(c, value);
        }

        static object Convert(JsonElement v, Type type, Transform root)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Transform t = v.GetString() == "" ? root : root.Find(v.GetString());
                if (t == null) throw new ArgumentException("No child at " + v.GetString());
                if (type == typeof(GameObject)) return t.gameObject;
                if (typeof(Transform).IsAssignableFrom(type)) return t;
                return t.GetComponent(type);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var items = v.EnumerateArray().Select(x => Convert(x, et, root)).ToArray();
                Array arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Convert(x, type.GetGenericArguments()[0], root));
                return list;
            }
            if (type.IsEnum) return Enum.Parse(type, v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText());
            return JsonSerializer.Deserialize(v.GetRawText(), type, s_Json);
        }
    }
}
