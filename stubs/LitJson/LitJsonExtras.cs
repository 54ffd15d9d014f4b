// Stand-in for the members that the project's shipped copy of LitJson had and the LitJson package
// lacks: JsonBetterList<T> and, on JsonData, GetLists, GetKeys, GetDictionary, ToDirectory, ResetList
// and ResetKeys, as JSONObject.cs calls them. They hand out JSONObject wrappers, so this file is
// compiled with the scripts (app/App.csproj), as the shipped copy was. The wrappers of a JsonData are
// kept until ResetList / ResetKeys, so repeated reads give the same objects.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LitJson
{
    public class JsonBetterList<T> : List<T>
    {
        public JsonBetterList(IEnumerable<T> items) : base(items) { }
    }

    public static class JsonDataExtras
    {
        sealed class Cache
        {
            public JsonBetterList<JSONObject> List;
            public JsonBetterList<string> Keys;
            public Dictionary<string, JSONObject> Dictionary;
        }

        static readonly ConditionalWeakTable<JsonData, Cache> s_Caches = new ConditionalWeakTable<JsonData, Cache>();

        static Cache CacheOf(JsonData data) { return s_Caches.GetValue(data, d => new Cache()); }

        /// <summary>The elements of an array, or the values of an object in key order; empty for anything else.</summary>
        public static JsonBetterList<JSONObject> GetLists(this JsonData data)
        {
            Cache c = CacheOf(data);
            if (c.List == null)
            {
                IEnumerable<JsonData> items = data.IsArray ? Enumerable.Range(0, data.Count).Select(i => data[i])
                    : data.IsObject ? data.Keys.Select(k => data[k]) : Enumerable.Empty<JsonData>();
                c.List = new JsonBetterList<JSONObject>(items.Select(d => new JSONObject(d)));
            }
            return c.List;
        }

        /// <summary>The keys of an object in order; empty for anything else.</summary>
        public static JsonBetterList<string> GetKeys(this JsonData data)
        {
            Cache c = CacheOf(data);
            if (c.Keys == null) c.Keys = new JsonBetterList<string>(data.IsObject ? data.Keys : Enumerable.Empty<string>());
            return c.Keys;
        }

        /// <summary>The fields of an object by key; empty for anything else.</summary>
        public static Dictionary<string, JSONObject> GetDictionary(this JsonData data)
        {
            Cache c = CacheOf(data);
            if (c.Dictionary == null)
                c.Dictionary = data.IsObject ? data.Keys.ToDictionary(k => k, k => new JSONObject(data[k])) : new Dictionary<string, JSONObject>();
            return c.Dictionary;
        }

        /// <summary>A new dictionary of the object's fields.</summary>
        public static Dictionary<string, JSONObject> ToDirectory(this JsonData data)
        {
            return new Dictionary<string, JSONObject>(data.GetDictionary());
        }

        public static void ResetList(this JsonData data) { CacheOf(data).List = null; }

        public static void ResetKeys(this JsonData data)
        {
            Cache c = CacheOf(data);
            c.Keys = null;
            c.Dictionary = null;
        }
    }
}
