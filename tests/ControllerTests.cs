/*
 * Checks that a controller whose Finish was called reports its initialisation only after frames
 * have run, and that the group's callback fires once both registered controllers have reported.
 * Loader and Saver share one static Log, filled by OnInitialisationComplete, so the log is cleared
 * before the test and ends up listing type names in completion order.
 */
using System.Collections.Generic;
using DallaVo.Hierarchy;
using DallaVo.Pattern;
using DallaVo.UnityWrapper;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Controllers: each reports its initialisation on a later update, and their group once all have.</summary>
    public class ControllerTests
    {
        private class ControllerInitialiser : Initialiser { }

        public class Loader : BaseNotificationController
        {
            public static readonly List<string> Log = new List<string>();
            /// <summary>
            /// Sets isInitialised directly; the assert that follows Finish shows the value read
            /// back stays false until frames run.
            /// </summary>
            public void Finish() { isInitialised = true; }
            protected override void OnInitialisationComplete() { Log.Add(GetType().Name); }
        }

        public class Saver : Loader { }

        [Fact]
        public void TheGroupIsInitialisedOnlyAfterAllItsControllers()
        {
            World.Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<ControllerInitialiser>();
            // One frame runs after the initialiser is added and before any controller is created
            // from it.
            World.Frames(1);
            Loader.Log.Clear();
            bool all = false;
            var group = ControllerGroup.Create(() => all = true);
            var loader = BaseNotificationObject.Create<Loader>(initialiser);
            var saver = BaseNotificationObject.Create<Saver>(initialiser);
            group.RegisterController(loader);
            group.RegisterController(saver);

            loader.Finish();
            Assert.False(loader.isInitialised);
            World.Frames(2);
            Assert.True(loader.isInitialised);
            // Only loader has finished, so the group callback has not fired yet.
            Assert.False(all);

            saver.Finish();
            World.Frames(3);

            Assert.Equal(new[] { "Loader", "Saver" }, Loader.Log);
            Assert.True(all);
            Assert.True(group.allControllersInitialised);
        }
    }
}
