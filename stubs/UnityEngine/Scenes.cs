// Stand-in for Unity's scenes: not part of the tools.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public class Scene
    {
        internal readonly List<GameObject> m_roots = new List<GameObject>();
        internal string m_path = "";

        /// <summary>The scene's text when it was opened or last saved.</summary>
        internal string m_savedText = "";

        /// <summary>True when the scene holds changes that are not saved.</summary>
        internal bool IsDirty { get { return Serializer.Write(m_roots) != m_savedText; } }

        /// <summary>The file name without extension; "" for the untitled scene the editor starts with.</summary>
        public string name { get { return Path.GetFileNameWithoutExtension(m_path); } }

        public GameObject[] GetRootGameObjects() { return m_roots.ToArray(); }

        internal void AddRoot(GameObject go)
        {
            go.m_scene = this;
            m_roots.Add(go);
        }

        /// <summary>Loads a .unity file as the active scene; the objects of the scene it replaces are destroyed.</summary>
        internal static Scene Open(string path)
        {
            Scene scene = new Scene { m_path = Assets.Normalize(path) };
            foreach (Object obj in Serializer.Read(File.ReadAllText(path)))
                scene.AddRoot((GameObject)obj);
            scene.m_savedText = Serializer.Write(scene.m_roots);
            foreach (GameObject old in SceneManager.s_active.m_roots)
                old.MarkDestroyed();
            SceneManager.s_active = scene;
            return scene;
        }

        internal void Save()
        {
            if (m_path == "")
                Debug.LogError("The untitled scene has no file to save to.");
            else
            {
                m_savedText = Serializer.Write(m_roots);
                File.WriteAllText(m_path, m_savedText);
            }
        }
    }

    public class SceneManager
    {
        internal static Scene s_active = new Scene();

        public static Scene GetActiveScene() { return s_active; }
    }
}
