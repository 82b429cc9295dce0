// Stand-in for UnityEngine.Input: touches and keys come from the host's commands.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host API: a touch at a screen point starts (or moves to it while held).</summary>
        public static void SetTouch(Vector2 position)
        {
            TouchPhase phase = touches.Count == 0 ? TouchPhase.Began : touches[0].position == position ? TouchPhase.Stationary : TouchPhase.Moved;
            touches.Clear();
            touches.Add(new Touch { position = position, phase = phase });
        }

        /// <summary>Host API: the held touch ends in the next frame.</summary>
        public static void ReleaseTouch()
        {
            if (touches.Count == 0) return;
            Touch t = touches[0];
            t.phase = TouchPhase.Ended;
            touches[0] = t;
        }

        /// <summary>Host API: a key is down for the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            for (int i = touches.Count - 1; i >= 0; i--)
            {
                Touch t = touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) touches.RemoveAt(i);
                else if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved)
                {
                    t.phase = TouchPhase.Stationary;
                    touches[i] = t;
                }
            }
        }

        internal static void Reset()
        {
            touches.Clear();
            keysDown.Clear();
        }
    }
}
