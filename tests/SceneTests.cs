/*
 * Drives SceneManager through scenes registered for the tests. Start resets the world and
 * registers two scenes whose roots carry a scene initialiser, plus three extras that only record
 * their build and make a root object. It then loads "First" and returns that initialiser's manager
 * once it is idle. The first test checks that a main load of an unregistered name leaves the
 * manager idle and the active scene unchanged. The second queues four additive loads and cancels
 * one while it waits, then checks the order of callbacks and which extras were built.
 */
using System.Collections.Generic;
using DallaVo;
using DallaVo.Hierarchy;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>SceneManager: main loads and the queue of additive loads, through scenes that a scene initialiser starts.</summary>
    public class SceneTests
    {
        public class PlainInitialiser : SceneInitialiser { }

        /// <summary>
        /// Static so the registered builders can record into it; Start clears it because every test
        /// registers new builders and runs in the same process.
        /// </summary>
        private static readonly List<string> extrasBuilt = new List<string>();

        private static SceneManager Start()
        {
            extrasBuilt.Clear();
            World.Fresh();
            PlainInitialiser first = null;
            // first is captured so the wait below can reach the initialiser that loading "First"
            // creates.
            Engine.RegisterScene("First", () => first = new GameObject("First").AddComponent<PlainInitialiser>());
            Engine.RegisterScene("Second", () => new GameObject("Second").AddComponent<PlainInitialiser>());
            foreach (string extra in new[] { "Extra", "Extra2", "Extra3" })
                Engine.RegisterScene(extra, () => { extrasBuilt.Add(extra); new GameObject(extra + "Root"); });
            UnityEngine.SceneManagement.SceneManager.LoadScene("First");
            // Tests start only after the manager is no longer Busy.
            Assert.True(World.FramesUntil(() => first != null && first.SceneManager != null && !first.SceneManager.Busy));
            return first.SceneManager;
        }

        [Fact]
        public void AMainLoadThatCannotStartFailsBackToIdle()
        {
            var scenes = Start();
            scenes.LoadScene("Second");
            Assert.True(World.FramesUntil(() => !scenes.Busy));
            Assert.Equal("Second", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // "Nowhere" was never registered: three frames later the manager is idle, the handle
            // can no longer be cancelled, and "Second" stays active.
            var failed = scenes.LoadScene("Nowhere");
            World.Frames(3);
            Assert.False(scenes.Busy);
            Assert.False(failed.Cancel());
            Assert.Equal("Second", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AdditiveLoadsRunInTurnAndACancelledOrFailedOneLetsTheNextStart()
        {
            var scenes = Start();
            var log = new List<string>();
            scenes.LoadSceneAdditive("Extra", scene => log.Add(scene.Name));
            var waiting = scenes.LoadSceneAdditive("Extra2", scene => log.Add(scene.Name), () => log.Add("cancelled Extra2"));
            scenes.LoadSceneAdditive("Nowhere", scene => log.Add(scene == null ? "failed" : scene.Name));
            scenes.LoadSceneAdditive("Extra3", scene => log.Add(scene.Name));

            // Extra2 still waits behind Extra, so the cancel succeeds and its cancel callback is
            // logged before Extra finishes.
            Assert.True(waiting.Cancel());
            Assert.True(World.FramesUntil(() => log.Count == 4));

            // The failed load hands its callback null, and the queue still goes on to Extra3.
            Assert.Equal(new[] { "cancelled Extra2", "Extra", "failed", "Extra3" }, log);
            // The cancelled Extra2 and the unregistered name never build anything.
            Assert.Equal(new[] { "Extra", "Extra3" }, extrasBuilt);
        }
    }
}
