// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): nothing is laid out or drawn. The
// labels, boxes and button captions of each frame's OnGUI are recorded for the host's show command,
// and a Button returns true once when the host has clicked its caption; a HorizontalSlider returns the
// value that the host has set on the object drawing it, and a TextField the text typed into it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            normal.background = other.normal.background;
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), textField = new GUIStyle();
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        static readonly List<KeyValuePair<Component, string>> shown = new List<KeyValuePair<Component, string>>();
        static string clicked;
        static readonly HashSet<GameObject> sliders = new HashSet<GameObject>();
        static readonly Dictionary<GameObject, float> slid = new Dictionary<GameObject, float>();
        static readonly HashSet<GameObject> textFields = new HashSet<GameObject>();
        static readonly Dictionary<GameObject, string> typed = new Dictionary<GameObject, string>();

        internal static Component drawing;
        public static GUISkin skin { get; private set; } = new GUISkin();

        /// <summary>What the last frame's OnGUI showed, by the component that drew it.</summary>
        public static IReadOnlyList<KeyValuePair<Component, string>> Shown => shown;

        /// <summary>Host API: the button with this caption is clicked in the next frame.</summary>
        public static void Click(string caption) => clicked = caption;

        /// <summary>Host API: the sliders that this object drew in the last frame take the value in the next;
        /// false when it drew none.</summary>
        public static bool Slide(GameObject drawer, float value)
        {
            if (!sliders.Contains(drawer)) return false;
            slid[drawer] = value;
            return true;
        }

        internal static float Slider(float value, float left, float right)
        {
            GameObject drawer = drawing.gameObject;
            sliders.Add(drawer);
            return slid.TryGetValue(drawer, out float set) ? Mathf.Clamp(set, Mathf.Min(left, right), Mathf.Max(left, right)) : value;
        }

        /// <summary>Host API: the text fields that this object drew in the last frame hold the text in
        /// the next; false when it drew none.</summary>
        public static bool Type(GameObject drawer, string text)
        {
            if (!textFields.Contains(drawer)) return false;
            typed[drawer] = text;
            return true;
        }

        internal static string TextField(string text)
        {
            GameObject drawer = drawing.gameObject;
            textFields.Add(drawer);
            if (typed.TryGetValue(drawer, out string set)) text = set;
            Record(text);
            return text;
        }

        internal static void Record(string text)
        {
            if (!string.IsNullOrEmpty(text)) shown.Add(new KeyValuePair<Component, string>(drawing, text));
        }

        internal static bool Pressed(string caption)
        {
            Record("[" + caption + "]");
            if (clicked != caption) return false;
            clicked = null;
            return true;
        }

        internal static void BeginFrame()
        {
            shown.Clear();
            sliders.Clear();
            textFields.Clear();
        }

        internal static void EndFrame()
        {
            if (clicked != null) Debug.LogWarning("No IMGUI button '" + clicked + "' was shown.");
            clicked = null;
            slid.Clear();
            typed.Clear();
        }

        internal static void Reset()
        {
            shown.Clear();
            sliders.Clear();
            slid.Clear();
            textFields.Clear();
            typed.Clear();
            clicked = null;
            skin = new GUISkin();
        }

        public static void Label(Rect position, string text) => Record(text);
        public static void Box(Rect position, string text, GUIStyle style) => Record(text);
    }

    public static class GUILayout
    {
        public class HorizontalScope : IDisposable
        {
            public void Dispose() { }
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Record(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.Slider(value, leftValue, rightValue);
        public static string TextField(string text, params GUILayoutOption[] options) => GUI.TextField(text);
    }
}
