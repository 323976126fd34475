/*
 * Builds a world with a main camera, a 2-unit box at the origin as a TouchableObject, and an
 * initialiser that acquires the TouchManager. It then feeds one finger through Input.SetTouches,
 * beginning and ending at the screen centre over separate frames. Notifications are recorded in
 * the order heard.
 */
using System.Collections.Generic;
using DallaVo;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Touch input through the TouchManager: the touch notifications, and a tap on a TouchableObject.</summary>
    public class TouchTests
    {
        private class TouchInitialiser : Initialiser
        {
            protected override void OnInitialise()
            {
                base.OnInitialise();
                // Acquiring the TouchManager here puts it in the world once the initialiser runs,
                // which is what lets touches raise the notifications below.
                AcquireManager<TouchManager>();
            }
        }

        /// <summary>
        /// Empty: it only serves as the owner that the Listen calls register under.
        /// </summary>
        private class Listener : INotificationListener { }

        [Fact]
        public void ATapRaisesTheTouchNotificationsAndTouchesTheObjectUnderIt()
        {
            World.Fresh();
            UnityEngine.Screen.width = 1080;
            UnityEngine.Screen.height = 1920;
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 0f, -10f);
            var target = new GameObject("Target");
            var box = target.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 2f, 2f);
            target.AddComponent<TouchableObject>().SetColliders(new Collider[] { box });
            var initialiser = new GameObject("Initialiser").AddComponent<TouchInitialiser>();
            // Two frames let the initialiser run before its NotificationManager is read.
            World.Frames(2);
            var heard = new List<string>();
            var listener = new Listener();
            NotificationManager notifications = initialiser.NotificationManager;
            notifications.Listen<NotificationFirstTouchBegun>(listener, n => heard.Add("begun " + n.TouchedObjectsInfo.HasTouchedObject));
            notifications.Listen<NotificationSingleTouchAndLift>(listener, n => heard.Add("lift " + n.TouchedObjectOrUi));
            notifications.Listen<NotificationTouchableObjectTouched<TouchableObject>>(listener, n => heard.Add("touched"));

            // Half of 1080 by 1920. The camera at z = -10 keeps its default rotation and faces +z,
            // so the box at the origin lies under this point.
            Vector2 centre = new Vector2(540f, 960f);
            Input.SetTouches(new Touch { fingerId = 0, position = centre, phase = TouchPhase.Began });
            World.Frames(1);
            Input.SetTouches(new Touch { fingerId = 0, position = centre, phase = TouchPhase.Ended });
            World.Frames(1);
            // An empty touch list and one more frame must raise nothing further, since exactly
            // three entries are expected.
            Input.SetTouches();
            World.Frames(1);

            Assert.Equal(new[] { "begun True", "lift True", "touched" }, heard);
        }
    }
}
