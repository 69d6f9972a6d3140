// Stand-in for Unity's UnityEngine.Object and Debug: not part of the tools.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int m_id = ++s_nextId;
        internal bool m_destroyed;
        string m_name = "";

        /// <summary>
        /// Serialized properties as the stand-in's file form holds them (key to raw value); typed
        /// properties read and write through it, and keys it does not know are kept as they are.
        /// </summary>
        internal readonly Dictionary<string, string> m_props = new Dictionary<string, string>();

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public int GetInstanceID() { return m_id; }

        /// <summary>False once destroyed; a missing script is never alive.</summary>
        internal virtual bool IsAlive { get { return !m_destroyed; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }

        public override int GetHashCode() { return m_id; }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>An object that belongs to an asset is destroyed only with allowDestroyingAssets.</summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (ReferenceEquals(obj, null))
                return;
            if (!allowDestroyingAssets && Assets.PathOf(obj.Owner) != "")
                Debug.LogError("Destroying assets is not permitted to avoid data loss. If you really want to remove an asset use DestroyImmediate (theObject, true);");
            else
                obj.Destroy();
        }

        /// <summary>The object whose asset path says whether this one belongs to an asset.</summary>
        internal virtual Object Owner { get { return this; } }

        internal virtual void Destroy() { m_destroyed = true; }

        /// <summary>The active scene's objects of that type, on active GameObjects only.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject root in SceneManager.s_active.m_roots)
                root.Collect(type, found, false);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                result.SetValue(found[i], i);
            return (Object[])result;
        }

        internal string Get(string key)
        {
            string value;
            return m_props.TryGetValue(key, out value) ? value : null;
        }

        internal void Set(string key, string value)
        {
            if (value == null)
                m_props.Remove(key);
            else
                m_props[key] = value;
        }

        internal bool GetBool(string key, bool defaultValue)
        {
            string value = Get(key);
            return value == null ? defaultValue : value != "0";
        }

        internal void SetBool(string key, bool value) { Set(key, value ? "1" : "0"); }

        internal T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(Get(key), out value) ? value : defaultValue;
        }

        internal string[] GetList(string key)
        {
            string value = Get(key);
            if (string.IsNullOrEmpty(value))
                return new string[0];
            return value.Split(',').Select(s => s.Trim()).ToArray();
        }

        /// <summary>Asset references are stored by guid; an unknown guid gives null.</summary>
        internal T GetAsset<T>(string key) where T : Object
        {
            return Assets.LoadByGuid(Get(key), typeof(T)) as T;
        }

        internal T[] GetAssets<T>(string key) where T : Object
        {
            return GetList(key).Select(guid => Assets.LoadByGuid(guid, typeof(T)) as T).ToArray();
        }

        internal void SetAsset(string key, Object asset)
        {
            Set(key, asset == null ? null : Assets.GuidOf(Assets.PathOf(asset)));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}
