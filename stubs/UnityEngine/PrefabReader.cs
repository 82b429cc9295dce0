// Stand-in for Unity's prefab assets: reads the plain text prefab files under Resources/.
//
// Format: one line per GameObject; '#' starts a comment line; a line ending in '\' goes on in the next.
//   PATH [-] [tag=T] [layer=N] [pos=(x,y,z)] [rot=(x,y,z)] [scale=(x,y,z)] | Type field=value ... | Type ...
// - PATH is the object's path from the root, root name first ("Root/Panel/Label"); the first line
//   is the root. '-' marks an inactive object; rot is in euler degrees.
// - Each "| Type" adds a component (its class name, or the full name where two share one), then
//   sets its fields (or settable properties) by name.
// - A value is: a number; true/false; "text"; a bare word (an enum member or a one-word text);
//   (a, b, ...) for a struct built from numbers (Vector2/3, Color, Rect, Keyframe...); [v, v, ...] for
//   an array or list; {field=value ...} for a nested [Serializable] value; null;
//   @PATH or @PATH:Type for an object of this prefab ('@' alone is the root);
//   $path or $path:Type for an asset from Resources (another prefab, a sprite, a clip...);
//   for a UnityEvent, [@PATH:Type.Method, ...] with an optional constant argument: Method(3).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class PrefabReader
    {
        static Dictionary<string, Type> componentTypes;

        internal static GameObject Read(string file)
        {
            var objects = new Dictionary<string, GameObject>();
            var assignments = new List<(object target, string member, string value)>();
            GameObject root = null;
            foreach (string line in Lines(file))
            {
                List<string> segments = Split(line, '|');
                List<string> head = Split(segments[0], ' ');
                string path = head[0];
                int slash = path.LastIndexOf('/');
                var go = new GameObject(slash < 0 ? path : path.Substring(slash + 1), false);
                if (root == null) root = go;
                else go.transform.SetParent(objects[path.Substring(0, slash)].transform, false);
                objects[path] = go;
                foreach (string flag in head.Skip(1))
                {
                    string value = Value(flag);
                    switch (Key(flag))
                    {
                        case "-": go.SetActive(false); break;
                        case "tag": go.tag = value; break;
                        case "layer": go.layer = int.Parse(value); break;
                        case "pos": go.transform.localPosition = (Vector3)Parse(value, typeof(Vector3), objects, root); break;
                        case "rot": go.transform.localEulerAngles = (Vector3)Parse(value, typeof(Vector3), objects, root); break;
                        case "scale": go.transform.localScale = (Vector3)Parse(value, typeof(Vector3), objects, root); break;
                        default: throw new FormatException("unknown flag " + flag);
                    }
                }
                foreach (string segment in segments.Skip(1))
                {
                    List<string> parts = Split(segment, ' ');
                    Type type = ComponentType(parts[0]);
                    // A component that RequireComponent has already added is reused.
                    Component c = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
                    foreach (string part in parts.Skip(1)) assignments.Add((c, Key(part), Value(part)));
                }
            }
            foreach (var (target, member, value) in assignments) Assign(target, member, value, objects, root);
            return root;
        }

        static IEnumerable<string> Lines(string file)
        {
            string pending = string.Empty;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = pending + raw.Trim();
                if (line.EndsWith("\\"))
                {
                    pending = line.Substring(0, line.Length - 1) + " ";
                    continue;
                }
                pending = string.Empty;
                if (line.Length > 0 && !line.StartsWith("#")) yield return line;
            }
        }

        static string Key(string part) => part.Contains('=') ? part.Substring(0, part.IndexOf('=')) : part;
        static string Value(string part) => part.Contains('=') ? part.Substring(part.IndexOf('=') + 1) : string.Empty;

        static Type ComponentType(string name)
        {
            if (componentTypes == null)
            {
                componentTypes = new Dictionary<string, Type>();
                foreach (Type t in typeof(Object).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t)))
                {
                    componentTypes[t.FullName] = t;
                    if (!componentTypes.ContainsKey(t.Name) || t.Namespace == null) componentTypes[t.Name] = t;
                }
            }
            return componentTypes.TryGetValue(name, out Type type) ? type : throw new FormatException("unknown component type " + name);
        }

        /// <summary>Splits at separators outside quotes and brackets.</summary>
        static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                char ch = i < text.Length ? text[i] : separator;
                if (quoted)
                {
                    if (ch == '\\') i++;
                    else if (ch == '"') quoted = false;
                    if (i < text.Length) continue;
                }
                if (ch == '"') quoted = true;
                else if ("([{".IndexOf(ch) >= 0) depth++;
                else if (")]}".IndexOf(ch) >= 0) depth--;
                else if (ch == separator && depth == 0)
                {
                    string part = text.Substring(start, i - start).Trim();
                    if (part.Length > 0) parts.Add(part);
                    start = i + 1;
                }
            }
            return parts;
        }

        static void Assign(object target, string member, string value, Dictionary<string, GameObject> objects, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                {
                    if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) AddListeners((UnityEventBase)f.GetValue(target), value, objects, root);
                    else f.SetValue(target, Parse(value, f.FieldType, objects, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(member, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Parse(value, p.PropertyType, objects, root));
                    return;
                }
            }
            throw new FormatException(target.GetType().Name + " has no field " + member);
        }

        static void AddListeners(UnityEventBase evt, string value, Dictionary<string, GameObject> objects, GameObject root)
        {
            foreach (string call in Split(value.Trim('[', ']'), ','))
            {
                string text = call;
                object argument = null;
                int paren = text.IndexOf('(');
                if (paren >= 0)
                {
                    argument = Constant(text.Substring(paren + 1, text.Length - paren - 2));
                    text = text.Substring(0, paren);
                }
                int dot = text.LastIndexOf('.');
                Object target = (Object)Parse(text.Substring(0, dot), typeof(Component), objects, root);
                evt.AddPersistentListener(target, text.Substring(dot + 1), argument);
            }
        }

        static object Constant(string text)
        {
            if (text.StartsWith("\"")) return Unquote(text);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            return bool.Parse(text);
        }

        static string Unquote(string text) => text.Substring(1, text.Length - 2).Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\\\", "\\");

        internal static object Parse(string text, Type type, Dictionary<string, GameObject> objects, GameObject root)
        {
            if (text == "null") return null;
            if (typeof(Object).IsAssignableFrom(type) || (type.IsInterface && (text.StartsWith("@") || text.StartsWith("$"))))
            {
                string refText = text.Substring(1);
                Type wanted = type;
                int colon = refText.IndexOf(':');
                if (colon >= 0)
                {
                    wanted = ComponentType(refText.Substring(colon + 1));
                    refText = refText.Substring(0, colon);
                }
                if (text.StartsWith("$"))
                {
                    bool component = typeof(Component).IsAssignableFrom(wanted) || wanted.IsInterface;
                    Object asset = Resources.Load(refText, component ? typeof(GameObject) : wanted);
                    return component ? ((GameObject)asset)?.GetComponent(wanted) : asset;
                }
                GameObject go = refText.Length == 0 ? root : objects.TryGetValue(refText, out GameObject found) ? found : throw new FormatException("no object " + refText);
                if (wanted == typeof(GameObject)) return go;
                return wanted == typeof(Object) || wanted == typeof(Component) && colon < 0 ? (object)go.transform : go.GetComponent(wanted);
            }
            if (type == typeof(string)) return text.StartsWith("\"") ? Unquote(text) : text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type.IsEnum) return char.IsDigit(text[0]) || text[0] == '-' ? Enum.ToObject(type, int.Parse(text)) : Enum.Parse(type, text);
            if (type.IsPrimitive) return Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            if (Cloner.IsCollection(type))
            {
                Type element = Cloner.ElementType(type);
                List<object> items = Split(text.Substring(1, text.Length - 2), ',').Select(s => Parse(s, element, objects, root)).ToList();
                return Cloner.Collection(type, items);
            }
            if (text.StartsWith("("))
            {
                float[] numbers = Split(text.Substring(1, text.Length - 2), ',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (type == typeof(Quaternion)) return Quaternion.Euler(numbers[0], numbers[1], numbers[2]);
                ConstructorInfo ctor = type.GetConstructors().First(c => c.GetParameters().Length == numbers.Length);
                return ctor.Invoke(ctor.GetParameters().Select((p, i) => Convert.ChangeType(numbers[i], p.ParameterType)).ToArray());
            }
            if (text.StartsWith("{"))
            {
                object value = Cloner.New(type);
                foreach (string part in Split(text.Substring(1, text.Length - 2), ' ')) Assign(value, Key(part), Value(part), objects, root);
                return value;
            }
            throw new FormatException("cannot read " + text + " as " + type.Name);
        }
    }
}
