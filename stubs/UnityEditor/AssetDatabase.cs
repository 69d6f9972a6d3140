// Stand-in for Unity's UnityEditor asset, selection, prefab and scene API: not part of the tools.
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum ImportAssetOptions { Default = 0, ForceUpdate = 1, ForceSynchronousImport = 8 }

    public class AssetDatabase
    {
        const string FirstpassPath = "Library/ScriptAssemblies/Assembly-CSharp-firstpass.dll";
        static string s_pluginsStamp;

        public static Object LoadAssetAtPath(string assetPath, Type type) { return Assets.Load(assetPath, type); }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return (T)Assets.Load(assetPath, typeof(T)); }

        public static string GetAssetPath(Object assetObject) { return Assets.PathOf(assetObject); }

        public static string GetAssetPath(int instanceID) { return Assets.PathOf(instanceID); }

        public static string AssetPathToGUID(string path) { return Assets.GuidOf(Assets.Normalize(path)); }

        public static string GUIDToAssetPath(string guid) { return Assets.PathOfGuid(guid) ?? ""; }

        public static void ImportAsset(string path, ImportAssetOptions options) { Assets.Import(path); }

        /// <summary>Writes every loaded material whose content changed, and each prefab that SetDirty marked.</summary>
        public static void SaveAssets() { Assets.SaveAll(); }

        /// <summary>The stand-in knows the "t:Prefab" filter: the guids of the prefabs below the folders.</summary>
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            if (filter != "t:Prefab")
                throw new NotSupportedException("The stand-in's FindAssets knows only t:Prefab: " + filter);
            return searchInFolders.Where(Directory.Exists)
                .SelectMany(dir => Directory.GetFiles(dir, "*.prefab", SearchOption.AllDirectories))
                .Select(Assets.EnsureGuid).ToArray();
        }

        public static void Refresh() { Refresh(ImportAssetOptions.Default); }

        /// <summary>
        /// Compiles the .cs files under Assets/Plugins into Assembly-CSharp-firstpass and loads it,
        /// when they changed; the built assembly is kept in Library/ for the next start.
        /// </summary>
        public static void Refresh(ImportAssetOptions options)
        {
            string[] sources = Directory.Exists("Assets/Plugins") ? Directory.GetFiles("Assets/Plugins", "*.cs", SearchOption.AllDirectories) : new string[0];
            Array.Sort(sources, StringComparer.Ordinal);
            string stamp = string.Join("|", sources.Select(f => f + File.GetLastWriteTimeUtc(f).Ticks));
            if (sources.Length == 0 || stamp == s_pluginsStamp)
                return;
            s_pluginsStamp = stamp;
            if (!File.Exists(FirstpassPath) || sources.Any(f => File.GetLastWriteTimeUtc(f) > File.GetLastWriteTimeUtc(FirstpassPath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FirstpassPath));
                CompilerParameters parameters = new CompilerParameters(new[] { "System.dll", "System.Core.dll", typeof(Object).Assembly.Location }, FirstpassPath);
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, sources);
                foreach (CompilerError e in results.Errors)
                    Debug.LogError(e.ToString());
                if (results.Errors.HasErrors)
                    return;
            }
            Assembly.Load(File.ReadAllBytes(FirstpassPath));
        }
    }

    public class AssetImporter : Object
    {
        static readonly string[] s_imageExts = { ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".psd" };

        /// <summary>A TextureImporter for an image with a .meta, a plain importer for another asset, null without a .meta.</summary>
        public static AssetImporter GetAtPath(string path)
        {
            if (!File.Exists(path + ".meta"))
                return null;
            if (!s_imageExts.Contains(Path.GetExtension(path).ToLowerInvariant()))
                return new AssetImporter();
            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(path + ".meta"), "wrapU: (-?\\d+)");
            return new TextureImporter { m_wrapMode = m.Success ? (TextureWrapMode)int.Parse(m.Groups[1].Value) : TextureWrapMode.Repeat };
        }
    }

    public class TextureImporter : AssetImporter
    {
        internal TextureWrapMode m_wrapMode;

        public void ReadTextureSettings(TextureImporterSettings dest) { dest.wrapMode = m_wrapMode; }
    }

    public class TextureImporterSettings
    {
        public TextureWrapMode wrapMode;
    }

    [Flags]
    public enum SelectionMode { Unfiltered = 0, TopLevel = 1, Deep = 2, ExcludePrefab = 4, Editable = 8, Assets = 16, DeepAssets = 32 }

    /// <summary>What the host selected with -select, in order; the last one is the active object.</summary>
    public class Selection
    {
        internal static readonly List<Object> s_objects = new List<Object>();

        public static Object[] objects { get { return s_objects.ToArray(); } }

        public static Object activeObject { get { return s_objects.LastOrDefault(); } }

        public static GameObject activeGameObject { get { return activeObject as GameObject; } }

        public static int activeInstanceID { get { return activeObject == null ? 0 : activeObject.GetInstanceID(); } }

        public static GameObject[] gameObjects { get { return s_objects.OfType<GameObject>().ToArray(); } }

        /// <summary>The selected objects of that type; with DeepAssets also every asset inside a selected folder.</summary>
        public static Object[] GetFiltered(Type type, SelectionMode mode)
        {
            List<Object> result = new List<Object>();
            foreach (Object obj in s_objects)
            {
                result.Add(obj);
                string path = Assets.PathOf(obj);
                if ((mode & SelectionMode.DeepAssets) != 0 && Directory.Exists(path))
                {
                    foreach (string entry in Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
                    {
                        if (!entry.EndsWith(".meta"))
                            result.Add(Assets.Load(entry, null));
                    }
                }
            }
            return result.Where(type.IsInstanceOfType).Distinct().ToArray();
        }
    }

    public enum ReplacePrefabOptions { Default = 0 }

    public class PrefabUtility
    {
        /// <summary>A copy of the prefab asset in the active scene.</summary>
        public static Object InstantiatePrefab(Object target)
        {
            GameObject instance = ((GameObject)target).Clone();
            SceneManager.GetActiveScene().AddRoot(instance);
            return instance;
        }

        /// <summary>Copies the instance back into the prefab asset and writes its file.</summary>
        public static GameObject ReplacePrefab(GameObject go, Object targetPrefab, ReplacePrefabOptions options)
        {
            GameObject prefab = (GameObject)targetPrefab;
            prefab.CopyFrom(go);
            Assets.Save(Assets.PathOf(prefab), prefab, true);
            return prefab;
        }
    }
}

namespace UnityEditor.SceneManagement
{
    public class EditorSceneManager
    {
        public static Scene OpenScene(string scenePath) { return Scene.Open(scenePath); }

        public static bool SaveScene(Scene scene)
        {
            scene.Save();
            return true;
        }

        public static bool SaveOpenScenes() { return SaveScene(SceneManager.GetActiveScene()); }

        /// <summary>Asks whether to save the open scene when it is modified; the stand-in's dialog answers Save.</summary>
        public static bool SaveCurrentModifiedScenesIfUserWantsTo()
        {
            Scene scene = SceneManager.GetActiveScene();
            if (scene.IsDirty && EditorUtility.DisplayDialog("Scene(s) Have Been Modified", "Do you want to save the changes you made in the scenes: " + scene.m_path, "Save"))
                scene.Save();
            return true;
        }
    }
}
