// Stand-in for Unity's Instantiate: copies a GameObject with its whole hierarchy by Unity's
// serialization rules (public and [SerializeField] fields, nested [Serializable] values, arrays and
// lists); references to objects inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Instantiate first builds an empty copy of each GameObject and component in the hierarchy,
    /// recording every original-to-copy pair in one map, and only then copies serialized fields.
    /// That way a reference to any object in the hierarchy resolves to its copy through the map,
    /// even one met later in the walk. Objects outside the hierarchy stay shared, and plain
    /// serializable values are copied anew field by field.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CloneValue(original, original.GetType(), new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = Shell(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            }
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            PlayerLoop.MakeLive(clone);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject Shell(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                Shell(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        /// <summary>Unity's rule: public or [SerializeField] instance fields, not readonly or [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (IsSerializable(f.FieldType)) yield return f;
                }
            }
        }

        /// <summary>
        /// As Unity's serializer does for a new component: null serialized strings, arrays, lists
        /// and [Serializable] values become empty ones (nested values to a depth of 7).
        /// </summary>
        internal static void InitSerializedFields(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object value = t == typeof(string) ? string.Empty
                    : IsCollection(t) ? Collection(t, new List<object>())
                    : New(t);
                if (!IsCollection(t) && t != typeof(string)) InitSerializedFields(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        /// <summary>A new instance, through its parameterless constructor where it has one.</summary>
        internal static object New(Type type) => type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(type, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);

        internal static bool IsCollection(Type t) => t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>An array or List of the given type holding the items.</summary>
        internal static object Collection(Type type, List<object> items)
        {
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items) list.Add(item);
            return list;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // A collection whose elements are themselves arrays or lists counts as serializable
            // here and is copied, whereas Unity's serializer does not serialize nested arrays or
            // lists.
            if (IsCollection(t)) return (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(ElementType(t));
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t == typeof(object)) return false;
            return t.IsValueType && t.Namespace == "UnityEngine" || t.GetCustomAttribute<SerializableAttribute>() != null;
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(type)) f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map, false));
        }

        static object CloneValue(object value, Type type, Dictionary<object, object> map, bool copyObject)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return value;
            if (value is Object o && !copyObject) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (IsCollection(t)) return Collection(t, ((IList)value).Cast<object>().Select(item => CloneValue(item, ElementType(t), map, false)).ToList());
            if (t.IsValueType && t.Namespace == "UnityEngine") return value;
            object result = New(t);
            CopyFields(value, result, t, map);
            return result;
        }
    }
}
