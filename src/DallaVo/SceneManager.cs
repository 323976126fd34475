/*
 * Runs main-scene transitions and queued additive loads, handing callers private Scene handles. A
 * main load runs additively, becomes the active scene and waits until OnActivate sets Activated.
 * It then unloads the old scene and unused assets, and EnterLoadingAssets calls the one-shot
 * prepare and load hooks set during initialisation before returning to Idle and sending transition
 * notifications. Additive loads run one at a time, and each finished or cancelled load starts the
 * next. Scenes shut down while Loaded wait in a list that activation or shutdown unloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DallaVo.Helper;
using DallaVo.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DallaVo {
	public partial class SceneManager : Manager {
		[DebugLogging.Category]
		public static readonly string LogCategory = typeof(SceneManager).FullName;
		
		public interface IScene {
			string Name {
				get;
			}

			GameObject[] RootGameObjectList {
				get;
			}

			void TransferRootGameObjects(params UnityEngine.GameObject[] rootGameObjectList);

			GameObject CreateGameObject();
			GameObject CreateGameObject(string name);

			void Unload(bool destroyGameObjects = false);
			void Persist();

			void SetActive(bool active);
		}

		/// <summary>
		/// Progress of a main-scene transition; any value other than Idle makes Busy true and makes
		/// LoadScene throw.
		/// </summary>
		private enum State {
			Idle,
			LoadingScene,
			WaitingForActivation,
			Activated,
			PreparingLoad,
			LoadingAssets
		}

		private State currentState;
		private UnityEngine.SceneManagement.Scene currentScene;
		/// <summary>
		/// One-shot hooks set during initialisation; EnterLoadingAssets calls each at most once and
		/// then clears it, so each assignment serves a single transition.
		/// </summary>
		private Action<Action<bool>> prepareLoadAssets;
		private Action<Action> loadAssets;
		/// <summary>
		/// Scenes whose managed objects shut down while still Loaded; they are unloaded, keeping
		/// their objects, on the next activation or on manager shutdown.
		/// </summary>
		private List<Scene> unloadSceneList;
		private string previousSceneName;

		public bool Busy {
			get {
				return (currentState != State.Idle);
			}
		}

		/// <summary>
		/// Names of scenes whose load this manager started, so OnSceneLoaded can tell its own loads
		/// apart from loads begun elsewhere.
		/// </summary>
		private HashSet<string> loadingSceneMap;
		public bool IsManagedSceneLoad(string sceneName) {
			return loadingSceneMap.Contains(sceneName);
		}

		public override void Awake() {
			base.Awake();
			unloadSceneList = new List<Scene>();
			loadingSceneMap = new HashSet<string>();
			additiveSceneLoadersBySceneName = new Dictionary<string, AdditiveSceneLoader>();
		}

		/// <summary>
		/// The scene that is active at startup is treated as freshly loaded, so it goes through the
		/// same prepare and load-assets hooks as later transitions.
		/// </summary>
		protected void Start() {
			currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			EnterLoadingAssets(currentScene.name);
		}

		private void ProcessUnloadSceneList() {
			foreach(Scene scene in unloadSceneList) {
				scene.UnloadInternal(false);
			}
			unloadSceneList.Clear();
		}

		protected override void OnInitialise() {
			base.OnInitialise();
		}

		protected override void OnShutdown() {
			ProcessUnloadSceneList();
			base.OnShutdown();
		}

		/// <summary>
		/// Setting Activated here is what lets a pending WaitForSceneLoad go on to unload the old
		/// scene.
		/// </summary>
		protected override void OnActivate(bool firstActivation) {
			base.OnActivate(firstActivation);
			ProcessUnloadSceneList();
			currentState = State.Activated;
		}

		protected override void OnDeactivate() {
			base.OnDeactivate();
		}

		private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
			if(!IsManagedSceneLoad(scene.name)) {
				IEnumerator initCoroutine = UnitySceneLoadCompleteCoroutine(scene);
				StartCoroutine(initCoroutine);
			}
		}

		protected IEnumerator UnitySceneLoadCompleteCoroutine(UnityEngine.SceneManagement.Scene scene) {
			currentScene = scene;

			// Polls once a frame until LoadAssetsAction holds a value; because EnterLoadingAssets
			// clears it after each use, this waits for a fresh assignment.
			while(loadAssets == null) {
				yield return null;
			}

			EnterLoadingAssets(currentScene.name);
		}

		/// <summary>
		/// The cast needs a handle created by this manager; any other IScene implementation throws
		/// InvalidCastException.
		/// </summary>
		public void SetActiveScene(IScene sceneInterface) {
			UnityEngine.SceneManagement.SceneManager.SetActiveScene(((Scene)sceneInterface).unityScene);
		}

		/// <summary>
		/// Write-only. It can be assigned only while Initialiser.InInitialise is true and no
		/// earlier value is still waiting to be used. The hook receives a callback and calls it
		/// with true to go on to asset loading, or with false to drop back to Idle.
		/// </summary>
		public Action<Action<bool>> PrepareLoadAssetsAction {
			set {
				if(!Initialiser.InInitialise) {
					throw new InvalidOperationException("PrepareLoadAssetsAction can only be assigned from Initialiser.OnInitialise");
				}
				
				if(prepareLoadAssets != null) {
					throw new InvalidOperationException("PrepareLoadAssets action has already been assigned");
				}
				prepareLoadAssets = value;
			}
		}

		/// <summary>
		/// Follows the same assignment rules as PrepareLoadAssetsAction. The hook receives an
		/// Action to invoke once assets are loaded; until then the manager stays in LoadingAssets
		/// and Busy.
		/// </summary>
		public Action<Action> LoadAssetsAction {
			set {
				if(!Initialiser.InInitialise) {
					throw new InvalidOperationException("LoadAssetsAction can only be assigned from Initialiser.OnInitialise");
				}
				
				if(loadAssets != null) {
					throw new InvalidOperationException("LoadAssets action has already been assigned");
				}
				loadAssets = value;
			}
		}

		/// <summary>
		/// Runs prepare, then load, then returns to Idle, and each step waits for its hook's
		/// callback; with no prepare hook it carries on as if prepare succeeded. Example: after
		/// Menu, loading Level1 sends SceneTransitionComplete(Menu, Level1) and records Level1 as
		/// the previous name.
		/// </summary>
		private void EnterLoadingAssets(string loadedSceneName) {
			var performanceCounter = PerformanceCounterHelper.BeginTiming("EnterLoadingAssets." + loadedSceneName);
			Action<bool> postLoadAssets = 
				(bool success) => {
					if(success) {
						if(loadAssets != null) {
							Action completeAction = () => {
								var prevSceneName = previousSceneName;
								previousSceneName = loadedSceneName;
								currentState = State.Idle;
								Trigger(new NotificationLoadSceneAssetsComplete());
								Trigger(new NotificationSceneTransitionComplete(prevSceneName, loadedSceneName));
							};
							currentState = State.LoadingAssets;
							Trigger(new NotificationBeforeLoadSceneAssets());
							loadAssets(completeAction);
							loadAssets = null;
						}
						else {
							var prevSceneName = previousSceneName;
							previousSceneName = loadedSceneName;
							currentState = State.Idle;
							Trigger(new NotificationSceneTransitionComplete(prevSceneName, loadedSceneName));
						}
					}
					else {
						// A failed prepare drops the load hook unused and returns to Idle with no
						// transition notification, leaving previousSceneName unchanged.
						if(loadAssets != null) {
							loadAssets = null;
						}
						currentState = State.Idle;
					}

					PerformanceCounterHelper.EndTiming(performanceCounter);
				};

			if(prepareLoadAssets != null) {
				currentState = State.PreparingLoad;
				prepareLoadAssets(postLoadAssets);
				prepareLoadAssets = null;
			}
			else {
				postLoadAssets(true);
			}
		}

		/// <summary>
		/// Creates an empty Unity scene, moves the given root objects into it and marks the handle
		/// Loaded at once, with no asynchronous step.
		/// </summary>
		public IScene CreateScene(string name, bool persistent, params GameObject[] transferObjectList) {
			Scene scene = CreateManagedObject<SceneManager, Scene>();
			if(persistent) {
				PersistManagedObject(scene);
			}
			scene.unityScene = UnityEngine.SceneManagement.SceneManager.CreateScene(name);
			scene.TransferRootGameObjects(transferObjectList);
			scene.state = Scene.State.Loaded;
			return scene;
		}

		/// <summary>
		/// Needs Idle and a name that differs from the current scene. The load is additive, so the
		/// old scene stays until WaitForSceneLoad unloads it; the handle is filled in only when
		/// loading finishes.
		/// </summary>
		public ISceneLoadHandle LoadScene(string sceneName) {
			if(currentState != State.Idle) {
				throw new InvalidOperationException("Cannot load a scene when SceneManager is in state " + currentState);
			}
			if(sceneName == currentScene.name) {
				throw new ArgumentException("Cannot load into a scene from within itself (" + sceneName + ")");
			}

			UnityEngine.SceneManagement.Scene unloadScene = currentScene;
			loadingSceneMap.Add(sceneName);
			AsyncOperation loadingSceneOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			currentState = State.LoadingScene;

			Scene scene = CreateManagedObject<SceneManager, Scene>();
			StartCoroutine(WaitForSceneLoad(loadingSceneOperation, scene, sceneName, unloadScene)); 
			return scene;
		}

		/// <summary>
		/// The previous scene is unloaded only after activation, and Resources.UnloadUnusedAssets
		/// runs after that, so assets that only the old scene referenced can be freed.
		/// </summary>
		private IEnumerator WaitForSceneLoad(AsyncOperation loadingSceneOperation, Scene scene, string sceneName, UnityEngine.SceneManagement.Scene unloadScene) {
			var performanceCounter = PerformanceCounterHelper.BeginTiming("WaiForSceneLoad." + sceneName);

			PerformanceCounterHelper.BeginTiming(performanceCounter, "loadingSceneOperation");

			yield return loadingSceneOperation;
			loadingSceneMap.Remove(sceneName);
			if(loadingSceneOperation == null) {
				scene.state = Scene.State.Failed;
				currentState = State.Idle;
				yield break;
			}

			PerformanceCounterHelper.EndTiming(performanceCounter);
			PerformanceCounterHelper.BeginTiming(performanceCounter, "Activation");

			currentScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
			UnityEngine.SceneManagement.SceneManager.SetActiveScene(currentScene);
			scene.unityScene = currentScene;
			scene.cancelAction = null;

			Trigger(new SceneLoadedNotification(scene));
			
			// Wait until the manager is activated
			while(currentState != State.Activated) {
				yield return null; 
			}

			PerformanceCounterHelper.EndTiming(performanceCounter);
			PerformanceCounterHelper.BeginTiming(performanceCounter, "UnloadUnusedAssets");

			yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(unloadScene);
			yield return Resources.UnloadUnusedAssets();

			PerformanceCounterHelper.EndTiming(performanceCounter);

			PerformanceCounterHelper.EndTiming(performanceCounter);		

			EnterLoadingAssets(sceneName);
		}
		
		private Dictionary<string, AdditiveSceneLoader> additiveSceneLoadersBySceneName;
		private AdditiveSceneLoader currentAdditiveSceneLoader;

		/// <summary>
		/// Starts whichever waiting loader the dictionary yields first and removes it. When none
		/// are left, clearing currentAdditiveSceneLoader lets the next LoadSceneAdditive start at
		/// once.
		/// </summary>
		private void LoadNextScene() {
			if(additiveSceneLoadersBySceneName.Count > 0) {
				var firstEntry = additiveSceneLoadersBySceneName.Keys.First();
				var nextLoader = additiveSceneLoadersBySceneName[firstEntry];

				additiveSceneLoadersBySceneName.Remove(firstEntry);
				currentAdditiveSceneLoader = nextLoader;
				StartCoroutine(nextLoader.BeginLoad());
			}
			else {
				currentAdditiveSceneLoader = null;
			}
		}

		/// <summary>
		/// Handle returned by the create and load methods; state starts at Loading, the enum's
		/// first value.
		/// </summary>
		private class Scene : ManagedObject<SceneManager>, IScene, ISceneLoadHandle, IHandle {
			public UnityEngine.SceneManagement.Scene unityScene;
			public State state;
			public Action cancelAction;

			public string Name {
				get {
					return unityScene.name;
				}
			}

			public GameObject[] RootGameObjectList {
				get {
					return unityScene.GetRootGameObjects();
				}
			}

			public void TransferRootGameObjects(params GameObject[] rootGameObjectList) {
				foreach(GameObject rootGameObject in rootGameObjectList) {
					UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(rootGameObject, unityScene);
				}
			}

			public GameObject CreateGameObject() {
				return CreateGameObject("Game Object");
			}

			public GameObject CreateGameObject(string name) {
				GameObject gameObject = new GameObject(name);
				TransferRootGameObjects(new GameObject[] { gameObject });
				return gameObject;
			}

			/// <summary>
			/// Acts only while Loading: it marks the handle Cancelled and runs the stored cancel
			/// action once, which for additive loads also starts the next queued loader.
			/// </summary>
			public bool Cancel() {
				if(state == State.Loading) {
					state = State.Cancelled;
					if(cancelAction != null) {
						cancelAction();
						cancelAction = null;
					}
					return true;
				}
				return false;
			}

			/// <summary>
			/// Does nothing unless the state is Loaded; after unloading, the handle is released
			/// from the manager.
			/// </summary>
			public void Unload(bool destroyGameObjects = false) {
				if(state == State.Loaded) {
					UnloadInternal(destroyGameObjects);
					Manager.ReleaseManagedObject(this);
				}
			}

			/// <summary>
			/// Every root is deactivated before any is destroyed. The Unity unload is started by
			/// name and not awaited, and the state becomes Unloaded at once, so a second call does
			/// nothing.
			/// </summary>
			public void UnloadInternal(bool destroyGameObjects) {
				if(state == State.Loaded) {
					if(destroyGameObjects) {
						foreach(var rootGameObject in RootGameObjectList) {
							rootGameObject.SetActive(false);
						}

						foreach(var rootGameObject in RootGameObjectList) {
							GameObject.DestroyImmediate(rootGameObject);
						}
					}

					UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(unityScene.name);
					state = State.Unloaded;
				}
			}

			public void Persist() {
				Manager.PersistManagedObject(this);
			}

			private HashSet<GameObject> disabledRootGameObject = new HashSet<GameObject>();
			private bool isActive = true;
			/// <summary>
			/// Only roots that were active at deactivation are recorded and re-enabled later, so
			/// objects already disabled stay off. Recorded objects destroyed in the meantime
			/// compare equal to null and are skipped.
			/// </summary>
			public void SetActive(bool active) {
				if(active != isActive) {
					isActive = active;

					if(isActive) {
						foreach(var gameObject in disabledRootGameObject) {
							if(gameObject != null) {
								gameObject.SetActive(true);
							}
						}
						disabledRootGameObject.Clear();
					}
					else {
						foreach(var gameObject in RootGameObjectList) {
							if(gameObject.activeSelf) {
								disabledRootGameObject.Add(gameObject);
								gameObject.SetActive(false);
							}
						}
					}
				}
			}

			/// <summary>
			/// A Loaded scene is queued on the manager's unload list instead of being unloaded
			/// here; ProcessUnloadSceneList unloads it later.
			/// </summary>
			public override void OnShutdown() {
				Cancel();
				if(state == State.Loaded) {
					Manager.unloadSceneList.Add(this);
				}
				base.OnShutdown();
			}

			public override string ToString() {
				return "[Scene: name=" + unityScene.name + ", state=" + state + "]";
			}

			public enum State {
				Loading, 
				Loaded,
				Unloaded,
				Cancelled,
				Failed
			}
		}

		/// <summary>
		/// Both callbacks are wrapped so that finishing or cancelling the running load starts the
		/// next, and cancelling a waiting load takes it out of the queue. The
		/// load starts now if no loader is running; otherwise it waits under its scene name, and
		/// Dictionary.Add throws if that name is already waiting. completionAction receives null on
		/// failure.
		/// </summary>
		public ISceneLoadHandle LoadSceneAdditive(string sceneName, Action<IScene> completionAction = null, Action cancelAction = null) {
			Action<IScene> onCompleteAction = (IScene sceneLoaded) => {
				if(completionAction != null) {
					completionAction(sceneLoaded);
				}
				LoadNextScene();
			};

			AdditiveSceneLoader loader = null;
			Action onCancelAction = () => {
				if(cancelAction != null) {
					cancelAction();
				}
				if(currentAdditiveSceneLoader == loader) {
					LoadNextScene();
				}
				else {
					additiveSceneLoadersBySceneName.Remove(sceneName);
				}
			};

			Scene scene = CreateManagedObject<SceneManager, Scene>();
			loader = new AdditiveSceneLoader(this, sceneName, scene, onCompleteAction, onCancelAction);

			loadingSceneMap.Add(sceneName);

			if(currentAdditiveSceneLoader == null) {
				currentAdditiveSceneLoader = loader;
				StartCoroutine(loader.BeginLoad());
			}
			else {
				additiveSceneLoadersBySceneName.Add(sceneName, loader);
			}

			return scene;
		}

		private class AdditiveSceneLoader {
			public readonly string sceneName;
			public readonly Scene scene;

			private readonly SceneManager Manager;
			private readonly Action<IScene> completionAction;

			public AdditiveSceneLoader(SceneManager sceneManager, string sceneName, Scene scene, Action<IScene> completionAction, Action cancelAction) {
				Manager = sceneManager;
				this.sceneName = sceneName;
				this.scene = scene;
				this.scene.cancelAction = cancelAction;
				this.completionAction = completionAction;
			}

			public IEnumerator BeginLoad() {
				var performanceCounter = PerformanceCounterHelper.BeginTiming("AdditiveSceneLoader(" + sceneName + ")");

				AsyncOperation loadingSceneOperation = null;
				if(!string.IsNullOrEmpty(sceneName)) {
					loadingSceneOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
				}

				if(loadingSceneOperation == null) {
					yield return null;
				}
				else {
					PerformanceCounterHelper.BeginTiming(performanceCounter, "loadingSceneOperation");

					yield return loadingSceneOperation;

					PerformanceCounterHelper.EndTiming(performanceCounter);

					// A cancellation is checked only here, after Unity finishes loading, and the
					// scene is then unloaded again. Cancel has already run the cancel callback, so
					// the next loader may start during this unload.
					var loadedScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
					if(loadedScene.IsValid()) {
						if(scene.state == Scene.State.Cancelled) {
							PerformanceCounterHelper.BeginTiming(performanceCounter, "UnloadSceneDueToCancel");

							yield return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(loadedScene);

							PerformanceCounterHelper.EndTiming(performanceCounter);
						}
						else {
							PerformanceCounterHelper.BeginTiming(performanceCounter, "CompletionAction");

							// The caller's completion runs, and starts the next loader, before
							// SceneLoadedNotification is sent.
							scene.unityScene = loadedScene;
							scene.state = Scene.State.Loaded;
							scene.cancelAction = null;
							if(completionAction != null) {
								completionAction(scene);
							}
							Manager.Trigger(new SceneLoadedNotification(scene));

							PerformanceCounterHelper.EndTiming(performanceCounter);
						}

						PerformanceCounterHelper.EndTiming(performanceCounter);
						yield break;
					}
				}

				// A load that Unity did not start, or an invalid scene, that was not cancelled
				// counts as a failed load and reports null to the completion callback.
				if(scene.state != Scene.State.Cancelled) {
					scene.state = Scene.State.Failed;
					if(completionAction != null) {
						completionAction(null);
					}
					scene.cancelAction = null;
				}

				PerformanceCounterHelper.EndTiming(performanceCounter);
			}
		}
	}
}
