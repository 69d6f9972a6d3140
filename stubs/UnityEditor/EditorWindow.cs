// Stand-in for Unity's UnityEditor windows, dialogs, prefs, IMGUI helpers and menu attribute: not
// part of the tools.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEditor
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class MenuItem : Attribute
    {
        public string menuItem;

        public MenuItem(string itemName) : this(itemName, false, 1000) { }

        public MenuItem(string itemName, bool isValidateFunction, int priority) { menuItem = itemName; }
    }

    public class Editor : ScriptableObject
    {
    }

    public enum MessageType { Warning = 2, Error = 3 }

    /// <summary>Open windows get Update, OnInspectorUpdate and OnGUI from the host on each GUI pass.</summary>
    public class EditorWindow : ScriptableObject
    {
        internal static readonly List<EditorWindow> s_open = new List<EditorWindow>();
        static EditorWindow s_focused;

        /// <summary>
        /// The open window of that type, or a new one, given focus: the window that had focus gets
        /// OnLostFocus and this one OnFocus.
        /// </summary>
        public static EditorWindow GetWindow(Type t, bool utility = false, string title = null)
        {
            EditorWindow window = s_open.Find(w => w.GetType() == t);
            if (window == null)
            {
                window = (EditorWindow)Activator.CreateInstance(t, true);
                s_open.Add(window);
            }
            if (s_focused != window)
            {
                if (s_focused != null)
                    s_focused.Call("OnLostFocus");
                s_focused = window;
                window.Call("OnFocus");
            }
            return window;
        }

        public static EditorWindow GetWindowWithRect(Type t, Rect rect, bool utility) { return GetWindow(t, utility); }

        /// <summary>GetWindow has already opened it.</summary>
        public void Show() { }

        /// <summary>Calls a message method of the window, public or not, as Unity does.</summary>
        internal void Call(string message)
        {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null)
                m.Invoke(this, null);
        }
    }

    public class EditorUtility
    {
        internal static string s_nextOpenFile;

        public static void DisplayProgressBar(string title, string info, float progress) { }

        public static void ClearProgressBar() { }

        /// <summary>Prints the dialog and answers OK.</summary>
        public static bool DisplayDialog(string title, string message, string ok)
        {
            Console.WriteLine("Dialog: " + title + ": " + message);
            return true;
        }

        /// <summary>The host's -openFile answer, once; "" (cancelled) after that.</summary>
        public static string OpenFilePanel(string title, string directory, string extension)
        {
            string path = s_nextOpenFile ?? "";
            s_nextOpenFile = null;
            return path;
        }

        public static void SetDirty(UnityEngine.Object target) { Assets.SetDirty(target); }
    }

    /// <summary>
    /// Kept in the project folder's Library/EditorPrefs.txt, one "key, tab, value" a line: read at
    /// first use, written on each set.
    /// </summary>
    public class EditorPrefs
    {
        const string FilePath = "Library/EditorPrefs.txt";
        static Dictionary<string, string> s_values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    foreach (string line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                            s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
                return s_values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory("Library");
            File.WriteAllLines(FilePath, s_values.Select(p => p.Key + "\t" + p.Value));
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value); }

        public static bool GetBool(string key, bool defaultValue)
        {
            string value;
            bool result;
            return Values.TryGetValue(key, out value) && bool.TryParse(value, out result) ? result : defaultValue;
        }

        public static void SetBool(string key, bool value) { Set(key, value.ToString()); }
    }

    public class EditorGUILayout
    {
        public static void HelpBox(string message, MessageType type) { GUI.Record("HelpBox " + type, message); }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }

        public static void EndHorizontal() { }
    }

    public class EditorGUIUtility
    {
        /// <summary>The host draws with the light skin.</summary>
        public static bool isProSkin { get { return false; } }
    }
}
