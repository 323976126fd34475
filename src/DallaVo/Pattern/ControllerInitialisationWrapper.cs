using System;
using DallaVo.Execution;

namespace DallaVo.Pattern
{
	/// <summary>
	/// This class should ideally never be used directly, unless there's a very good reason why this functionality can't
	/// be found by derrivng from BaseNotificationController or BaseController.
	/// </summary>
	public class ControllerInitialisationWrapper<TController> : IDisposable where TController : IController
	{
		private enum State
		{
			Uninitialised,
			Initialising,
			Initialised
		}

		/// <summary>
		/// Invoked when the controller has been fully initialised (excluding any additional initialisation requests)
		/// this controller is dependent on.
		/// </summary>
		public event Action<TController> onInitialised;

		private TController controller;
		private AsyncExecutorCollection asyncExecutors;
		private IAsyncExecutor completionHandle;
		private State state;

		/// <summary>
		/// Is this controller initialised?
		/// Setting this value to False is necessary if something has gone wrong and you wish to completely re-initialise
		/// </summary>
		public bool isInitialised
		{
			get
			{
				return state == State.Initialised;
			}
			set
			{
				if (value)
				{
					if (state == State.Uninitialised)
					{
						state = State.Initialising;
						completionHandle = asyncExecutors.DeferExecution(HandleInitialisationComplete, UpdateType.Update);
					}
				}
				else
				{
					state = State.Uninitialised;
					Helper.HandleHelper.CancelAndMakeDefault(ref completionHandle);
				}
			}
		}

		/// <summary>
		/// Called when the initialisation wrapper has reported initialisation is complete.
		/// To ensure this happens in order with other controllers, and also happens in-line with all other
		/// controllers being initialised at the same time, it's advised you use the AsynchronousExecutors collection.
		/// since often this function would be called in the Awake function, which is dependent on the ExecutionSchedulingorder.
		/// </summary>
		private void HandleInitialisationComplete()
		{
			state = State.Initialised;
			completionHandle = null;

			if (onInitialised != null)
			{
				onInitialised(controller);
			}
		}

		public ControllerInitialisationWrapper(TController controller, AsyncExecutorCollection asyncExecutors, Action<TController> onInitialised)
		{
			this.controller = controller;
			this.asyncExecutors = asyncExecutors;
			this.onInitialised = onInitialised;
		}

		public void Reset()
		{
			Helper.HandleHelper.CancelAndMakeDefault(ref completionHandle);
			state = State.Uninitialised;
		}

		public void Dispose()
		{
			Helper.HandleHelper.CancelAndMakeDefault(ref completionHandle);
			controller = default(TController);
			asyncExecutors = null;
			state = State.Uninitialised;
			onInitialised = null;
		}
	}
}
