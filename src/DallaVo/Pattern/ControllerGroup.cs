using System;
using System.Collections.Generic;
using DallaVo.Execution;
using UnityEngine;

namespace DallaVo.Pattern
{
	/// <summary>
	/// Controller Groups can be used when you specifically want a group of controllers to all initialise at the
	/// same time, or you need to wait for multiple controllers to initialise before you can proceed in
	/// your specific situation.
	/// This cannot be impacted by the Execution Scheduling Order.
	/// </summary>
	/// <usage>
	/// var controllerGroup = ControllerGroup.Create();
	/// controllerGroup.RegisterController(myController);
	/// controllerGroup.onAllControllersInitialised += () => ;
	/// controllerGroup.Setup();
	/// </usage>
	public class ControllerGroup : UnityScriptableObject
	{
		private Dictionary<Type, IController> controllersByType = new Dictionary<Type, IController>();
		private HashSet<IController> initialisingControllers = new HashSet<IController>();

		/// <summary>
		/// Invoked when the controller has been fully initialised (excluding any additional initialisation requests)
		/// this controller is dependent on.
		/// </summary>
		public event Action onAllControllersInitialised;

		public bool allControllersInitialised
		{
			get;
			private set;
		}

		/// <summary>
		/// Called when all of the controllers in the group have finished initialising.
		/// To ensure this happens in order with other controllers, and also happens in-line with all other
		/// controllers being initialised at the same time, it's advised you use the AsynchronousExecutors collection.
		/// since often this function would be called in the Awake function, which is dependent on the Execution Scheduling order.
		/// </summary>
		private void OnAllControllersInitialised()
		{
			allControllersInitialised = true;

			if (onAllControllersInitialised != null)
			{
				onAllControllersInitialised();
			}
		}

		/// <summary>
		/// Helper function to determine if all controllers in this group have initialised.
		/// </summary>
		private void CheckInitialisation()
		{
			if (initialisingControllers.Count == 0)
			{
				GetAsynchronousExecutors().DeferExecution(OnAllControllersInitialised, UpdateType.Update);
			}
		}

		/// <summary>
		/// Called when a controller has finished initialising.
		/// </summary>
		/// <param name="controller">Controller.</param>
		private void OnControllerInitialised(IController controller)
		{
			initialisingControllers.Remove(controller);
			CheckInitialisation();
		}

		public override void Reset()
		{
			ICollection<IController> controllers = controllersByType.Values;
			base.Reset();

			allControllersInitialised = false;
			initialisingControllers.Clear();

			foreach (IController controller in controllers)
			{
				controller.Reset();
				initialisingControllers.Add(controller);
			}
		}

		public override void Dispose()
		{
			foreach (IController controller in controllersByType.Values)
			{
				controller.Dispose();
			}
			controllersByType = null;
			initialisingControllers = null;
			allControllersInitialised = false;

			base.Dispose();
		}

		public void RegisterController(IController controller)
		{
			if (allControllersInitialised)
			{
				throw new InvalidOperationException("Cannot add any controllers to a group once it's fully initialised.");
			}

			Type type = controller.GetType();
			controllersByType.Add(type, controller);
			initialisingControllers.Add(controller);
			controller.onInitialisationComplete += OnControllerInitialised;
		}

		public void UnregisterController(IController controller)
		{
			if (allControllersInitialised)
			{
				Type type = controller.GetType();
				controller.onInitialisationComplete -= OnControllerInitialised;
				controllersByType.Remove(type);
				initialisingControllers.Remove(controller);
				return;
			}

			throw new InvalidOperationException("Cannot unregister controllers during initialisation.");
		}

		public void ForeachController<TController>(Action<TController> onExecute) where TController : IController
		{
			foreach (IController controller in controllersByType.Values)
			{
				onExecute((TController)controller);
			}
		}

		public static ControllerGroup Create(Action onAllControllersInitialised = null)
		{
			ControllerGroup controllerGroup = CreateInstance<ControllerGroup>();
			if (onAllControllersInitialised != null)
			{
				controllerGroup.onAllControllersInitialised = onAllControllersInitialised;
			}
			return controllerGroup;
		}
	}
}
