/*
 * Base for Unity behaviours that listen for and trigger notifications through a
 * NotificationManager taken from the initialiser in Setup. Each IListenAndNotify member passes its
 * call to that manager. A BehaviourSetupHandler allows one Setup before each Shutdown. Start
 * throws if validation is on and Setup was never called. OnDestroy unregisters this object as a
 * listener unless the application is quitting.
 */
#pragma warning disable 1591

using DallaVo.Hierarchy;
using DallaVo.Helper;
using DallaVo.NotificationManagement;
using System;
using UnityEngine;

namespace DallaVo.UnityWrapper
{
    public abstract class BaseNotificationBehaviour : UnityBehaviour, IListenAndNotify
    {
        #region Protected variables
        protected IInitialiser Initialiser
        {
            get;
            private set;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A second call without a Shutdown in between throws from RegisterSetup before any field
        /// is changed.
        /// </summary>
        public virtual void Setup(IInitialiser initialiser)
        {
            // register setup
            setupHandler.RegisterSetup(initialiser, GetType());

            Initialiser = initialiser;

            notificationManager = initialiser.GetManager<NotificationManager>();
        }

        /// <summary>
        /// Without a prior Setup, the call throws from UnregisterSetup after the fields have
        /// already been cleared.
        /// </summary>
        public virtual void Shutdown()
        {
            Initialiser = null;

            notificationManager = null;

            // unregister setup before we shutdown
            setupHandler.UnregisterSetup();
        }

        /// <summary>
        /// The object's path in the hierarchy is used only in the error message.
        /// </summary>
        protected virtual void Start()
        {
            var objectName = TransformHelper.GetPathOfNames(transform);
            setupHandler.Validate(objectName);
        }

        public override void OnDestroy()
        {
            // in the case when the application is quitting, we can trust that callers check gameobject.activeSceneObject
            // before disabling game objects, so we don't need to manage unregistering listeners

            if (isQuittingApplication == false)
            {
                // Uses the null-checked StopListener overload, so destroying a behaviour that was
                // never set up, or was already shut down, does not throw.
                StopListener(this);
            }

            base.OnDestroy();
        }
        #endregion

        #region Implemented interface IListenAndNotify
        /// <summary>
        /// These members use notificationManager with no check, so they need Setup to have run and
        /// Shutdown not to have run yet.
        /// </summary>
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

        public void StopListener(INotificationListener listener)
        {
            if (notificationManager != null)
            {
                notificationManager.StopListener(listener);
            }
        }

        public void Trigger(INotification notification)
        {
            notificationManager.Trigger(notification);
        }
        #endregion

        #region Private variables
        private NotificationManager notificationManager;
        /// <summary>
        /// A struct field, so its count and stored type live inside this behaviour and start at
        /// zero and null.
        /// </summary>
        private BehaviourSetupHandler setupHandler;
        #endregion
    }
}
