using System;
using System.IO;
using DallaVo;
using DallaVo.Hierarchy;
using UnityEngine;
using Xunit;

// The Unity stand-in is one static world: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh Unity world with its own PlayerPrefs folder, and frames to run in it.</summary>
    internal static class World
    {
        private static string current;

        /// <summary>A new run: the previous world quits; PlayerPrefs come from the folder given (kept from an
        /// earlier run) or from a new one.</summary>
        public static string Fresh(string folder = null)
        {
            // Reset forgets the old world's objects without destroying them: the previous world quits
            // first, so its objects are destroyed and let go of the statics and static events they hold.
            if (!Engine.HasQuit)
            {
                Engine.Quit();
            }
            Engine.Reset();
            if (current != null && current != folder && Directory.Exists(current))
            {
                Directory.Delete(current, true);
            }
            folder = folder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            current = folder;
            Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
            return folder;
        }

        /// <summary>A fresh world with an initialiser that acquires <typeparamref name="TManager"/>, as a scene's
        /// initialiser acquires the managers it uses; returns the manager once the initialiser has run.</summary>
        public static TManager Manager<TManager>() where TManager : BaseManager, new()
        {
            Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<ManagerInitialiser<TManager>>();
            Frames(1);
            return initialiser.Manager;
        }

        private class ManagerInitialiser<TManager> : Initialiser where TManager : BaseManager, new()
        {
            public TManager Manager;

            protected override void OnInitialise()
            {
                base.OnInitialise();
                Manager = AcquireManager<TManager>();
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Step(1f / 60f);
            }
        }

        /// <summary>Runs frames, with real time passing for threads, timers and the local server, until the
        /// condition holds or ten seconds have passed; returns the condition.</summary>
        public static bool FramesUntil(Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 10)
            {
                Engine.Step(1f / 60f);
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }
    }
}
