// Stand-in for UnityEngine.JsonUtility over System.Text.Json, with Unity's rules: public and
// [SerializeField] fields, nested [Serializable] types, arrays and lists, enums as numbers; the top
// level must be an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            object result = Cloner.New(type);
            Fill(doc.RootElement, result, type);
            return result;
        }

        static void Fill(JsonElement element, object target, Type type)
        {
            foreach (FieldInfo f in Cloner.SerializedFields(type))
            {
                if (typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (element.TryGetProperty(f.Name, out JsonElement value)) f.SetValue(target, Read(value, f.FieldType));
            }
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum) return Enum.ToObject(type, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0);
            if (type.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.Number ? e.GetDouble() : 0d, type);
            if (Cloner.IsCollection(type))
            {
                Type element = Cloner.ElementType(type);
                var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, element)).ToList() : new List<object>();
                return Cloner.Collection(type, items);
            }
            object result = Cloner.New(type);
            if (e.ValueKind == JsonValueKind.Object) Fill(e, result, type);
            return result;
        }
    }
}
