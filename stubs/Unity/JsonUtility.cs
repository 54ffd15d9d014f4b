// Stand-in for Unity's JsonUtility: public fields only (no properties), as Unity serializes them.
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    ti =>
                    {
                        if (ti.Kind != JsonTypeInfoKind.Object) return;
                        // Non-public fields marked SerializeField are also left out, though
                        // Unity's JsonUtility writes them.
                        foreach (JsonPropertyInfo p in ti.Properties.Where(p => p.AttributeProvider is PropertyInfo).ToList()) ti.Properties.Remove(p);
                    },
                },
            },
        };

        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, s_Options); }
    }
}
