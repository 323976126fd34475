/*
 * Checks HierarchyHelper.Instantiate with a prefab that holds a notification behaviour. The
 * instance must be parented under a Game Objects group, and the callback must receive its
 * transform. The Bell inside must be set up with the initialiser, so that a triggered Ping reaches
 * it once.
 */
using System.Collections.Generic;
using DallaVo;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using DallaVo.UnityWrapper;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>HierarchyHelper: instances grouped in the scene and their notification behaviours set up.</summary>
    public class HierarchyTests
    {
        private class HierarchyInitialiser : Initialiser { }

        private class Ping : BaseNotification { }

        /// <summary>
        /// Counts Ping notifications. It subscribes only in Setup, so it hears nothing unless Setup
        /// is called with the initialiser.
        /// </summary>
        public class Bell : BaseNotificationBehaviour
        {
            public int rung;
            public override void Setup(IInitialiser initialiser)
            {
                base.Setup(initialiser);
                Listen<Ping>(this, ping => rung++);
            }
        }

        [Fact]
        public void AnInstanceIsGroupedAndItsBehavioursHearNotifications()
        {
            World.Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<HierarchyInitialiser>();
            World.Frames(1);
            GameObject prefab = Build.Prefab("Tower", go => Build.Obj("Bell", go.transform).AddComponent<Bell>());
            var placed = new List<string>();

            GameObject tower = HierarchyHelper.Instantiate(initialiser, prefab, transform => placed.Add(transform.name));
            initialiser.NotificationManager.Trigger(new Ping());
            // A frame passes after Trigger, and exactly one ring is expected by then.
            World.Frames(1);

            Assert.Equal("Game Objects", tower.transform.parent.name);
            Assert.Equal(new[] { tower.name }, placed);
            Assert.Equal(1, tower.GetComponentInChildren<Bell>().rung);
        }
    }
}
