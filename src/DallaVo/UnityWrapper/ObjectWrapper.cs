/*
 * Runs update callbacks for one owner as UpdateExecutors, at most one per UpdateType, on an
 * AsyncExecutorCollection created on first use. RegisterForUpdate creates the executor, records it
 * in a dictionary, hooks its complete, cancel, fail and exception callbacks to remove that entry,
 * and starts it. UnregisterForUpdate only cancels the executor; removal comes from the onCancel
 * handler. Dispose releases the collection and drops the dictionary and owner, so no other method
 * can be used afterwards.
 */
using System;
using System.Collections.Generic;
using DallaVo.Execution;
using DallaVo.Helper;

namespace DallaVo.UnityWrapper
{
    internal partial class ObjectWrapper<TObject> : IDisposable
        where TObject : IObjectWrapperEvents
    {
        #region Public methods
        public ObjectWrapper(TObject owner)
        {
            updateExecutorsByUpdateType = new Dictionary<UpdateType, UpdateExecutor>();

            this.owner = owner;
        }

        public virtual void Reset()
        {
            if (asynchronousExecutors != null)
            {
                asynchronousExecutors.Reset();
            }
        }

        public virtual void Dispose()
        {
            DisposableHelper.DisposeAndMakeDefault(ref asynchronousExecutors);

            updateExecutorsByUpdateType = null;

            owner = default(TObject);
        }

        public bool IsRegisteredForUpdate(UpdateType updateType)
        {
            return updateExecutorsByUpdateType.ContainsKey(updateType);
        }

        public UpdateExecutor RegisterForUpdate(UpdateType updateType, TObject instance)
        {
            // Each outcome removes the entry keyed by the captured updateType, so that type can be
            // registered again afterwards.
            Action<UpdateExecutor> unregister = executor => updateExecutorsByUpdateType.Remove(updateType);
            Action<UpdateExecutor> updateExecutorCompleted = executor => updateExecutorsByUpdateType.Remove(updateType);
            Action<UpdateExecutor, Exception> updateExecutorException = (executor, exception) => updateExecutorsByUpdateType.Remove(updateType);
            Action<UpdateExecutor, IError> updateExecutorFailed = (executor, error) => updateExecutorsByUpdateType.Remove(updateType);

            var updateExecutor = UpdateExecutor.Create(GetUpdateDelegate(updateType, instance), updateType);

            updateExecutor.callbacks.onComplete += updateExecutorCompleted;
            updateExecutor.callbacks.onCancel += unregister;
            updateExecutor.callbacks.onFailed += updateExecutorFailed;
            updateExecutor.callbacks.onException += updateExecutorException;

            // Dictionary.Add throws ArgumentException if this type is already registered, so check
            // IsRegisteredForUpdate first. The throw happens before the executor starts.
            updateExecutorsByUpdateType.Add(updateType, updateExecutor);

            AsynchronousExecutors.StartExecutor(updateExecutor);

            return updateExecutor;
        }

        public void UnregisterForUpdate(UpdateType updateType)
        {
            // The indexer throws KeyNotFoundException when the type is not registered.
            var updateExecutor = updateExecutorsByUpdateType[updateType];

            AsynchronousExecutors.CancelExecutor(updateExecutor);
        }
        #endregion

        #region Protected variables
        protected TObject owner;
        #endregion

        #region Private variables
        private AsyncExecutorCollection asynchronousExecutors;
        private Dictionary<UpdateType, UpdateExecutor> updateExecutorsByUpdateType;
        #endregion

        #region Public properties
        /// <summary>
        /// Created on first access. Reset skips a collection that was never created rather than
        /// creating one.
        /// </summary>
        public AsyncExecutorCollection AsynchronousExecutors {
            get {
                if (asynchronousExecutors == null)
                {
                    asynchronousExecutors = new AsyncExecutorCollection();
                }

                return asynchronousExecutors;
            }
        }
        #endregion
    }
}
