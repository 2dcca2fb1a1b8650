// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout): what OnGUI draws is recorded for the
// host to read, and the host answers text fields and button clicks for the next OnGUI pass. Not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Not Unity API: what the last OnGUI pass drew, as "Label: text", "TextField: text", "PasswordField: ***", "Button: caption".</summary>
        public static readonly List<string> Shown = new List<string>();
        static readonly List<string> s_drawing = new List<string>();
        static readonly Dictionary<int, string> s_typed = new Dictionary<int, string>();
        static readonly HashSet<string> s_clicks = new HashSet<string>();
        static int s_field;

        /// <summary>Not Unity API (host side): the user types text into the n-th text field of the next pass.</summary>
        public static void Type(int fieldIndex, string text) { s_typed[fieldIndex] = text; }
        /// <summary>Not Unity API (host side): the user clicks the button with this caption in the next pass.</summary>
        public static void Click(string caption) { s_clicks.Add(caption); }

        internal static void BeginFrame() { s_drawing.Clear(); s_field = 0; }
        internal static void EndFrame() { Shown.Clear(); Shown.AddRange(s_drawing); }
        internal static void Reset() { Shown.Clear(); s_drawing.Clear(); s_typed.Clear(); s_clicks.Clear(); s_field = 0; }

        internal static void Label(string text) { s_drawing.Add("Label: " + text); }
        internal static string TextField(string text) { return Field(text, null); }
        internal static string PasswordField(string text, char mask) { return Field(text, mask); }
        static string Field(string text, char? mask)
        {
            string typed;
            if (s_typed.TryGetValue(s_field, out typed)) { s_typed.Remove(s_field); text = typed; }
            s_field++;
            s_drawing.Add(mask == null ? "TextField: " + text : "PasswordField: " + new string(mask.Value, text.Length));
            return text;
        }
        internal static bool Button(string caption)
        {
            s_drawing.Add("Button: " + caption);
            return s_clicks.Remove(caption);
        }
    }

    public static class GUILayout
    {
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void Label(string text) { GUI.Label(text); }
        public static string TextField(string text) { return GUI.TextField(text); }
        public static string PasswordField(string password, char maskChar) { return GUI.PasswordField(password, maskChar); }
        public static bool Button(string text) { return GUI.Button(text); }
    }
}
