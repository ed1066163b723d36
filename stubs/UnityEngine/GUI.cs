// Stand-in for UnityEngine's GUI, GUISkin and GUIStyle (Unity 4 API): text typed and buttons clicked by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        static string typed;
        static readonly HashSet<string> pendingClicks = new HashSet<string>();
        static readonly HashSet<string> clicks = new HashSet<string>();

        public static GUISkin skin { get; } = new GUISkin();

        public static string TextField(Rect position, string text) { return Take(text); }

        public static string TextField(Rect position, string text, int maxLength)
        {
            string s = Take(text);
            return s != null && s.Length > maxLength ? s.Substring(0, maxLength) : s;
        }

        public static string TextArea(Rect position, string text) { return Take(text); }
        public static bool Button(Rect position, string text) { return clicks.Contains(text); }

        // Host-facing: the next TextField/TextArea returns this text (once).
        public static void Type(string text) { typed = text; }

        // Host-facing: GUI.Button with this label returns true in the next frame's OnGUI.
        public static void Click(string label) { pendingClicks.Add(label); }

        static string Take(string text)
        {
            if (typed == null) return text;
            string s = typed;
            typed = null;
            return s;
        }

        internal static void BeginFrame()
        {
            clicks.UnionWith(pendingClicks);
            pendingClicks.Clear();
        }

        internal static void EndFrame() { clicks.Clear(); }

        internal static void Clear() { typed = null; pendingClicks.Clear(); clicks.Clear(); }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle textField { get; } = new GUIStyle();
        public GUIStyle textArea { get; } = new GUIStyle();
    }

    public sealed class GUIStyle
    {
        public int fontSize { get; set; }
    }
}
