/*
 * The base of the framework's ScriptableObjects (executors, data storage assets and nodes, managed
 * and notification objects). It keeps an ObjectWrapper, made on first use, through which the object
 * registers its update methods for per-frame calls and reaches its asynchronous executors. Reset
 * cancels the running executors; Dispose releases the wrapper.
 */
using System;
using DallaVo.Execution;
using DallaVo.Helper;
using DallaVo.UnityWrapper;
using UnityEngine;

namespace DallaVo
{
    public abstract class UnityScriptableObject : ScriptableObject, IDisposable, IObjectWrapperEvents
    {
        #region Private variables
        private ObjectWrapper<UnityScriptableObject> wrapper;
        #endregion

        #region Private properties
        private ObjectWrapper<UnityScriptableObject> Wrapper
        {
            get
            {
                if (wrapper == null)
                {
                    wrapper = new ObjectWrapper<UnityScriptableObject>(this);
                }

                return wrapper;
            }
        }
        #endregion

        #region Public methods
        public virtual void Reset()
        {
            if (wrapper != null)
            {
                wrapper.Reset();
            }
        }

        public virtual void Dispose()
        {
            DisposableHelper.DisposeAndMakeDefault(ref wrapper);
        }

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
