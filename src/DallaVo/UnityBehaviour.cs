/*
 * The base of the framework's MonoBehaviours (managers, initialisers, data storage and notification
 * behaviours). It keeps a BehaviourWrapper, made on first use, through which the behaviour registers
 * its OnUpdate/OnLateUpdate/OnFixedUpdate for per-frame calls and reaches its asynchronous
 * executors; OnDestroy disposes it, which cancels whatever is still running. It declares no Start,
 * Update or OnApplicationPause, which subclasses declare themselves.
 */
using System;
using DallaVo.Execution;
using DallaVo.Helper;
using DallaVo.UnityWrapper;
using UnityEngine;

namespace DallaVo
{
    public abstract class UnityBehaviour : MonoBehaviour, IBehaviourEvents
    {
        #region Private variables
        private BehaviourWrapper<UnityBehaviour> wrapper;
        #endregion

        #region Private properties
        private BehaviourWrapper<UnityBehaviour> Wrapper
        {
            get
            {
                if (wrapper == null)
                {
                    wrapper = new BehaviourWrapper<UnityBehaviour>(this);
                }

                return wrapper;
            }
        }
        #endregion

        #region Public properties
        public bool isQuittingApplication
        {
            get { return wrapper != null && wrapper.isQuittingApplication; }
        }
        #endregion

        #region Unity messages
        public virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);
        }

        public virtual void OnApplicationQuit()
        {
            Wrapper.OnApplicationQuit();
        }
        #endregion

        #region Public methods
        public AsyncExecutorCollection GetAsynchronousExecutors()
        {
            return Wrapper.AsynchronousExecutors;
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return wrapper != null && wrapper.IsRegisteredForUpdate(updateType);
        }

        public void RegisterForUpdate(UpdateType updateType)
        {
            Wrapper.RegisterForUpdate(updateType, this);
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            Wrapper.UnregisterForUpdate(updateType);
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
        #endregion
    }
}
