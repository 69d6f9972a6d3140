// Stand-in for Unity's GameObject, Component, Transform and MonoBehaviour: not part of the tools.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly List<GameObject> m_children = new List<GameObject>();
        internal GameObject m_parent;
        internal Scene m_scene;
        internal bool m_active = true;

        internal GameObject(string name)
        {
            this.name = name;
            transform = new Transform { m_go = this };
        }

        public Transform transform { get; private set; }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return m_components.OfType<T>().ToArray(); }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_go = this;
            m_components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            Collect(type, found, includeInactive);
            return found.Cast<Component>().ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        /// <summary>
        /// This object and its children, depth first, that are (or hold a component) of the type;
        /// an inactive object and all below it are skipped unless includeInactive.
        /// </summary>
        internal void Collect(Type type, List<Object> found, bool includeInactive)
        {
            if (!m_active && !includeInactive)
                return;
            if (type.IsInstanceOfType(this))
                found.Add(this);
            found.AddRange(m_components.Where(type.IsInstanceOfType));
            foreach (GameObject child in m_children)
                child.Collect(type, found, includeInactive);
        }

        /// <summary>
        /// An active object of the active scene by name, or by hierarchy path ("SceneRoot/Rock").
        /// </summary>
        public static GameObject Find(string name)
        {
            List<Object> all = new List<Object>();
            foreach (GameObject root in SceneManager.s_active.m_roots)
                root.Collect(typeof(GameObject), all, false);
            return all.Cast<GameObject>().FirstOrDefault(go => name.Contains("/") ? go.Path == name : go.name == name);
        }

        internal string Path { get { return m_parent == null ? name : m_parent.Path + "/" + name; } }

        internal GameObject Root { get { return m_parent == null ? this : m_parent.Root; } }

        internal override Object Owner { get { return Root; } }

        /// <summary>
        /// The object of the same hierarchy at a path whose first name stands for the root, which a
        /// renamed prefab file renames.
        /// </summary>
        internal GameObject FindInHierarchy(string path)
        {
            string[] names = path.Split('/');
            GameObject go = Root;
            for (int i = 1; i < names.Length && go != null; i++)
                go = go.m_children.FirstOrDefault(c => c.name == names[i]);
            return go;
        }

        internal void AddChild(GameObject child)
        {
            child.m_parent = this;
            m_children.Add(child);
        }

        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name);
            copy.CopyFrom(this);
            return copy;
        }

        /// <summary>Replaces this object's state, components and children with copies of the source's.</summary>
        internal void CopyFrom(GameObject source)
        {
            m_active = source.m_active;
            m_props.Clear();
            foreach (KeyValuePair<string, string> p in source.m_props)
                m_props[p.Key] = p.Value;
            m_components.Clear();
            foreach (Component c in source.m_components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = this;
                copy.m_className = c.m_className;
                foreach (KeyValuePair<string, string> p in c.m_props)
                    copy.m_props[p.Key] = p.Value;
                m_components.Add(copy);
            }
            m_children.Clear();
            foreach (GameObject child in source.m_children)
                AddChild(child.Clone());
        }

        internal override void Destroy()
        {
            if (m_parent != null)
                m_parent.m_children.Remove(this);
            else if (m_scene != null)
                m_scene.m_roots.Remove(this);
            MarkDestroyed();
        }

        internal void MarkDestroyed()
        {
            m_destroyed = true;
            transform.m_destroyed = true;
            foreach (Component c in m_components)
                c.m_destroyed = true;
            foreach (GameObject child in m_children)
                child.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        internal GameObject m_go;

        /// <summary>The class name the file gave a missing script, written back as it was.</summary>
        internal string m_className;

        public GameObject gameObject { get { return m_go; } }

        public Transform transform { get { return m_go.transform; } }

        public override string name { get { return m_go.name; } set { m_go.name = value; } }

        internal override Object Owner { get { return m_go.Root; } }

        public T GetComponent<T>() { return m_go.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_go.GetComponentsInChildren<T>(includeInactive); }

        internal override void Destroy()
        {
            m_go.m_components.Remove(this);
            m_destroyed = true;
        }

    }

    public sealed class Transform : Component
    {
        internal Transform() { }

        public int childCount { get { return m_go.m_children.Count; } }

        public Transform parent { get { return m_go.m_parent == null ? null : m_go.m_parent.transform; } }

        public Transform GetChild(int index) { return m_go.m_children[index].transform; }

        /// <summary>The stand-in's transforms carry no position, rotation or scale: local is world.</summary>
        public Vector3 TransformPoint(Vector3 position) { return position; }

        public Vector3 TransformDirection(Vector3 direction) { return direction; }
    }

    public class MonoBehaviour : Component
    {
    }

    /// <summary>A component whose class no loaded assembly holds: it compares equal to null, and reading its name throws as reading a null entry's does.</summary>
    internal sealed class MissingScript : MonoBehaviour
    {
        internal override bool IsAlive { get { return false; } }

        public override string name { get { throw new NullReferenceException(); } set { throw new NullReferenceException(); } }
    }
}
