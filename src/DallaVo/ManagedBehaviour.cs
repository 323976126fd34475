/*
 * Lets a Unity component be owned by a manager. OnInitialise binds it once, and every notification
 * call is forwarded to that manager. Disposal stops the component's listeners, destroys it through
 * HierarchyHelper and unbinds it.
 */
using System;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;

namespace DallaVo
{
    /// <summary>
    /// A managed behaviour.
    /// </summary>
    /// <typeparam name="TManager">The manager type.</typeparam>
    public class ManagedBehaviour<TManager> : UnityBehaviour, IManaged<TManager>
        where TManager : Manager
    {
        #region Properties

        public TManager Manager { get; private set; }

        #endregion
        /// <summary>
        /// Reads through the bound manager, so it throws NullReferenceException before OnInitialise
        /// and after shutdown; the forwarding notification methods below behave the same way.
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
        /// Binding a second time throws and keeps the first manager, so a behaviour belongs to one
        /// manager until it is shut down; overrides must call this base method so that Manager is
        /// set.
        /// </summary>
        public virtual void OnInitialise(TManager ownerManager)
        {
            if (Manager != null)
            {
                throw new InvalidOperationException("Object has already been registered with a manager");
            }
            Manager = ownerManager;
        }

        /// <summary>
        /// Listeners are stopped while Manager is still set, because StopListener forwards through
        /// it; Manager is cleared last.
        /// </summary>
        public virtual void OnShutdown()
        {
            StopListener(this);
            HierarchyHelper.Destroy(this);
            Manager = null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// The owning manager calls Dispose on deactivation, on shutdown or on release, so all of
        /// those paths end in OnShutdown.
        /// </summary>
        public void Dispose()
        {
            OnShutdown();
        }
    }
}
