// The host program, in place of the Unity editor: not part of the tools. It opens a project
// folder, collects the [MenuItem] methods of Assembly-CSharp-Editor.dll and carries out the
// options in the order given (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEditor.SceneManagement;
using UnityEngine;

namespace UnityEditor
{
    internal static class Host
    {
        const string SaveItem = "File/Save";

        static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            int project = Array.IndexOf(args, "-projectPath");
            if (project < 0 || project + 1 >= args.Length || !Directory.Exists(args[project + 1]))
            {
                Console.WriteLine("usage: UnityEditor.exe -projectPath DIR [-openScene PATH] [-select PATH]... [-openFile PATH]"
                    + " [-executeMenuItem ITEM]... [-click TEXT[#N]]... [-list]");
                return 2;
            }
            // Editor code reads the current directory once, as in Unity.
            Directory.SetCurrentDirectory(args[project + 1]);
            AssetDatabase.Refresh();

            Assembly editor = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assembly-CSharp-Editor.dll"));
            SortedDictionary<string, MethodInfo> items = new SortedDictionary<string, MethodInfo>(StringComparer.Ordinal);
            foreach (Type t in editor.GetTypes())
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (MenuItem item in m.GetCustomAttributes(typeof(MenuItem), false))
                        items[item.menuItem] = m;
                }
            }

            bool ok = true;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "-projectPath":
                        break;
                    case "-openScene":
                        ok &= Run(() => EditorSceneManager.OpenScene(value));
                        break;
                    case "-select":
                        ok &= Select(value);
                        break;
                    case "-openFile":
                        EditorUtility.s_nextOpenFile = value;
                        break;
                    case "-executeMenuItem":
                        ok &= Execute(items, value);
                        break;
                    case "-click":
                        ok &= Pass(value);
                        break;
                    case "-list":
                        foreach (string name in items.Keys.Concat(new[] { SaveItem }))
                            Console.WriteLine(name);
                        continue;
                    default:
                        Console.WriteLine("Error: unknown option " + args[i]);
                        return 2;
                }
                i++;
            }

            if (EditorWindow.s_open.Count > 0)
            {
                ok &= Pass(null);
                foreach (string line in GUI.s_drawn)
                    Console.WriteLine(line);
            }
            return ok ? 0 : 1;
        }

        static bool Execute(SortedDictionary<string, MethodInfo> items, string name)
        {
            MethodInfo method;
            if (name == SaveItem)
                return Run(() => EditorSceneManager.SaveOpenScenes());
            if (name == null || !items.TryGetValue(name, out method))
            {
                Console.WriteLine("Error: no menu item " + name);
                return false;
            }
            return Run(() => method.Invoke(null, null));
        }

        /// <summary>An asset path under Assets selects that asset; any other path a scene object by hierarchy path.</summary>
        static bool Select(string path)
        {
            UnityEngine.Object obj = path.StartsWith("Assets") ? Assets.Load(path, null) : GameObject.Find(path);
            if (obj == null)
            {
                Console.WriteLine("Error: nothing to select at " + path);
                return false;
            }
            Selection.s_objects.Add(obj);
            return true;
        }

        /// <summary>One GUI pass over the open windows, pressing the control that click names.</summary>
        static bool Pass(string click)
        {
            GUI.BeginPass(click);
            bool ok = true;
            foreach (EditorWindow window in EditorWindow.s_open.ToArray())
            {
                GUI.Record("Window", window.GetType().Name);
                ok &= Run(() =>
                {
                    // Each window gets one Update, one OnInspectorUpdate and one OnGUI call per
                    // pass, in that order, unlike the Unity editor, which keeps calling them while
                    // it runs and calls OnGUI once for each event.
                    window.Call("Update");
                    window.Call("OnInspectorUpdate");
                    window.Call("OnGUI");
                });
            }
            if (click != null && !GUI.s_clicked)
            {
                Console.WriteLine("Error: no control to click: " + click);
                return false;
            }
            return ok;
        }

        static bool Run(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return false;
            }
        }
    }
}
