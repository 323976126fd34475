/*
 * Adds notification messaging to a manager by forwarding every listen, stop and trigger call to
 * the NotificationManager reached through the bound Initialiser. The managed types forward their
 * own calls here, so all of them share that one notification manager. On shutdown the manager
 * stops its own listeners before the base class disposes persistent objects and executors.
 */
using System;
using DallaVo.NotificationManagement;

namespace DallaVo
{
    /// <summary>
    /// Base class for project managers
    /// </summary>
    public abstract class Manager : BaseManager, IListenAndNotify
    {
        #region Properties

        /// <summary>
        /// Looked up on every call, so notification calls work only while an Initialiser is bound;
        /// they throw NullReferenceException before initialisation and after shutdown.
        /// </summary>
        private NotificationManager notificationManager => Initialiser.NotificationManager;

        #endregion

        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return notificationManager.IsListening<TNotification>(listener);
        }

        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            notificationManager.StopListener<TNotification>(listener);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate)
            where TNotification : INotification
        {
            notificationManager.Listen<TNotification>(listener, action, predicate);
        }

        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
            where TActionNotification : TPredicateNotification 
            where TPredicateNotification : INotification
        {
            notificationManager.Listen<TActionNotification, TPredicateNotification>(listener, action, predicate);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action)
            where TNotification : INotification
        {
            notificationManager.Listen(listener, action);
        }

        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger)
            where TNotification : INotification
        {
            notificationManager.Listen(listener, trigger);
        }

        public void StopListener(INotificationListener listener)
        {
            notificationManager.StopListener(listener);
        }

        public void Trigger(INotification notification)
        {
            notificationManager.Trigger(notification);
        }

        #region BaseManager

        /// <summary>
        /// This runs inside Activation.ShutdownInitialiser before the Initialiser is cleared. That
        /// order lets both this call and the persistent objects' own StopListener calls, made
        /// during base.OnShutdown, still reach the notification manager.
        /// </summary>
        protected override void OnShutdown()
        {
            StopListener(this);
            base.OnShutdown();
        }
        #endregion
    }
}
