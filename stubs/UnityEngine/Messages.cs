// Stand-in for the Unity engine: engine messages (Awake, Update, SendMessage...) found by reflection,
// non-public ones included, each class's most-derived declaration only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!_cache.TryGetValue(type, out byName)) _cache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length < found.GetParameters().Length) found = m;
                }
                if (found != null) break;
            }
            byName[name] = found;
            return found;
        }

        public static bool Has(Component c, string name)
        {
            return Find(c.GetType(), name) != null;
        }

        /// <summary>Calls the message and returns what it returned (null when it has no such method).</summary>
        public static object Call(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : new object[0];
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message; a returned IEnumerator runs as a coroutine, as Unity does for Start.</summary>
        public static bool Send(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return false;
            object result = Call(c, name, arg);
            MonoBehaviour mb = c as MonoBehaviour;
            if (result is IEnumerator && mb != null && mb.gameObject.activeInHierarchy)
            {
                mb.StartCoroutine((IEnumerator)result);
            }
            return true;
        }
    }
}
