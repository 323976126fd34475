/*
 * Scene initialiser that also acquires the scene, asset and debug managers and drives the scene's
 * asset loading. During OnInitialise it hands SceneManager the PrepareLoadAssets and LoadAssets
 * callbacks. On activation it disables an optional camera and sets up every notification behaviour
 * in its scene. LoadAssets either opens an empty asset load group or loads a named asset scene. It
 * informs the managers at each stage and schedules OnSceneInitialisationComplete for a later
 * update once loading ends.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

using DallaVo.AssetManagement;
using DallaVo.Execution;

namespace DallaVo.Hierarchy
{
	public abstract class SceneInitialiser : Initialiser
	{
		/// <summary>
		/// Name of an additional scene loaded as part of this scene's assets; null or empty means
		/// none. FormerlySerializedAs keeps values saved under the older field name.
		/// </summary>
		[SerializeField]
		[FormerlySerializedAs("assetScene")]
		protected string assetSceneName;

		[SerializeField]
		private bool makeAssetSceneActive = true;

		[SerializeField]
		private Camera cameraToDisableImmediately;

		/// <summary>
		/// Set only when the asset scene finishes loading, and stays null when no asset scene is
		/// configured.
		/// </summary>
		private SceneManager.IScene assetSceneObject;

		/// <summary>
		/// Wraps the Unity scene that this initialiser's object belongs to, captured at
		/// construction.
		/// </summary>
		private class InitialiserScene : SceneManager.IScene
		{
			private Scene unityScene;

			public InitialiserScene(Initialiser initialiser)
			{
				unityScene = initialiser.gameObject.scene;
			}

			public string Name
			{
				get
				{
					return unityScene.name;
				}
			}

			public GameObject[] RootGameObjectList
			{
				get
				{
					return unityScene.GetRootGameObjects();
				}
			}

			public void TransferRootGameObjects(
				params GameObject[] rootGameObjectList)
			{
				foreach (GameObject rootGameObject in rootGameObjectList)
				{
					UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(rootGameObject, unityScene);
				}
			}

			public GameObject CreateGameObject()
			{
				return CreateGameObject("Game Object");
			}

			public GameObject CreateGameObject(string name)
			{
				GameObject gameObject = HierarchyHelper.CreateGameObject(name);
				TransferRootGameObjects(gameObject);
				return gameObject;
			}

			public void Unload(bool destroyGameObjects = false)
			{
				throw new InvalidOperationException("Cannot manually unload an initialiser scene");
			}

			public void Persist()
			{
				throw new NotImplementedException("Persist not implemented on initialiser scene");
			}

			public void SetActive(bool active)
			{
				throw new NotImplementedException("Enable not implemented on initialiser scene");
			}
		}

		private InitialiserScene initialiserScene;

		public SceneManager.IScene Scene
		{
			get
			{
				return initialiserScene;
			}
		}

		public SceneManager.IScene AssetScene
		{
			get
			{
				return assetSceneObject;
			}
		}

		public SceneManager SceneManager
		{
			get;
			private set;
		}

		public AssetManager AssetManager { get; private set; }

		public DebugManager DebugManager { get; private set; }

		public override void Awake()
		{
			base.Awake();

			initialiserScene = new InitialiserScene(this);
		}

		/// <summary>
		/// Includes inactive objects, so every notification behaviour in the scene is set up with
		/// this initialiser even when disabled.
		/// </summary>
		protected virtual void InitialiseBehaviours()
		{
			foreach (GameObject rootGameObject in Scene.RootGameObjectList)
			{
				foreach (UnityWrapper.BaseNotificationBehaviour notificationBehaviour in
					rootGameObject.GetComponentsInChildren<UnityWrapper.BaseNotificationBehaviour>(true))
				{
					notificationBehaviour.Setup(this);
				}
			}
		}

		protected override void OnInitialise()
		{
			base.OnInitialise();

			SceneManager = AcquireManager<SceneManager>();
			AssetManager = AcquireManager<AssetManager>();
			DebugManager = AcquireManager<DebugManager>();

			// SceneManager calls these later. A transferred SceneManager gets the new
			// initialiser's callbacks here in place of any earlier ones.
			SceneManager.PrepareLoadAssetsAction = PrepareLoadAssets;
			SceneManager.LoadAssetsAction = LoadAssets;

			RegisterForUpdate(UpdateType.Update);
		}

		public override UpdateState OnUpdate()
		{
			return UpdateState.Updating;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			if (cameraToDisableImmediately != null)
			{
				cameraToDisableImmediately.enabled = false;
			}

			InitialiseBehaviours();
		}

		/// <summary>
		/// Runs on the old initialiser while the next one is acquiring managers; an asset scene it
		/// has already loaded is announced again through NotificationManager.
		/// </summary>
		protected override void OnDeactivate()
		{
			if (assetSceneObject != null)
			{
				NotificationManager.Trigger(new NotificationAssetSceneLoaded(assetSceneObject));
			}

			base.OnDeactivate();
		}

		/// <summary>
		/// The default reports success at once; overrides pass their result to completionAction
		/// when ready.
		/// </summary>
		protected virtual void PrepareLoadAssets(
			Action<bool> completionAction)
		{
			completionAction(true);
		}

		private void LoadAssets(
			Action completionAction)
		{
			AssetManager.IHandle parentHandle = null;
			// With no asset scene, an empty load group is created. Its completion both reports to
			// SceneManager and defers OnSceneInitialisationComplete to an Update.
			if (string.IsNullOrEmpty(assetSceneName))
			{
				var operation = new DefaultAsynchronousOperation();
				Action onLoadComplete = () =>
				{
					completionAction();
					GetAsynchronousExecutors().DeferExecution(
						OnSceneInitialisationComplete,
						UpdateType.Update);
				};

				parentHandle = AssetManager.CreateAssetLoadGroup(
					operation,
					null,
					onLoadComplete,
					false);
			}
			else
			{
				// With an asset scene there are two completions. The scene operation records the
				// scene, lets the managers react and defers OnSceneInitialisationComplete, while
				// the load group's completion reports to SceneManager and then calls
				// OnAssetLoadingComplete.
				var operation = new DefaultAsynchronousOperation<SceneManager.IScene>();
				operation.completionAction += (SceneManager.IScene loadedScene) =>
				{
					assetSceneObject = loadedScene;
					OnAssetSceneLoaded(assetSceneObject, parentHandle);
					NotificationManager.Trigger(new NotificationAssetSceneLoaded(assetSceneObject));
					GetAsynchronousExecutors().DeferExecution(
						OnSceneInitialisationComplete,
						UpdateType.Update);
				};

				parentHandle = AssetManager.LoadAssetScene(
					assetSceneName,
					operation,
					null,
					() =>
					{
						completionAction();
						OnAssetLoadingComplete(assetSceneObject);
					},
					false);
			}

			// Runs right after the group is created, so each manager receives the handle while
			// loading is under way.
			OnLoadSceneAssets(parentHandle);
			NotificationManager.Trigger(new NotificationLoadSceneAssets(parentHandle));
		}

		protected virtual void OnLoadSceneAssets(
			AssetManager.IHandle parentHandle)
		{
			foreach (BaseManager manager in AcquiredManagers)
			{
				manager.OnLoadSceneAssets(parentHandle);
			}
		}

		protected virtual void OnAssetSceneLoaded(
			SceneManager.IScene scene,
			AssetManager.IHandle parentHandle)
		{
			// Once the asset scene is active, objects created afterwards without a scene land
			// there, including the "Game Objects" group root.
			if (makeAssetSceneActive)
			{
				SceneManager.SetActiveScene(scene);
			}

			foreach (BaseManager manager in AcquiredManagers)
			{
				manager.OnAssetSceneLoaded(scene, parentHandle);
			}
		}

		protected virtual void OnAssetLoadingComplete(
			SceneManager.IScene scene)
		{
			foreach (BaseManager manager in AcquiredManagers)
			{
				manager.OnAssetLoadingComplete(scene);
			}
		}

		protected virtual void OnSceneInitialisationComplete()
		{
		}
	}
}
