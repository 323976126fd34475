// Stands in for UnityEngine.AssetBundle, AssetBundleRequest and AssetBundleManifest. No bundle files are
// read: the host registers named bundles with their assets (AssetBundle.Register), and WWW serves a
// registered bundle for a URL that ends in its name (or that was registered as the URL itself). Each
// load gives a new AssetBundle object, which Unload destroys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        /// <summary>A registered bundle: its assets by path.</summary>
        public sealed class Source
        {
            internal readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
            /// <summary>Adds an asset under path (e.g. "Assets/Prefabs/hero.prefab" or just "hero").</summary>
            public Source Add(string path, Object asset) { assets.Add(new KeyValuePair<string, Object>(path, asset)); return this; }
        }

        static readonly Dictionary<string, Source> registry = new Dictionary<string, Source>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Registers (or replaces) a bundle under a name or a full URL; add its assets to the result.</summary>
        public static Source Register(string nameOrUrl)
        {
            var s = new Source();
            lock (registry) registry[nameOrUrl] = s;
            return s;
        }


        /// <summary>The bundle registered for url, matched whole or by its last path segment (without query).</summary>
        internal static AssetBundle Serve(string url)
        {
            Source s;
            string key = url ?? "";
            int q = key.IndexOf('?');
            if (q >= 0) key = key.Substring(0, q);
            string last = key.Substring(key.LastIndexOf('/') + 1);
            lock (registry)
                if (!registry.TryGetValue(url ?? "", out s) && !registry.TryGetValue(last, out s)) return null;
            return new AssetBundle { source = s, name = last };
        }

        Source source;

        AssetBundle() { }

        /// <summary>Finds an asset by its full path, its file name, or its file name without extension (case-insensitive).</summary>
        Object Find(string name)
        {
            foreach (var kv in source.assets)
            {
                string path = kv.Key, file = path.Substring(path.LastIndexOf('/') + 1);
                int dot = file.LastIndexOf('.');
                if (string.Equals(path, name, StringComparison.OrdinalIgnoreCase) || string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || (dot > 0 && string.Equals(file.Substring(0, dot), name, StringComparison.OrdinalIgnoreCase)))
                    return kv.Value;
            }
            return null;
        }

        /// <summary>Completes at once; asset is null when the bundle has no such asset.</summary>
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            if (IsNull(this)) throw new NullReferenceException("The AssetBundle has been unloaded.");
            return new AssetBundleRequest(Find(name));
        }

        /// <summary>Unloads the bundle; with true, the objects loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var kv in source.assets) if (kv.Value != null) DestroyImmediate(kv.Value);
            DestroyImmediate(this);
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal AssetBundleRequest(Object asset) { result = asset; Complete(); }
    }

    public class AssetBundleManifest : Object
    {
        List<string> bundles = new List<string>();
        List<Hash128> hashes = new List<Hash128>();
        List<string[]> dependencies = new List<string[]>();

        public AssetBundleManifest() { name = "AssetBundleManifest"; }

        /// <summary>Adds a bundle with its hash and the bundles it depends on directly (host-facing).</summary>
        public void Add(string assetBundleName, Hash128 hash, params string[] directDependencies)
        {
            bundles.Add(assetBundleName); hashes.Add(hash); dependencies.Add(directDependencies ?? new string[0]);
        }

        public Hash128 GetAssetBundleHash(string assetBundleName) { int i = bundles.IndexOf(assetBundleName); return i < 0 ? default(Hash128) : hashes[i]; }
        public string[] GetDirectDependencies(string assetBundleName) { int i = bundles.IndexOf(assetBundleName); return i < 0 ? new string[0] : (string[])dependencies[i].Clone(); }

        /// <summary>Direct and indirect dependencies, each once.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                var d = todo.Dequeue();
                if (d == assetBundleName || all.Contains(d)) continue;
                all.Add(d);
                foreach (var e in GetDirectDependencies(d)) todo.Enqueue(e);
            }
            return all.ToArray();
        }
    }
}
