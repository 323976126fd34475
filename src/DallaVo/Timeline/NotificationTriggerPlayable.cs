/*
 * Triggers a notification through the NotificationManager obtained from the scene initialiser when
 * its timeline clip starts playing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;

namespace DallaVo.Timeline
{
    [Serializable]
    public class NotificationTriggerPlayable : PlayableBehaviour
    {
        private IInitialiser initialiser;
        private INotification notification;

        public void Setup(IInitialiser initialiser, INotification notification)
        {
            this.initialiser = initialiser;
            this.notification = notification;
        }

        public override void OnBehaviourPlay(Playable playable, FrameData info)
        {
            // Both values must have been set by Setup; otherwise the clip triggers nothing.
            if (initialiser != null && notification != null)
            {
                initialiser.GetManager<NotificationManager>().Trigger(this.notification);
            }
        }
    }
}
