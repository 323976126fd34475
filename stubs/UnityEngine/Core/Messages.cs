// Part of the UnityEngine stand-in (no Unity counterpart): finds script messages (Awake, Update, ...)
// by reflection, public or private, on the script's class or its bases, and calls them as Unity does:
// an exception is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The method named <paramref name="name"/> taking <paramref name="parameters"/> arguments (0 or 1; -1 for either).</summary>
        internal static MethodInfo Find(Type type, string name, int parameters = -1)
        {
            var key = (type, name + "/" + parameters);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var mi in t.GetMethods(Flags))
                {
                    int n = mi.GetParameters().Length;
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && (parameters < 0 ? n <= 1 : n == parameters)) { m = mi; break; }
                }
            cache[key] = m;
            return m;
        }

        /// <summary>Calls the message if the object has it (with <paramref name="arg"/> when the method takes one); a message
        /// returning IEnumerator (Start, OnCollisionEnter, ...) runs as a coroutine. An exception is logged, as Unity does.</summary>
        internal static bool Call(Object o, string name, object arg = null)
        {
            var m = (arg != null ? Find(o.GetType(), name, 1) : null) ?? Find(o.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(o, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && o is MonoBehaviour mb) Coroutines.Start(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException, o); }
            return true;
        }
    }
}
