/*
 * Tests a NotificationManager obtained from an empty Initialiser subclass. Listeners are called by
 * priority whatever their registration order. Listening or stopping during a dispatch applies only
 * from the next dispatch. A predicate filters notifications, and a stopped listener hears nothing
 * more. Ping and Listener are empty types that serve only as a notification type and as listener
 * identities.
 */
using System.Collections.Generic;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Notifications through the NotificationManager that an initialiser acquires.</summary>
    public class NotificationTests
    {
        private class NotificationInitialiser : Initialiser { }

        private class Ping : BaseNotification { }

        private class Listener : INotificationListener { }

        private static NotificationManager Start()
        {
            World.Fresh();
            var initialiser = new GameObject("Initialiser").AddComponent<NotificationInitialiser>();
            // One frame is stepped before the manager is read, and it must by then be non-null.
            World.Frames(1);
            Assert.NotNull(initialiser.NotificationManager);
            return initialiser.NotificationManager;
        }

        [Fact]
        public void HigherPriorityHearsFirstWhateverTheOrderOfListening()
        {
            var manager = Start();
            var heard = new List<string>();
            manager.Listen(new Listener(), new NotificationTriggerAction<Ping>(n => heard.Add("low"), -5));
            manager.Listen(new Listener(), new NotificationTriggerAction<Ping>(n => heard.Add("high"), 10));
            // Registered as low, high, middle with priorities -5, 10 and 0, yet heard as high,
            // middle, low, so priority alone sets the order.
            manager.Listen(new Listener(), new NotificationTriggerAction<Ping>(n => heard.Add("middle"), 0));

            manager.Trigger(new Ping());

            Assert.Equal(new[] { "high", "middle", "low" }, heard);
        }

        [Fact]
        public void ListenAndStopDuringDispatchTakeEffectAfterIt()
        {
            var manager = Start();
            var heard = new List<string>();
            var first = new Listener();
            var second = new Listener();
            var late = new Listener();
            manager.Listen(first, new NotificationTriggerAction<Ping>(n =>
            {
                heard.Add("first");
                manager.StopListener(second);
                // This check keeps late from being added again on the second trigger, when it is
                // already listening.
                if (!manager.IsListening<Ping>(late))
                {
                    manager.Listen<Ping>(late, p => heard.Add("late"));
                }
            }, 1));
            manager.Listen<Ping>(second, n => heard.Add("second"));

            manager.Trigger(new Ping());
            // second still hears this dispatch although it was stopped during it, and late does
            // not; on the next trigger second is gone and late hears.
            Assert.Equal(new[] { "first", "second" }, heard);

            heard.Clear();
            manager.Trigger(new Ping());
            Assert.Equal(new[] { "first", "late" }, heard);
        }

        [Fact]
        public void PredicateFiltersAndStoppedListenerHearsNothing()
        {
            var manager = Start();
            var listener = new Listener();
            int heard = 0;
            bool open = false;
            // The third argument is a predicate read at each trigger: closed on the first, open on
            // the second; after StopListener the third reaches no one, so heard ends at 1.
            manager.Listen<Ping>(listener, n => heard++, n => open);

            manager.Trigger(new Ping());
            open = true;
            manager.Trigger(new Ping());
            manager.StopListener<Ping>(listener);
            manager.Trigger(new Ping());

            Assert.Equal(1, heard);
            Assert.False(manager.IsListening<Ping>(listener));
        }
    }
}
