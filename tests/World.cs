using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Unity stand-in is one static world: the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh Unity world with its own PlayerPrefs folder, and frames to run in it.</summary>
    internal static class World
    {
        public static string Fresh()
        {
            // Reset forgets the old world's objects without destroying them; the persistent root
            // of the previous test is destroyed first so that its statics let go of it.
            GameObject root = GameObject.Find("DallaVo");
            if (root != null)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            Engine.Reset();
            string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Application.persistentDataPath = folder;
            return folder;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Step(1f / 60f);
            }
        }

        /// <summary>Runs frames until the condition holds (or the limit passes); returns the condition.</summary>
        public static bool FramesUntil(Func<bool> condition, int limit = 600)
        {
            for (int i = 0; i < limit && !condition(); i++)
            {
                Engine.Step(1f / 60f);
                System.Threading.Thread.Sleep(1);
            }
            return condition();
        }
    }
}
