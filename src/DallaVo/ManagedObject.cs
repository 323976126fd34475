/*
 * A plain C# object owned by a manager that can still take part in per-frame updates and
 * asynchronous execution through an ObjectWrapper created when it is bound. OnInitialise creates
 * the wrapper and binds the manager. Update registration, reset and executors then go to the
 * wrapper, and notification calls are forwarded to the manager. OnShutdown, reached through
 * Dispose, releases the wrapper, stops this object's listeners and unbinds the manager.
 */
using System;
using DallaVo.Execution;
using DallaVo.Helper;
using DallaVo.Hierarchy;
using DallaVo.NotificationManagement;
using DallaVo.UnityWrapper;

namespace DallaVo
{
    /// <summary>
    /// A managed object.
    /// </summary>
    /// <typeparam name="TManager">The manager type.</typeparam>
    public class ManagedObject<TManager> : IManaged<TManager>, IObjectWrapperEvents
        where TManager : Manager
    {
        #region Members

        /// <summary>
        /// Non-serialised object for controlling execution
        /// </summary>
        [SerialiseIgnore]
        private ObjectWrapper<ManagedObject<TManager>> wrapper;

        #endregion

        #region Properties

        public TManager Manager { get; private set; }

        #endregion
        /// <summary>
        /// Throws NullReferenceException while no manager is bound, and so do the forwarding
        /// notification methods below.
        /// </summary>
        public Initialiser Initialiser => Manager.Initialiser;

        /// <summary>
        /// The wrapper exists only between OnInitialise and OnShutdown. Outside that window,
        /// GetAsynchronousExecutors, RegisterForUpdate and UnregisterForUpdate throw
        /// NullReferenceException, while Reset does nothing and IsRegisteredForUpdate returns
        /// false.
        /// </summary>
        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return wrapper.AsynchronousExecutors;
        }

        public void Reset()
        {
            wrapper?.Reset();
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return wrapper != null && wrapper.IsRegisteredForUpdate(updateType);
        }

        public void RegisterForUpdate(UpdateType updateType)
        {
            wrapper.RegisterForUpdate(updateType, this);
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            wrapper.UnregisterForUpdate(updateType);
        }

        /// <summary>
        /// The base versions of all three update methods always throw, so an override must not call
        /// down to them.
        /// </summary>
        public virtual UpdateState OnUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnLateUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

        public virtual UpdateState OnFixedUpdate()
        {
            throw new InvalidOperationException("Don't call down to this base method - it's not necessary.");
        }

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
        /// The wrapper is created before the duplicate check, so it is assigned on every call.
        /// Binding a second manager throws and leaves the first one bound.
        /// </summary>
        public virtual void OnInitialise(TManager ownerManager)
        {
            wrapper = new ObjectWrapper<ManagedObject<TManager>>(this);
            if (Manager != null)
            {
                throw new InvalidOperationException("Object has already been registered with a manager");
            }
            Manager = ownerManager;
        }

        /// <summary>
        /// The wrapper is released first. Listeners are then stopped while Manager is still set,
        /// because StopListener forwards through it, and Manager is cleared last.
        /// </summary>
        public virtual void OnShutdown()
        {
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);
            StopListener(this);
            Manager = null;
        }

        public void Dispose()
        {
            OnShutdown();
        }
    }
}
