// Message calls by name (Awake, Update, OnTriggerEnter ...) found by reflection, private ones too (plain stand-in of the Unity engine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Messages
    {
        static readonly Dictionary<string, MethodInfo> s_Cache = new Dictionary<string, MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo Find(Type type, string name, object arg)
        {
            string key = type.FullName + ":" + name + ":" + (arg == null ? "" : arg.GetType().FullName);
            if (s_Cache.TryGetValue(key, out MethodInfo cached))
                return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))))
                    {
                        if (found == null || ps.Length == (arg == null ? 0 : 1))
                            found = m;
                    }
                }
            }
            s_Cache[key] = found;
            return found;
        }

        /// <summary>Calls the message if the object has it; returns whether it had it. An exception is logged, as Unity does.</summary>
        public static bool Call(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg);
            if (m == null)
                return false;
            Run(target, m, arg);
            return true;
        }

        public static object Invoke(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg);
            return m == null ? null : Run(target, m, arg);
        }

        static object Run(object target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }
}
