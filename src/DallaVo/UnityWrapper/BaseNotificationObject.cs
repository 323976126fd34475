/*
 * ScriptableObject-based version of BaseNotificationBehaviour. Create makes an instance through
 * CreateInstance and runs Setup, which takes the NotificationManager from the initialiser, and
 * returns an object ready to listen and trigger. Each notification member passes its call to that
 * manager, so the object must go through Setup before any of them is used. Reset and Dispose both
 * unregister this object as a listener.
 */
#pragma warning disable 1591

using System;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo.UnityWrapper
{
    public abstract class BaseNotificationObject: UnityScriptableObject, IListenAndNotify
    {
        #region Protected methods
        protected virtual void Setup(IInitialiser initialiser)
        {
            this.initialiser = initialiser;
            notificationManager = initialiser.GetManager<NotificationManager>();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Unregisters after the base reset, so a reset object stops getting notifications.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            StopListener(this);
        }

        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return notificationManager.IsListening<TNotification>(listener);
        }

        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            notificationManager.StopListener<TNotification>(listener);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate) where TNotification : INotification
        {
            notificationManager.Listen<TNotification>(listener, action, predicate);
        }

        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
            where TActionNotification : TPredicateNotification
            where TPredicateNotification : INotification
        {
            notificationManager.Listen(listener, action, predicate);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action) where TNotification : INotification
        {
            notificationManager.Listen(listener, action);
        }

        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger) where TNotification : INotification
        {
            notificationManager.Listen(listener, trigger);
        }

        /// <summary>
        /// Reset and Dispose call this on the object itself, so both require the manager that Setup
        /// assigned.
        /// </summary>
        public void StopListener(INotificationListener listener)
        {
            notificationManager.StopListener(listener);
        }

        public void Trigger(INotification notification)
        {
            notificationManager.Trigger(notification);
        }

        /// <summary>
        /// Unregisters before the base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            StopListener(this);

            base.Dispose();
        }

        /// <summary>
        /// Setup is virtual, so a subclass override runs here. The generic proxy version throws
        /// there, so proxy types must use their own Create.
        /// </summary>
        public static TController Create<TController>(IInitialiser initialiser) where TController : BaseNotificationObject
        {
            var instance = CreateInstance<TController>();

            ((BaseNotificationObject)instance).Setup(initialiser);

            return instance;
        }
        #endregion

        #region Protected variables
        protected IInitialiser initialiser { get; private set; }
        #endregion

        #region Private variables
        private NotificationManager notificationManager;
        #endregion
    }
}
