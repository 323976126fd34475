/*
 * Builds a NotificationTriggerPlayable that fires a start or end notification for the timeline,
 * creating the notification by type name from the enum value.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;

namespace DallaVo.Timeline
{
    public class NotificationTriggerPlayableAsset : PlayableAsset
    {
        public enum NotificationType
        {
            TimelineStart = 0,
            TimelineEnd
        }

        public ExposedReference<SceneInitialiser> initialiser;

        public NotificationType notification;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<NotificationTriggerPlayable>.Create(graph);

            var initialiser = this.initialiser.Resolve(graph.GetResolver());
            if (initialiser != null)
            {
                // Component.name is the owner GameObject's name, so that name is what the
                // notification receives. The owner must carry a PlayableDirector.
                var sceneName = owner.GetComponent<PlayableDirector>().name;

                // TimelineEnd yields the type name NotificationTimelineEnd. Type.GetType must find
                // a type with exactly that name, and it needs a constructor taking one string.
                var notificationInstance = (INotification)Activator.CreateInstance(Type.GetType("Notification" + notification.ToString()), sceneName);

                playable.GetBehaviour().Setup(initialiser, notificationInstance);

            }

            return playable;
        }
    }
}
