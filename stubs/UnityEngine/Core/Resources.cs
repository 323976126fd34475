// Stands in for UnityEngine.Resources: assets served from a registry that the host fills
// (Engine.RegisterResource); paths are relative to a Resources folder, without extension.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static string Key(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        static Object Pick(Object o, Type type)
        {
            if (Object.IsNull(o)) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return registry.TryGetValue(Key(path), out var o) ? Pick(o, systemTypeInstance) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (var o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            var list = new List<Object>();
            foreach (var pair in registry)
                if (key == "" || string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase) || pair.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase))
                {
                    var o = Pick(pair.Value, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            return list.ToArray();
        }

        /// <summary>Completes in the next frame with the asset at <paramref name="path"/> (or null).</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            Engine.NextFrame(() => { r.result = Load(path, type); r.Complete(); });
            return r;
        }

        /// <summary>Unloading frees memory in Unity; a registered asset stays registered and loads again.</summary>
        public static void UnloadAsset(Object assetToUnload) { }

        /// <summary>
        /// Frees nothing here, unlike Unity, which unloads the assets that nothing references any
        /// more; the returned operation only completes in the next frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            Engine.NextFrame(op.Complete);
            return op;
        }
    }
}
