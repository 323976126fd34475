/*
 * The ScriptableObject version of the managed types. A manager binds it once through OnInitialise,
 * and its notification calls forward to that manager. Dispose stops its listeners and unbinds it
 * before the base disposal runs. Unlike the behaviour and plain-object versions, OnInitialise and
 * OnShutdown are not virtual here, so subclasses cannot extend them.
 */
using System;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;

namespace DallaVo
{
    /// <summary>
    /// A managed scriptable object.
    /// </summary>
    /// <typeparam name="TManager">The manager type.</typeparam>
    public class ManagedScriptableObject<TManager> : UnityScriptableObject, IManaged<TManager>
        where TManager : Manager
    {
        #region Properties

        public TManager Manager { get; private set; }

        #endregion

        /// <summary>
        /// Throws NullReferenceException while no manager is bound, and so do all the forwarding
        /// methods below.
        /// </summary>
        public Initialiser Initialiser => Manager.Initialiser;

        public bool IsListening<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            return Manager.IsListening<TNotification>(listener);
        }

        public void StopListener<TNotification>(INotificationListener listener) where TNotification : INotification
        {
            Manager.StopListener<TNotification>(listener);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action, Predicate<TNotification> predicate)
            where TNotification : INotification
        {
            Manager.Listen<TNotification>(listener, action, predicate);
        }

        public void Listen<TActionNotification, TPredicateNotification>(INotificationListener listener, Action<TActionNotification> action, Predicate<TPredicateNotification> predicate)
            where TActionNotification : TPredicateNotification 
            where TPredicateNotification : INotification
        {
            Manager.Listen<TActionNotification, TPredicateNotification>(listener, action, predicate);
        }

        public void Listen<TNotification>(INotificationListener listener, Action<TNotification> action)
            where TNotification : INotification
        {
            Manager.Listen(listener, action);
        }

        public void Listen<TNotification>(INotificationListener listener, INotificationTrigger<TNotification> trigger)
            where TNotification : INotification
        {
            Manager.Listen(listener, trigger);
        }

        public void StopListener(INotificationListener listener)
        {
            Manager.StopListener(listener);
        }

        public void Trigger(INotification notification)
        {
            Manager.Trigger(notification);
        }

        /// <summary>
        /// A second bind throws and keeps the first manager.
        /// </summary>
        public void OnInitialise(TManager ownerManager)
        {
            if (Manager != null)
            {
                throw new InvalidOperationException("Object has already been registered with a manager");
            }

            Manager = ownerManager;
        }

        /// <summary>
        /// Listeners are stopped while Manager is still bound, because StopListener forwards
        /// through it.
        /// </summary>
        public void OnShutdown()
        {
            StopListener(this);
            Manager = null;
        }

        /// <summary>
        /// OnShutdown runs before base.Dispose, so listeners are already removed when the base
        /// disposal starts.
        /// </summary>
        public override void Dispose()
        {
            OnShutdown();
            base.Dispose();
        }
    }
}
