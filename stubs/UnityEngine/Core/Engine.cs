// Part of the UnityEngine stand-in (no Unity counterpart): the frame loop a host drives in place of the
// engine's player loop, the registries a host fills (scenes, resources) and the application events a
// host raises (pause, focus, quit).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<Action> nextFrame = new List<Action>();

        /// <summary>Raised at the start of every frame, before the clock moves.</summary>
        public static event Action FrameStarted;
        /// <summary>Raised after all Update calls and coroutines, before LateUpdate, with the scaled delta time.</summary>
        public static event Action<float> Updated;
        /// <summary>Raised after the end-of-frame work (WaitForEndOfFrame, deferred Destroy).</summary>
        public static event Action FrameEnded;
        /// <summary>Raised by <see cref="Reset"/> so every stand-in can drop its world state.</summary>
        public static event Action Resetting;

        /// <summary>True once <see cref="Quit"/> ran.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Advances one frame of <paramref name="deltaTime"/> real seconds.</summary>
        public static void Step(float deltaTime)
        {
            FrameStarted?.Invoke();
            Time.frameCount++;
            Time.unscaledDeltaValue = deltaTime;
            Time.unscaledTimeValue += deltaTime;
            Time.realtime += deltaTime;
            Time.deltaValue = deltaTime * Time.timeScale;
            Time.timeValue += Time.deltaValue;

            SceneManager.RunPending();
            var due = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in due) a();
            RunStarts();
            while (Time.timeScale > 0f && Time.fixedDeltaTime > 0f && Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-5f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Each("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                    Coroutines.Run(Coroutines.Phase.Fixed);
                }
                finally { Time.inFixed = false; }
            }
            RunStarts();
            Each("Update");
            Coroutines.Run(Coroutines.Phase.Update);
            Updated?.Invoke(Time.deltaValue);
            Each("LateUpdate");
            World.ProcessDestroy();
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            World.ProcessDestroy();
            FrameEnded?.Invoke();
        }

        static void RunStarts()
        {
            foreach (var s in World.scripts.ToArray())
                if (!s.started && s.enabledCalled && !s.destroyed)
                {
                    s.started = true;
                    Messages.Call(s, "Start");
                }
        }

        static void Each(string message)
        {
            foreach (var s in World.scripts.ToArray())
                if (s.started && s.enabledCalled && !s.destroyed) Messages.Call(s, message);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var s in World.scripts.ToArray())
                if (s.enabledCalled && !s.destroyed) Messages.Call(s, message, arg);
        }

        /// <summary>Runs <paramref name="action"/> at the start of the next frame.</summary>
        internal static void NextFrame(Action action) { nextFrame.Add(action); }

        /// <summary>Raises OnApplicationPause(paused) and OnApplicationFocus(!paused) on active scripts.</summary>
        public static void Pause(bool paused)
        {
            if (paused) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
            else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
        }

        /// <summary>Ends the application as Unity does on quit: OnApplicationQuit, then
        /// OnDisable/OnDestroy of every object; PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            Broadcast("OnApplicationQuit", null);
            foreach (var so in World.scriptables.ToArray()) Messages.Call(so, "OnApplicationQuit");
            PlayerPrefs.Save();
            SceneManager.UnloadAll();
            Application.isPlayingValue = false;
        }

        /// <summary>Clears the world: scenes, objects, coroutines, time, prefs cache, registries and the
        /// world's event subscribers (the frame events stay subscribed).</summary>
        public static void Reset()
        {
            World.Clear();
            Coroutines.Clear();
            nextFrame.Clear();
            Time.Reset();
            SceneManager.Reset();
            Resources.registry.Clear();
            PlayerPrefs.Reset();
            Application.Reset();
            HasQuit = false;
            Resetting?.Invoke();
        }

        /// <summary>Registers a scene: LoadScene(name) runs <paramref name="builder"/>, whose new GameObjects land in
        /// the scene being loaded; the build index is the order of registration.</summary>
        public static void RegisterScene(string name, Action builder) { SceneManager.Register(name, builder); }

        /// <summary>Registers an asset that Resources.Load(path) returns.</summary>
        public static void RegisterResource(string path, Object asset) { Resources.registry[Resources.Key(path)] = asset; }

        /// <summary>Builds an asset (e.g. a prefab) in code: GameObjects made by <paramref name="build"/> belong to no scene,
        /// get no messages and are found by no search, like a prefab asset; Instantiate makes live copies.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            World.assetDepth++;
            try { return build(); }
            finally { World.assetDepth--; }
        }
    }
}
