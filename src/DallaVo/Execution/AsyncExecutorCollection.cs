/*
 * Owns a set of executors started through one UnityAsyncExecution. Each executor is registered
 * before it begins, and it is removed again when it completes, is cancelled, fails or throws.
 * Reset or Dispose cancels whatever is still registered. The set is created on the first start and
 * dropped on Reset.
 */
using System;
using System.Collections.Generic;

using DallaVo.Hierarchy;
using DallaVo.Collections.Generic;

using UnityEngine;

namespace DallaVo.Execution
{
	public class AsyncExecutorCollection : IDisposable
	{
		private UnityAsyncExecution executionHandler;
        private DeferredHashSet<IAsyncExecutor> executors;
		

		public AsyncExecutorCollection()
		{
            // The execution host is looked up once, at construction.
            executionHandler = HierarchyHelper.GetChildOfDallaVoRoot<UnityAsyncExecution>();
		}
		
		
		public void Reset()
		{
			if (executors != null)
			{
                // Cancelling may lead to the callbacks below removing entries from this same set
                // during the loop, so Acquire and Release bracket the enumeration.
                executors.Acquire();

                foreach (IAsyncExecutor executor in executors)
                {
                    CancelExecutor(executor);
                }

                executors.Release();
                executors = null;
			}
		}
		
		public void Dispose()
		{
			Reset();

			executionHandler = null;
		}
		
		
        
		public IAsyncExecutor DeferExecution(Action action, UpdateType updateType = UpdateType.Update)
		{
			// Returning Finished right after the action marks the work as done after a single
			// call.
			UpdateDelegate updateFunction =
                () =>
			{
				action();
				return UpdateState.Finished;
			};

			UpdateExecutor executor = UpdateExecutor.Create(new UpdateExecutor.Callbacks(updateFunction), updateType);
            StartExecutor(executor);

			return executor;	
		}
		
        public void StartExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
		{
			BaseExecutor<TExecutor>.Manipulator executorManipulator = new BaseExecutor<TExecutor>.Manipulator(executor);
			
			// Registration comes before BeginExecution, so callbacks raised while starting already
			// find the executor in the set.
			AddExecutor(executor);
			executorManipulator.BeginExecution(executionHandler);
		}
		
		public void CancelExecutor(IAsyncExecutor executor)
		{
			executor.Cancel();
		}
		
		
		private void AddExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
		{
			BaseExecutor<TExecutor>.Callbacks callbacks = executor.callbacks;
			
			callbacks.onCancel += OnCancelExecutor;
			callbacks.onComplete += OnCompleteExecutor;
			callbacks.onFailed += OnFailedExecutor;
			callbacks.onException += OnExceptionExecutor;

            if (executors == null)
            {
                executors = new DeferredHashSet<IAsyncExecutor>();
            }

            executors.Add(executor);
		}
		
		
		private void OnCompleteExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
		{
			executors.Remove(executor);
		}
		
		private void OnCancelExecutor<TExecutor>(TExecutor executor) where TExecutor : BaseExecutor<TExecutor>
		{
            // A cancel can arrive after Reset has set the field to null, which is why this handler
            // checks for null.
            if (executors != null)
            {
                executors.Remove(executor);
            }
		}
		
		private void OnFailedExecutor<TExecutor>(TExecutor executor, IError error) where TExecutor : BaseExecutor<TExecutor>
		{
			executors.Remove(executor);
		}
		
		private void OnExceptionExecutor<TExecutor>(TExecutor executor, Exception exception) where TExecutor : BaseExecutor<TExecutor>
		{
			executors.Remove(executor);
		}
    }
}
