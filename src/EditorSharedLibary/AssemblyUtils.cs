using System;
using System.Reflection;

namespace Telnefen.Editor.SharedLibary
{
    public static class AssemblyUtils
    {
        /// <summary>
        /// Finds a type by its full name in every assembly loaded in the AppDomain; null when none
        /// holds it.
        /// </summary>
        public static Type GetType(string name)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(name);
                if (t != null)
                    return t;
            }
            return null;
        }
    }
}
