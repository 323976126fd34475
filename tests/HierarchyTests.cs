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
    /// <summary>HierarchyHelper: instances grouped in the scene and their notification behaviours set up; the dummy locator.</summary>
    public class HierarchyTests
    {
        private class HierarchyInitialiser : Initialiser { }

        private class Ping : BaseNotification { }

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
            World.Frames(1);

            Assert.Equal("Game Objects", tower.transform.parent.name);
            Assert.Equal(new[] { tower.name }, placed);
            Assert.Equal(1, tower.GetComponentInChildren<Bell>().rung);
            Assert.Same(HierarchyHelper.dallaVoRoot, HierarchyHelper.dallaVoRoot);
            Assert.Equal("DallaVo", HierarchyHelper.dallaVoRoot.name);
        }

        [Fact]
        public void TheDummyLocatorFacesAlongItsRotation()
        {
            var locator = new DummyLocator(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f));

            Vector3 forward = locator.forward.ToVector3();

            Assert.Equal(1f, forward.x, 4);
            Assert.Equal(0f, forward.z, 4);
        }
    }
}
