using System;
using DallaVo.Hierarchy;

namespace DallaVo.Pattern
{
	public abstract class BaseNotificationController : UnityWrapper.BaseNotificationObject, IController
	{
		/// <summary>
		/// This handles all of the logic to determine when the controller has been fully initialised.
		/// </summary>
		private ControllerInitialisationWrapper<BaseNotificationController> initialisationWrapper;

		protected abstract void OnInitialisationComplete();

		public bool isInitialised
		{
			get
			{
				return initialisationWrapper != null && initialisationWrapper.isInitialised;
			}
			protected set
			{
				initialisationWrapper.isInitialised = value;
			}
		}

		/// <summary>
		/// Invoked when the controller has been fully initialised (excluding any additional initialisation requests)
		/// this controller is dependent on.
		/// </summary>
		public event Action<IController> onInitialisationComplete;

		/// <summary>
		/// Invoked when the controller is being initialised.
		/// To ensure this happens in order with other controllers, and also happens in-line with all other
		/// controllers being initialised at the same time, it's advised you use the AsynchronousExecutors collection.
		/// since often this function would be called in the Awake function, which is dependent on the Execution Scheduling order.
		/// </summary>
		private void OnInitialised(BaseNotificationController controller)
		{
			OnInitialisationComplete();

			if (onInitialisationComplete != null)
			{
				onInitialisationComplete(controller);
			}
		}

		protected override void Setup(IInitialiser initialiser)
		{
			base.Setup(initialiser);

			// Setup the initialisation wrapper
			initialisationWrapper = new ControllerInitialisationWrapper<BaseNotificationController>(this,
				GetAsynchronousExecutors(), OnInitialised);
		}

		public override void Dispose()
		{
			Helper.DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);
			onInitialisationComplete = null;

			base.Dispose();
		}
	}

	public abstract class BaseNotificationController<TProxy> : UnityWrapper.BaseNotificationObject<TProxy>, IController
		where TProxy : IProxy
	{
		/// <summary>
		/// This handles all of the logic to determine when the controller has been fully initialised.
		/// </summary>
		private ControllerInitialisationWrapper<BaseNotificationController<TProxy>> initialisationWrapper;

		protected abstract void OnInitialisationComplete();

		public bool isInitialised
		{
			get
			{
				return initialisationWrapper != null && initialisationWrapper.isInitialised;
			}
			protected set
			{
				initialisationWrapper.isInitialised = value;
			}
		}

		/// <summary>
		/// Invoked when the controller has been fully initialised (excluding any additional initialisation requests)
		/// this controller is dependent on.
		/// </summary>
		public event Action<IController> onInitialisationComplete;

		/// <summary>
		/// Invoked when the controller is being initialised.
		/// To ensure this happens in order with other controllers, and also happens in-line with all other
		/// controllers being initialised at the same time, it's advised you use the AsynchronousExecutors collection.
		/// since often this function would be called in the Awake function, which is dependent on the Execution Scheduling order.
		/// </summary>
		private void OnInitialised(BaseNotificationController<TProxy> controller)
		{
			OnInitialisationComplete();

			if (onInitialisationComplete != null)
			{
				onInitialisationComplete(controller);
			}
		}

		public override void Setup(IInitialiser initialiser, TProxy proxy)
		{
			base.Setup(initialiser, proxy);

			// Setup the initialisation wrapper
			initialisationWrapper = new ControllerInitialisationWrapper<BaseNotificationController<TProxy>>(this,
				GetAsynchronousExecutors(), OnInitialised);
		}

		public override void Dispose()
		{
			Helper.DisposableHelper.DisposeAndMakeDefault(ref initialisationWrapper);
			onInitialisationComplete = null;

			base.Dispose();
		}
	}
}
