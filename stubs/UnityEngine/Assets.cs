// Stand-in for Unity's asset store and scene files: not part of the tools. Assets are read from
// the project folder (the current directory) on first use and cached by path; .prefab, .unity and
// .mat use the stand-in's plain indented form (see README), the other kinds Unity's own text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class Assets
    {
        public const string BuiltinGuid = "0000000000000000e000000000000000";
        public const string BuiltinPath = "Library/unity default resources";

        static readonly Dictionary<string, Object> s_byPath = new Dictionary<string, Object>();
        static readonly Dictionary<int, string> s_paths = new Dictionary<int, string>();
        static readonly Dictionary<string, string> s_savedText = new Dictionary<string, string>();
        static readonly HashSet<string> s_dirty = new HashSet<string>();
        static Dictionary<string, string> s_guids;

        public static string Normalize(string path) { return path.Replace('\\', '/').TrimEnd('/'); }

        /// <summary>The asset at path if it is of that type (any type when null); one path gives one object.</summary>
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            path = Normalize(path);
            Object obj;
            if (!s_byPath.TryGetValue(path, out obj))
            {
                obj = Read(path);
                if (obj == null)
                    return null;
                Register(obj, path, true);
                if (obj is GameObject || obj is Material)
                    s_savedText[path] = Serializer.Write(obj);
            }
            // Only the main asset is tested against the type in this stub, whereas Unity's
            // LoadAssetAtPath also returns a sub-asset of that type at the path, such as a sprite
            // inside a texture.
            return type == null || type.IsInstanceOfType(obj) ? obj : null;
        }

        public static Object LoadByGuid(string guid, Type type) { return Load(PathOfGuid(guid), type); }

        public static void Register(Object obj, string path, bool mainAsset)
        {
            if (mainAsset)
                s_byPath[path] = obj;
            s_paths[obj.GetInstanceID()] = path;
        }

        /// <summary>"" for an object made in code.</summary>
        public static string PathOf(Object obj) { return ReferenceEquals(obj, null) ? "" : PathOf(obj.GetInstanceID()); }

        public static string PathOf(int instanceId)
        {
            string path;
            return s_paths.TryGetValue(instanceId, out path) ? path : "";
        }

        static Object Read(string path)
        {
            if (path == BuiltinPath)
                return new Mesh { name = "unity default resources" };
            if (Directory.Exists(path))
                return new Object { name = Path.GetFileName(path) };
            if (!File.Exists(path))
                return null;
            string name = Path.GetFileNameWithoutExtension(path);
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".prefab":
                case ".mat":
                    // A main asset is named after its file, whatever name the file holds.
                    Object main = Serializer.Read(File.ReadAllText(path)).FirstOrDefault();
                    if (main != null)
                        main.name = name;
                    return main;
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".bmp":
                case ".tga":
                    Texture2D texture = Texture2D.Load(path);
                    texture.name = name;
                    return texture;
                case ".anim":
                    return new AnimationClip { name = Find(File.ReadAllText(path), "m_Name: (.*)") ?? name };
                case ".controller":
                    string[] clips = Regex.Matches(File.ReadAllText(path), "m_Motion: \\{[^}]*guid: (\\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                    return new RuntimeAnimatorController { name = name, m_clipGuids = clips };
                case ".shader":
                    return Shader.Find(Shader.DeclaredName(File.ReadAllText(path)) ?? "");
                case ".fbx":
                case ".obj":
                case ".asset":
                case ".mesh":
                    // Model files and every .asset file load as a Mesh in this stub, unlike Unity,
                    // where a model's main asset is a GameObject and an .asset file gives whatever
                    // object it holds.
                    return new Mesh { name = name };
                default:
                    // Other files, such as scripts or text files, load as a plain Object here,
                    // where Unity gives a MonoScript or a TextAsset.
                    return new Object { name = name };
            }
        }

        static string Find(string text, string pattern)
        {
            Match m = Regex.Match(text, pattern, RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        /// <summary>The guid in the asset's .meta, "" without one.</summary>
        public static string GuidOf(string path)
        {
            if (path == BuiltinPath)
                return BuiltinGuid;
            if (string.IsNullOrEmpty(path) || !File.Exists(path + ".meta"))
                return "";
            return Find(File.ReadAllText(path + ".meta"), "^guid: (\\w+)") ?? "";
        }

        public static string PathOfGuid(string guid)
        {
            if (string.IsNullOrEmpty(guid))
                return null;
            if (guid == BuiltinGuid)
                return BuiltinPath;
            if (s_guids == null)
            {
                s_guids = new Dictionary<string, string>();
                if (Directory.Exists("Assets"))
                {
                    foreach (string meta in Directory.GetFiles("Assets", "*.meta", SearchOption.AllDirectories))
                    {
                        string path = Normalize(meta.Substring(0, meta.Length - ".meta".Length));
                        string g = GuidOf(path);
                        if (g != "")
                            s_guids[g] = path;
                    }
                }
            }
            string found;
            return s_guids.TryGetValue(guid, out found) ? found : null;
        }

        /// <summary>Drops the cached object, and writes a .meta with a new guid when there is none.</summary>
        public static string Import(string path)
        {
            path = Normalize(path);
            Object obj;
            if (s_byPath.TryGetValue(path, out obj))
            {
                s_byPath.Remove(path);
                s_paths.Remove(obj.GetInstanceID());
                s_savedText.Remove(path);
            }
            return EnsureGuid(path);
        }

        public static string EnsureGuid(string path)
        {
            path = Normalize(path);
            string guid = GuidOf(path);
            if (guid == "" && (File.Exists(path) || Directory.Exists(path)))
            {
                guid = Guid.NewGuid().ToString("N");
                // The .meta written here holds only the format version and the guid, without the
                // importer settings that Unity writes into it.
                File.WriteAllText(path + ".meta", "fileFormatVersion: 2\nguid: " + guid + "\n");
                if (s_guids != null)
                    s_guids[guid] = path;
            }
            return guid;
        }

        /// <summary>Marks the asset that holds obj, so SaveAll writes it if it is a prefab.</summary>
        public static void SetDirty(Object obj) { s_dirty.Add(PathOf(obj.Owner)); }

        /// <summary>A changed material is written; a prefab only once SetDirty marked it, as in Unity.</summary>
        public static void SaveAll()
        {
            foreach (KeyValuePair<string, Object> entry in s_byPath.ToList())
            {
                if ((entry.Value is GameObject && s_dirty.Remove(entry.Key) || entry.Value is Material) && entry.Value)
                    Save(entry.Key, entry.Value, false);
            }
        }

        public static void Save(string path, Object obj, bool always)
        {
            string text = Serializer.Write(obj);
            string saved;
            if (always || !s_savedText.TryGetValue(path, out saved) || saved != text)
            {
                File.WriteAllText(path, text);
                s_savedText[path] = text;
            }
        }
    }

    /// <summary>
    /// The plain form: two spaces a level, one "Key: value" a line. A capitalised key opens a
    /// GameObject (valued by its name), a component (named by its class) or a Material; lower-case
    /// keys are properties of the object above them.
    /// </summary>
    internal static class Serializer
    {
        class Node
        {
            public string Key;
            public string Value;
            public readonly List<Node> Children = new List<Node>();
        }

        static List<Node> Parse(string text)
        {
            Node top = new Node();
            List<Node> open = new List<Node> { top };
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0)
                    continue;
                int depth = Math.Min((line.Length - line.TrimStart(' ').Length) / 2, open.Count - 1);
                int colon = line.IndexOf(':');
                Node node = colon < 0
                    ? new Node { Key = line.Trim(), Value = "" }
                    : new Node { Key = line.Substring(0, colon).Trim(), Value = line.Substring(colon + 1).Trim() };
                open[depth].Children.Add(node);
                open.RemoveRange(depth + 1, open.Count - depth - 1);
                open.Add(node);
            }
            return top.Children;
        }

        public static List<Object> Read(string text)
        {
            List<Object> result = new List<Object>();
            foreach (Node node in Parse(text))
            {
                if (node.Key == "GameObject")
                {
                    result.Add(ReadGameObject(node));
                }
                else if (node.Key == "Material")
                {
                    Material mat = new Material(null) { name = node.Value };
                    foreach (Node p in node.Children)
                        mat.m_props[p.Key] = p.Value;
                    result.Add(mat);
                }
            }
            return result;
        }

        static GameObject ReadGameObject(Node node)
        {
            GameObject go = new GameObject(node.Value);
            foreach (Node child in node.Children)
            {
                if (child.Key == "GameObject")
                {
                    go.AddChild(ReadGameObject(child));
                }
                else if (child.Key == "active")
                {
                    go.m_active = child.Value != "0";
                }
                else if (char.IsUpper(child.Key[0]))
                {
                    Type type = ComponentType(child.Key);
                    Component c = (Component)Activator.CreateInstance(type ?? typeof(MissingScript), true);
                    c.m_go = go;
                    c.m_className = type == null ? child.Key : null;
                    foreach (Node p in child.Children)
                        c.m_props[p.Key] = p.Value;
                    go.m_components.Add(c);
                }
                else
                {
                    go.m_props[child.Key] = child.Value;
                }
            }
            return go;
        }

        /// <summary>A component class of that name in the loaded assemblies that use UnityEngine; null for a missing script.</summary>
        static Type ComponentType(string name)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm != typeof(Component).Assembly && !asm.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine"))
                    continue;
                Type type = asm.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t)
                    && !t.IsAbstract && t != typeof(Transform) && t != typeof(MissingScript));
                if (type != null)
                    return type;
            }
            return null;
        }

        public static string Write(Object obj)
        {
            StringBuilder sb = new StringBuilder();
            if (obj is GameObject)
            {
                WriteGameObject(sb, (GameObject)obj, 0);
            }
            else
            {
                Line(sb, 0, "Material: " + obj.name);
                WriteProps(sb, obj, 1);
            }
            return sb.ToString();
        }

        public static string Write(IEnumerable<GameObject> roots)
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in roots)
                WriteGameObject(sb, root, 0);
            return sb.ToString();
        }

        static void WriteGameObject(StringBuilder sb, GameObject go, int depth)
        {
            Line(sb, depth, "GameObject: " + go.name);
            Line(sb, depth + 1, "active: " + (go.m_active ? "1" : "0"));
            WriteProps(sb, go, depth + 1);
            foreach (Component c in go.m_components)
            {
                Line(sb, depth + 1, (c.m_className ?? c.GetType().Name) + ":");
                WriteProps(sb, c, depth + 2);
            }
            foreach (GameObject child in go.m_children)
                WriteGameObject(sb, child, depth + 1);
        }

        static void WriteProps(StringBuilder sb, Object obj, int depth)
        {
            foreach (KeyValuePair<string, string> p in obj.m_props)
                Line(sb, depth, p.Key + ": " + p.Value);
        }

        static void Line(StringBuilder sb, int depth, string text) { sb.Append(' ', depth * 2).Append(text).Append('\n'); }
    }
}
