// Stands in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode):
// scenes are built by code that the host registers (Engine.RegisterScene), plus the DontDestroyOnLoad scene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name, path;
        internal bool isLoaded, valid = true;
        internal readonly List<Transform> roots = new List<Transform>();
    }

    /// <summary>Stands in for UnityEngine.SceneManagement.Scene.</summary>
    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }

        public int handle { get { return data != null ? data.handle : 0; } }
        public string name { get { return data?.name; } set { if (data != null) data.name = value; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
        public bool IsValid() { return data != null && data.valid; }
        public GameObject[] GetRootGameObjects() { var l = new List<GameObject>(); GetRootGameObjects(l); return l.ToArray(); }
        /// <summary>
        /// Gives the recorded roots even for a scene that is unloaded or invalid, and an empty list
        /// for a default Scene, unlike Unity, which throws an ArgumentException for a scene that is
        /// invalid or not loaded; the array overload above behaves the same way.
        /// </summary>
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (data != null) foreach (var t in data.roots) rootGameObjects.Add(t.go);
        }
        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    /// <summary>Stands in for UnityEngine.SceneManagement.LoadSceneMode.</summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /// <summary>Stands in for UnityEngine.SceneManagement.SceneManager.</summary>
    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Action<bool>> pending = new List<Action<bool>>();
        static SceneData active, dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Register(string name, Action builder)
        {
            int i = builders.FindIndex(b => b.Key == name);
            if (i >= 0) builders[i] = new KeyValuePair<string, Action>(name, builder);
            else builders.Add(new KeyValuePair<string, Action>(name, builder));
        }

        internal static void Reset()
        {
            builders.Clear(); scenes.Clear(); pending.Clear();
            active = dontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }

        /// <summary>The active scene; an empty untitled one exists until a scene is loaded.</summary>
        internal static SceneData Active()
        {
            if (active == null || !active.valid)
            {
                active = scenes.Find(s => s != dontDestroy && s.isLoaded);
                if (active == null) { active = new SceneData { name = "Untitled", path = "", isLoaded = true }; scenes.Add(active); }
            }
            return active;
        }

        internal static SceneData DontDestroy()
        {
            if (dontDestroy == null) { dontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "", isLoaded = true }; scenes.Add(dontDestroy); }
            return dontDestroy;
        }

        public static int sceneCount { get { Active(); return scenes.FindAll(s => s != dontDestroy).Count; } }
        public static Scene GetActiveScene() { return new Scene(Active()); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || scene.data == dontDestroy) return false;
            var old = Active();
            active = scene.data;
            if (old != active) activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }
        public static Scene GetSceneAt(int index)
        {
            Active();
            var list = scenes.FindAll(s => s != dontDestroy);
            if (index < 0 || index >= list.Count) throw new ArgumentException("The scene index is out of range");
            return new Scene(list[index]);
        }
        public static Scene GetSceneByName(string name) { return new Scene(scenes.Find(s => s != dontDestroy && (s.name == name || s.path == name))); }
        public static Scene CreateScene(string sceneName)
        {
            var sd = new SceneData { name = sceneName, path = "", isLoaded = true };
            scenes.Add(sd);
            return new Scene(sd);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { World.MoveToScene(go, scene.data); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(Index(sceneName), mode, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(Index(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= builders.Count) { NotInBuild(sceneBuildIndex); return null; }
            var op = new AsyncOperation();
            Queue(sceneBuildIndex, mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || sceneCount <= 1) { Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported."); return null; }
            var op = new AsyncOperation();
            pending.Add(allow => { Unload(scene.data); op.Complete(); });
            return op;
        }

        static int Index(string name)
        {
            int i = builders.FindIndex(b => b.Key == name || "Assets/Scenes/" + b.Key + ".unity" == name);
            return i;
        }

        static void NotInBuild(object scene)
        {
            Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        static void Queue(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (index < 0 || index >= builders.Count) { NotInBuild(index); return; }
            pending.Add(allow =>
            {
                if (op != null && !op.allowSceneActivation) throw new OperationCanceledException();
                Load(index, mode);
                op?.Complete();
            });
        }

        /// <summary>Runs the scene loads and unloads queued since the last frame, in order; an async load held by
        /// allowSceneActivation = false holds the ones after it.</summary>
        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                try { p(true); }
                catch (OperationCanceledException) { return; }
                pending.Remove(p);
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            var b = builders[index];
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) if (s != dontDestroy) Unload(s);
            var sd = new SceneData { name = b.Key, path = "Assets/Scenes/" + b.Key + ".unity" };
            scenes.Add(sd);
            var outer = World.loadingScene;
            World.loadingScene = sd;
            World.suspend++;
            try { b.Value(); }
            finally { World.suspend--; World.loadingScene = outer; }
            sd.isLoaded = true;
            if (mode == LoadSceneMode.Single || active == null || !active.valid)
            {
                var old = active;
                active = sd;
                activeSceneChanged?.Invoke(new Scene(old), new Scene(sd));
            }
            foreach (var s in scenes.ToArray()) foreach (var t in s.roots.ToArray()) World.Activate(t.go);
            sceneLoaded?.Invoke(new Scene(sd), mode);
        }

        static void Unload(SceneData sd)
        {
            foreach (var t in sd.roots.ToArray()) World.DestroyNow(t.go);
            sd.isLoaded = false;
            sd.valid = false;
            scenes.Remove(sd);
            if (active == sd) active = null;
            sceneUnloaded?.Invoke(new Scene(sd));
        }

        internal static void UnloadAll()
        {
            foreach (var s in scenes.ToArray()) foreach (var t in s.roots.ToArray()) World.DestroyNow(t.go);
        }
    }
}
