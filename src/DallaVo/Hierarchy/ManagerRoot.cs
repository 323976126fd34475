/*
 * Owns the shared manager objects and hands them from one scene initialiser to the next.
 * BeginManagerAcquisition moves every current manager into a transfer map and deactivates it. Each
 * AcquireManager call then reclaims a transferred manager or creates a new child object for it.
 * EndManagerAcquisition activates all kept and new managers, then shuts down and destroys whatever
 * was not reclaimed. For example, if one scene held the scene, asset and execution managers and
 * the next acquires only ExecutionManager, the other two are shut down and destroyed at End.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using DallaVo.UnityWrapper;

namespace DallaVo.Hierarchy
{
	public class ManagerRoot : UnityBehaviour
	{
		private Dictionary<Type, BaseManager> managerMap =
			new Dictionary<Type, BaseManager>();

		/// <summary>
		/// Non-null only between Begin and End; holds the previous initialiser's managers that have
		/// not yet been reclaimed.
		/// </summary>
		private Dictionary<Type, BaseManager> transferedManagerMap;

		/// <summary>
		/// One Activation for each manager touched in the current window, including the ones to be
		/// shut down. End empties it, so Begin and End must be paired, or the next Begin's Add
		/// meets duplicate keys.
		/// </summary>
		private Dictionary<BaseManager, BaseManager.Activation> activationMap =
			new Dictionary<BaseManager, BaseManager.Activation>();

		/// <summary>
		/// Cache for GetManagerImplementerList, keyed by interface type and cleared at each Begin.
		/// </summary>
		private Dictionary<Type, IEnumerable> implementerManagerMap =
			new Dictionary<Type, IEnumerable>();

		private HashSet<BaseManager> newManagers =
			new HashSet<BaseManager>();

		public bool InInitialise { get; private set; }

		private Initialiser GetInitialiser(Scene scene)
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

			return null;
		}

		public override void Awake()
		{
			base.Awake();
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
		}

		public override void OnDestroy()
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
			base.OnDestroy();
		}

		protected void OnSceneLoaded(
			Scene scene,
			LoadSceneMode mode)
		{
			if (TryGetManager<SceneManager>(out var sceneManager) &&
				!sceneManager.IsManagedSceneLoad(scene.name))
			{
				IEnumerator sceneInitialiseCheckEnumerator = CompleteSceneLoadCoroutine(scene);
				StartCoroutine(sceneInitialiseCheckEnumerator);
			}
		}

		/// <summary>
		/// Waits one frame so the new scene's objects have woken and started. If the scene still
		/// has no Initialiser, an empty acquisition shuts down and destroys every manager, and this
		/// root's own object is then destroyed.
		/// </summary>
		protected IEnumerator CompleteSceneLoadCoroutine(
			Scene scene)
		{
			yield return null;

			Initialiser sceneInitialiser = GetInitialiser(scene);
			if (sceneInitialiser == null)
			{
				BeginManagerAcquisition();
				EndManagerAcquisition();

				HierarchyHelper.Destroy(gameObject);
			}
		}

		public void BeginManagerAcquisition()
		{
			InInitialise = true;

			transferedManagerMap = managerMap;
			managerMap = new Dictionary<Type, BaseManager>();
			implementerManagerMap.Clear();

			foreach (BaseManager manager in transferedManagerMap.Values)
			{
				var activation = new BaseManager.Activation(manager);
				activationMap.Add(manager, activation);
				activation.DeactivateInitialiser();
			}
		}

		public TManager AcquireManager<TManager>(
			Initialiser initialiser)
			where TManager : BaseManager, new()
		{
			if (!InInitialise)
			{
				throw new InvalidOperationException("AcquireManager may only be called from the OnInitialise method");
			}

			Type type = typeof(TManager);
			if (!managerMap.TryGetValue(type, out var manager))
			{
				// A manager already acquired in this window is returned as is. Otherwise a
				// transferred one is reused with its existing Activation, or a new child named
				// after the type is created and flagged as new.
				BaseManager.Activation activation;
				bool transfer = transferedManagerMap != null && transferedManagerMap.TryGetValue(type, out manager);
				if (transfer)
				{
					transferedManagerMap.Remove(type);
					activation = activationMap[manager];
				}
				else
				{
					manager = HierarchyHelper.CreateGameObjectWithComponent<TManager>(type.Name, transform);
					activation = new BaseManager.Activation(manager);
					activationMap.Add(manager, activation);
					newManagers.Add(manager);
				}

				// The second argument is true only for a freshly created manager.
				activation.InitialiseInitialiser(initialiser, !transfer);

				managerMap.Add(type, manager);

				activation.RegisterInitialiser();
			}

			return (TManager)(object)manager;
		}

		public void EndManagerAcquisition()
		{
			foreach (BaseManager manager in managerMap.Values)
			{
				bool created = newManagers.Contains(manager);
				BaseManager.Activation activation = activationMap[manager];
				activation.ActivateInitialiser(created);
			}

			if (transferedManagerMap != null)
			{
				foreach (BaseManager manager in transferedManagerMap.Values)
				{
					BaseManager.Activation activation = activationMap[manager];
					activation.ShutdownInitialiser();
				}

				// Shutdown has run on every leftover before any of them is destroyed.
				foreach (BaseManager manager in transferedManagerMap.Values)
				{
					HierarchyHelper.Destroy(manager.gameObject);
				}

				transferedManagerMap = null;
			}

			// Complete also reaches the shut-down leftovers, because their activations are still
			// in the map.
			foreach (BaseManager.Activation activation in activationMap.Values)
			{
				activation.Complete();
			}

			newManagers.Clear();
			activationMap.Clear();
			InInitialise = false;
		}

		public TManager GetManager<TManager>()
			where TManager : BaseManager, new()
		{
			Type type = typeof(TManager);
			return (TManager)(object)managerMap[type];
		}

		public bool TryGetManager<TManager>(
			out TManager manager)
			where TManager : BaseManager, new()
		{
			Type type = typeof(TManager);
			if (managerMap.TryGetValue(
				type,
				out var baseManager))
			{
				manager = (TManager)(object)baseManager;
				return true;
			}

			manager = null;
			return false;
		}

		public IEnumerable<BaseManager> MappedManagers
		{
			get
			{
				return managerMap.Values;
			}
		}

		/// <summary>
		/// Built on first request and then cached. A list requested while acquisition is still open
		/// holds only the managers acquired so far.
		/// </summary>
		public IEnumerable<TInterface> GetManagerImplementerList<TInterface>()
			where TInterface : class
		{
			if (!implementerManagerMap.TryGetValue(
				typeof(TInterface),
				out IEnumerable implementerList))
			{
				var typedList = new List<TInterface>();
				implementerList = typedList;
				foreach (BaseManager manager in managerMap.Values)
				{
					if (manager is TInterface typedManager)
					{
						typedList.Add(typedManager);
					}
				}

				implementerManagerMap.Add(
					typeof(TInterface),
					implementerList);
			}

			return (IEnumerable<TInterface>)implementerList;
		}
	}
}
