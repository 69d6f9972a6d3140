/*
 * Resolves a type by full name only inside the first loaded assembly whose full name contains
 * "Assembly-CSharp-firstpass". It logs an error and returns null when either the assembly or the
 * type is missing.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace ArtCheckerEditor
{
    public class ProxyUtils
    {
        public static Type GetType(string classFullName)
        {
            Type t;
            Assembly assembly = null;
            Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
            foreach(Assembly asm in assemblys)
            {
                if(asm.FullName.IndexOf("Assembly-CSharp-firstpass") >= 0)
                {
                    assembly = asm;
                    break;
                }
            }
            if(assembly == null)
            {
                Debug.LogError("没有找到程序集:Assembly-CSharp-firstpass.dll");
                return null;
            }
            // The name must be namespace-qualified, and nested types need the '+' form that
            // Assembly.GetType expects.
            t = assembly.GetType(classFullName);
            if (null == t)
            {
                Debug.LogError("读取类" + classFullName + "失败,请执行CreationProxyCode功能~!" + assembly.FullName);
            }
            return t;
        }
    }
}
