/*
 * Base for the per-scene object that picks up the shared managers for its scene. Awake finds or
 * makes the ManagerRoot under the persistent root. Start opens an acquisition window on it,
 * deactivates the initialiser of any other loaded scene, and lets OnInitialise acquire managers.
 * It then closes the window and only afterwards calls OnActivate. Manager lookups are forwarded to
 * ManagerRoot.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using DallaVo.Execution;
using DallaVo.NotificationManagement;
using DallaVo.UnityWrapper;

namespace DallaVo.Hierarchy
{
	public abstract class Initialiser :
		UnityBehaviour,
		INotificationListener,
		IInitialiser
	{
		#region Managers

		private ManagerRoot managerRoot;

		public override void Awake()
		{
			managerRoot = HierarchyHelper.GetChildOfDallaVoRoot<ManagerRoot>();

			base.Awake();
		}

		protected IEnumerable<BaseManager> AcquiredManagers
		{
			get
			{
				return managerRoot.MappedManagers;
			}
		}

		public bool InInitialise
		{
			get
			{
				return managerRoot.InInitialise;
			}
		}

		public DebugLoggingConfigurationManager DebugLoggingConfigurationManager { get; private set; }

		public ExecutionManager ExecutionManager { get; private set; }

		public NotificationManager NotificationManager { get; private set; }

		#endregion // Managers

		/// <summary>
		/// Returns the first Initialiser on a root object of any other loaded scene, or null. Only
		/// root objects are checked, and scene order decides when several exist.
		/// </summary>
		private Initialiser FindTransferInitialiser()
		{
			int sceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;
			for (int i = 0; i < sceneCount; i++)
			{
				Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
				if (scene != gameObject.scene)
				{
					GameObject[] rootObjectList = scene.GetRootGameObjects();
					foreach (GameObject rootObject in rootObjectList)
					{
						Initialiser initialiser = rootObject.GetComponent<Initialiser>();
						if (initialiser != null)
						{
							return initialiser;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Runs only inside the acquisition window, where AcquireManager is allowed; the
		/// SceneInitialiser override calls this base first, so these three are held before the
		/// scene-specific managers.
		/// </summary>
		protected virtual void OnInitialise()
		{
			DebugLoggingConfigurationManager = AcquireManager<DebugLoggingConfigurationManager>();
			ExecutionManager = AcquireManager<ExecutionManager>();
			NotificationManager = AcquireManager<NotificationManager>();
		}

		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		protected virtual void OnShutdown()
		{
			if (NotificationManager != null)
			{
				NotificationManager.StopListener(this);
			}
		}

		/// <summary>
		/// OnShutdown runs before the base teardown, so the listener is stopped while
		/// NotificationManager is still referenced.
		/// </summary>
		public override void OnDestroy()
		{
			OnShutdown();

			base.OnDestroy();
		}

		protected virtual void Start()
		{
			SetupManagers();

			OnActivate();
		}

		/// <summary>
		/// The old initialiser is deactivated after Begin has moved its managers aside and before
		/// the new OnInitialise reclaims or replaces them.
		/// </summary>
		private void SetupManagers()
		{
			managerRoot.BeginManagerAcquisition();

			Initialiser transferInitialiser = FindTransferInitialiser();
			if (transferInitialiser != null)
			{
				transferInitialiser.OnDeactivate();
			}

			OnInitialise();

			managerRoot.EndManagerAcquisition();
		}

		public TManager GetManager<TManager>()
			where TManager : BaseManager, new()
		{
			return managerRoot.GetManager<TManager>();
		}

		public bool TryGetManager<TManager>(
			out TManager manager)
			where TManager : BaseManager, new()
		{
			return managerRoot.TryGetManager<TManager>(out manager);
		}

		/// <summary>
		/// Throws InvalidOperationException outside OnInitialise, because ManagerRoot accepts
		/// acquisitions only while its window is open.
		/// </summary>
		public TManager AcquireManager<TManager>()
			where TManager : BaseManager, new()
		{
			return managerRoot.AcquireManager<TManager>(this);
		}

		public IEnumerable<TInterface> GetManagerImplementerList<TInterface>()
			where TInterface : class
		{
			return managerRoot.GetManagerImplementerList<TInterface>();
		}
	}
}
