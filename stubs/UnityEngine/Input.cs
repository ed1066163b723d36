// Stand-in for UnityEngine's Input and Touch (Unity 4 API): mouse and keys as set by the host; no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        static readonly HashSet<int> buttons = new HashSet<int>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        // Down/up flags set by the host for the next frame, and those seen by the current frame.
        static readonly HashSet<string> pending = new HashSet<string>();
        static readonly HashSet<string> current = new HashSet<string>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// This stub never reports touches: touches is always an empty array and touchCount is
        /// always 0, while Unity reports the device's current touches.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return 0; } }

        public static bool GetMouseButton(int button) { return buttons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return current.Contains("md" + button); }
        public static bool GetMouseButtonUp(int button) { return current.Contains("mu" + button); }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.Contains("kd" + key); }
        public static bool GetKeyUp(KeyCode key) { return current.Contains("ku" + key); }

        public static void SetMousePosition(Vector3 p) { mousePosition = p; }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed ? buttons.Add(button) : buttons.Remove(button))
                pending.Add((pressed ? "md" : "mu") + button);
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? keys.Add(key) : keys.Remove(key))
                pending.Add((pressed ? "kd" : "ku") + key);
        }

        internal static void BeginFrame()
        {
            current.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame() { current.Clear(); }

        internal static void Clear()
        {
            buttons.Clear(); keys.Clear(); pending.Clear(); current.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
