// Stand-in for Unity's IMGUI: not part of the tools. Controls draw nothing; each is recorded, one
// line, for the host, and the host's pending click presses the matching button or toggle.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUI
    {
        public static Color backgroundColor = Color.white;
        public static Color contentColor = Color.white;
        public static bool changed;

        internal static readonly List<string> s_drawn = new List<string>();
        static string s_click;
        static int s_clickIndex;
        static int s_matches;
        internal static bool s_clicked;

        /// <summary>Starts a GUI pass; click is "TEXT" or "TEXT#N" (the N-th control whose text holds TEXT).</summary>
        internal static void BeginPass(string click)
        {
            s_drawn.Clear();
            s_click = click;
            s_clickIndex = 1;
            s_matches = 0;
            s_clicked = false;
            int hash = click == null ? -1 : click.LastIndexOf('#');
            if (hash > 0 && int.TryParse(click.Substring(hash + 1), out s_clickIndex))
                s_click = click.Substring(0, hash);
        }

        internal static void Record(string kind, string text) { s_drawn.Add("[" + kind + "] " + text); }

        internal static bool Press(string text)
        {
            if (s_click == null || text == null || !text.Contains(s_click) || ++s_matches != s_clickIndex)
                return false;
            s_click = null;
            s_clicked = true;
            changed = true;
            return true;
        }
    }

    public class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record("Button", text);
            return GUI.Press(text);
        }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text); }

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.Record(value ? "Toggle on" : "Toggle off", text);
            return GUI.Press(text) ? !value : value;
        }

        public static void Space(float pixels) { }

        public static void FlexibleSpace() { }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }

        public static void EndHorizontal() { }

        /// <summary>
        /// The scroll position comes back unchanged because nothing scrolls in this stub; in Unity
        /// it returns the position the user scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView() { }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }

        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUIStyle
    {
        /// <summary>
        /// The style name is ignored and a default style returned, unlike Unity, which looks the
        /// name up in the current skin.
        /// </summary>
        public static implicit operator GUIStyle(string styleName) { return new GUIStyle(); }
    }
}
