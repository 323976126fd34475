/*
 * Owns every loaded UI panel and the input and occlusion state they share. Load blocks input while
 * a panel scene loads, then wraps the scene's UiPanel in a Panel, records it under its name in two
 * dictionaries and triggers an Opened notification; shutting a panel down removes those entries
 * and triggers Closed. Input blocking is reference counted through InputBlocker handles: the first
 * handle switches off the raycasters of every registered panel, and disposing the last switches
 * them back on. Each late update unions the panels' occluded areas and notifies when full-screen
 * occlusion starts or stops. List helpers clone and remove data storage nodes inside a panel's
 * asset.
 */
using DebugLogging;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Linq;

namespace DallaVo.Ui
{
	public abstract class UiManager : Manager, IInputHandlerManager
	{
		#region Subtypes

		/// <summary>
		/// Handle for one reference to the manager's input block. Creating it increments
		/// blockInputReferenceCount and disposing it decrements the count; only the 0 to 1 and 1 to
		/// 0 transitions call BlockInput, so with two live handles input stays blocked until both
		/// are disposed.
		/// </summary>
		public class InputBlocker : IDisposable
		{
			private readonly UiManager Manager;
			private bool disposed;

			public InputBlocker(UiManager camera)
			{
				Manager = camera;

				// The post-increment compares the old count, so only the first outstanding handle
				// switches blocking on.
				if (Manager.blockInputReferenceCount++ == 0)
				{
					Manager.BlockInput(true);
				}
			}

			public void Dispose()
			{
				// A second Dispose throws instead of decrementing again, which would unbalance the
				// shared count.
				if (disposed)
				{
					throw new InvalidOperationException("DisableHandle has already been disposed");
				}

				if (--Manager.blockInputReferenceCount == 0)
				{
					Manager.BlockInput(false);
				}

				disposed = true;
				Manager.InputBlockerDisposed(this);
			}
		}

		/// <summary>
		/// Runtime wrapper for one loaded UI scene and its data storage. UiManager.Load assigns the
		/// occluder, raycaster and canvas lists right after construction, so the members that
		/// iterate them depend on that step having run.
		/// </summary>
		public class Panel : ManagedObject<UiManager>
		{
			#region Variables

			public readonly SceneManager.IScene Scene;
			public readonly UiDataStorage Data;
			public Occluder[] occluderList;
			public IEnumerable<GraphicRaycaster> raycasterList;
			public UnityEngine.UI.GraphicRaycaster[] legacyRaycasterList;
			public Canvas[] canvasList;
			public bool persistent;

			public string Name
			{
				get
				{
					return Scene.Name;
				}
			}

			/// <summary>
			/// True when at least one canvas renders in a mode other than screen-space overlay; an
			/// empty canvas list gives false.
			/// </summary>
			public bool HasCameraCanvas
			{
				get
				{
					foreach (Canvas canvas in canvasList)
					{
						if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
						{
							return true;
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Coroutines started through DelayedAction, kept so OnShutdown can stop any that are
			/// still waiting.
			/// </summary>
			public HashSet<Coroutine> delayedActionSet = new HashSet<Coroutine>();
			/// <summary>
			/// Blockers owned by pending DelayedActionBlocked calls; each is removed just before
			/// its action runs, so whatever is left at shutdown has not been disposed yet.
			/// </summary>
			private HashSet<IDisposable> delayedBlockerSet = new HashSet<IDisposable>();
			#endregion

			#region Constructable

			public Panel(SceneManager.IScene uiScene, UiDataStorage uiData)
			{
				Scene = uiScene;
				Data = uiData;
			}

			public void UnloadScene()
			{
				Scene.Unload(true);
			}

			public void SceneSetActive(bool active)
			{
				Scene.SetActive(active);
			}

			/// <summary>
			/// Stops pending delayed actions before disposing their blockers, so a stopped
			/// coroutine cannot dispose a blocker a second time. It then unregisters the panel from
			/// the manager and shuts down and unloads its data.
			/// </summary>
			public override void OnShutdown()
			{
				foreach (Coroutine coroutine in delayedActionSet)
				{
					Manager.StopCoroutine(coroutine);
				}

				foreach (IDisposable blocker in delayedBlockerSet)
				{
					blocker.Dispose();
				}

				delayedBlockerSet.Clear();

				Manager.PanelClosed(this);

				Data.Shutdown();
				Data.Unload();

				base.OnShutdown();
			}

			public virtual void OnPause(bool paused)
			{

			}
			#endregion

			#region Methods

			/// <summary>
			/// Blocks input on all panels for the length of the delay. The blocker is released only
			/// after the action runs, so input is still blocked while the action executes.
			/// </summary>
			protected void DelayedActionBlocked(float delay, Action action)
			{
				IDisposable blocker = Manager.BlockInput();
				delayedBlockerSet.Add(blocker);

				DelayedAction(delay, () =>
				{
					delayedBlockerSet.Remove(blocker);
					action();
					blocker.Dispose();
				});
			}

			protected void DelayedAction(float delay, Action action)
			{
				delayedActionSet.Add(Manager.StartCoroutine(WaitForDelayedAction(delay, action)));
			}

			/// <summary>
			/// Counts the delay down by the manager's DeltaTime once per frame. For example, a
			/// delay of 0.1 with frames of 0.05 goes 0.1, 0.05, 0, so the action runs two frames
			/// after the start. A delay of zero or less runs the action at once, before
			/// StartCoroutine returns.
			/// </summary>
			private IEnumerator WaitForDelayedAction(float delay, Action action)
			{
				while (delay > 0.0f)
				{
					delay -= Manager.DeltaTime;
					yield return null;
				}

				action();
			}

			/// <summary>
			/// Called for each panel by UiManager.BlockInput, and directly by Load on a newly
			/// created panel.
			/// </summary>
			public void BlockInput(bool blocked)
			{
				foreach (UnityEngine.UI.GraphicRaycaster graphicRaycaster in legacyRaycasterList)
				{
					graphicRaycaster.enabled = !blocked;
				}

				foreach (DallaVo.Ui.GraphicRaycaster graphicRaycaster in raycasterList)
				{
					graphicRaycaster.enabled = !blocked;
				}
			}

			/// <summary>
			/// With several matching nodes an identifier is required, and the first node whose
			/// identifier matches is returned, or null if none does. A single node is returned
			/// whatever identifier is passed, and no nodes gives null. The exception message lists
			/// each node as TypeName[identifier].
			/// </summary>
			public TPanelData GetPanelData<TPanelData>(string identifer = null) where TPanelData : UiDataStorageNodePanel
			{
				List<TPanelData> dataList = Data.GetDataStorage<TPanelData>();
				if (dataList.Count > 1)
				{
					if (string.IsNullOrEmpty(identifer))
					{
						var types = dataList.ConvertAll(item => item.GetType().Name + "[" + item.identifier + "]").ToArray();
						throw new ArgumentException("There are two configs in the data and no identifier was specified: " + string.Join(", ", types));
					}

					return dataList.Find(item => item.identifier == identifer);
				}
				else if (dataList.Count == 1)
				{
					return dataList[0];
				}

				return null;
			}

			/// <summary>
			/// Returns the first node in the asset's storage that is a TNode with the given
			/// identifier. A null or empty customIdentifier accepts any such node; otherwise
			/// customIdentifier must match as well. Returns null when nothing matches.
			/// </summary>
			public TNode FindDataStorageNode<TNode>(string identifier, string customIdentifier) where TNode : UiDataStorageNode
			{
				List<UiDataStorageNode> nodeList = Data.UiAsset.UiDataStorage;
				foreach (UiDataStorageNode node in nodeList)
				{
					if (node is TNode && node.identifier == identifier)
					{
						if (string.IsNullOrEmpty(customIdentifier) || node.customIdentifier == customIdentifier)
						{
							return (TNode)node;
						}
					}
				}

				return null;
			}

			/// <summary>
			/// Uses the same matching as FindDataStorageNode without the customIdentifier filter
			/// and returns every match in storage order; the list is empty when nothing matches.
			/// </summary>
			public List<TNode> FindDataStorageNodeList<TNode>(string identifier) where TNode : UiDataStorageNode
			{
				List<UiDataStorageNode> nodeList = Data.UiAsset.UiDataStorage;

				List<TNode> resultList = new List<TNode>();
				foreach (UiDataStorageNode node in nodeList)
				{
					if (node is TNode && node.identifier == identifier)
					{
						resultList.Add((TNode)node);
					}
				}

				return resultList;
			}

			/// <summary>
			/// All raycasters append into one shared list, so the result is true if any of them
			/// hits something at the position.
			/// </summary>
			public bool IsTouchOver(Vector2 position)
			{
				List<RaycastResult> resultList = new List<RaycastResult>();

				foreach (GraphicRaycaster graphicRaycaster in raycasterList)
				{
					graphicRaycaster.Raycast(position, Manager.uiEventSystem, resultList);
				}

				return resultList.Count > 0;
			}

			/// <summary>
			/// Merges the areas of every occluder that reports one: the first is normalised with
			/// NonInverted and later ones are joined with Union. Returns false and a default Rect
			/// when no occluder reports an area.
			/// </summary>
			public bool GetOcclusionArea(out Rect area)
			{
				bool areaSet = false;

				area = default(Rect);
				foreach (Occluder occluder in occluderList)
				{
					Rect occludedArea;
					if (occluder.GetOccludedArea(out occludedArea))
					{
						if (areaSet)
						{
							area = area.Union(occludedArea);
						}
						else
						{
							area = occludedArea.NonInverted();
						}

						areaSet = true;
					}
				}

				return areaSet;
			}
			#endregion
		}
		#endregion

		#region Variables
		[DebugLogging.Category]
		public static readonly string LogCategory = typeof(UiManager).FullName;

		/// <summary>
		/// Number of live InputBlocker handles; input is blocked while it is above zero.
		/// </summary>
		private int blockInputReferenceCount;
		private EventSystem uiEventSystem;

		public AssetManagement.AssetManager AssetManager { get; private set; }
		public Cache.CacheManager CacheManager { get; private set; }
		public bool InputBlocked { get; private set; }
		public StandaloneInputModuleExtended InputModule { get; private set; }
		public Localisation.ILocalisationConverter LocalisationConverter { get; protected set; }
		public Material GreyscaleMaterial { get; private set; }

		/// <summary>
		/// Becomes true once LoadDefaultAssets has delivered the greyscale material.
		/// </summary>
		public virtual bool Ready
		{
			get
			{
				return GreyscaleMaterial != null;
			}
		}

		/// <summary>
		/// Suffixes for ShortValue, indexed by the number of three-digit groups after the leading
		/// digits, minus one: K for one group, M for two, and so on.
		/// </summary>
		private static readonly string[] StringSuffixes = new string[]
		{
			"K",
			"M",
			"B",
			"T",
			"AA",
			"BB",
			"CC",
			"DD",
			"EE",
			"FF",
			"GG",
			"HH",
			"II",
			"JJ",
			"KK",
			"LL",
			"MM",
			"NN",
			"OO",
			"PP",
			"QQ",
			"RR"
		};

		/// <summary>
		/// Kept in step with panelNameDictionary: Load adds to both and PanelClosed removes from
		/// both.
		/// </summary>
		protected Dictionary<string, Panel> namePanelDictionary;
		private Dictionary<Panel, string> panelNameDictionary;
		/// <summary>
		/// Secondary data storage assets shared between panels; set membership means each is
		/// initialised once and shut down once.
		/// </summary>
		private HashSet<UiDataStorageAsset> sharedAssetMap;

		public float timeScale = 1.0f;
		/// <summary>
		/// Frame time used by Panel delayed actions. It is unscaled, so Time.timeScale does not
		/// affect it; only the timeScale field here does.
		/// </summary>
		public float DeltaTime { get { return Helper.TimeHelper.CappedUnscaledDeltaTime * timeScale; } }

		public bool HasCameraCanvas
		{
			get
			{
				foreach (Panel panel in namePanelDictionary.Values)
				{
					if (panel.HasCameraCanvas)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsScreenOccluded { get; private set; }

		/// <summary>
		/// True only when some panel occludes an area and that combined area overlaps the
		/// rectangle.
		/// </summary>
		public bool IsRectangleOccluded(Rect rectangle)
		{
			Rect area;
			return GetOcclusionArea(out area) && area.Overlaps(rectangle);
		}

		private int singleTouchFrame;
		/// <summary>
		/// Grants the single touch to the first caller in a frame; later callers in the same frame
		/// get false until Time.frameCount changes.
		/// </summary>
		public bool AcquireSingleTouch()
		{
			if (Time.frameCount != singleTouchFrame)
			{
				singleTouchFrame = Time.frameCount;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Applies the same merge as Panel.GetOcclusionArea one level up, unioning the per-panel
		/// areas into one area.
		/// </summary>
		public bool GetOcclusionArea(out Rect area)
		{
			bool areaSet = false;

			area = default(Rect);
			foreach (Panel panel in namePanelDictionary.Values)
			{
				Rect occludedArea;
				if (panel.GetOcclusionArea(out occludedArea))
				{
					if (areaSet)
					{
						area = area.Union(occludedArea);
					}
					else
					{
						area = occludedArea.NonInverted();
					}

					areaSet = true;
				}
			}

			return areaSet;
		}

		#endregion

		#region Overrides
		protected override void OnDeactivate()
		{
			// Iterates a copy because assets are removed from the set inside the loop. Persistent
			// shared assets survive deactivation.
			foreach (UiDataStorageAsset asset in new List<UiDataStorageAsset>(sharedAssetMap))
			{
				if (!asset.Persistent)
				{
					asset.Shutdown();
					asset.Unload();
					sharedAssetMap.Remove(asset);
				}
			}

			base.OnDeactivate();
		}

		public override void Awake()
		{
			base.Awake();

			namePanelDictionary = new Dictionary<string, Panel>();
			panelNameDictionary = new Dictionary<Panel, string>();
			sharedAssetMap = new HashSet<UiDataStorageAsset>();
		}

		protected override void OnInitialise()
		{
			base.OnInitialise();

			// The greyscale material and panel scenes are loaded through AssetManager, so it must
			// be acquired before LoadDefaultAssets or Load is called.
			AssetManager = Initialiser.AcquireManager<AssetManagement.AssetManager>();
			CacheManager = Initialiser.AcquireManager<Cache.CacheManager>();

			if (uiEventSystem == null)
			{
				// One event system serves all UI and is kept across scene loads; Load destroys the
				// event system each panel scene brings with it, so only this one remains.
				GameObject uiEventSystemObject = new GameObject("UiManagerEventSystem");
				DontDestroyOnLoad(uiEventSystemObject);

				uiEventSystem = uiEventSystemObject.AddComponent<EventSystem>();
				InputModule = uiEventSystemObject.AddComponent<StandaloneInputModuleExtended>();
			}

			// The late update drives the occlusion change notifications.
			RegisterForUpdate(Execution.UpdateType.LateUpdate);
		}

		public virtual void LoadDefaultAssets()
		{
			DefaultAsynchronousOperation<Material> loadOperation = new DefaultAsynchronousOperation<Material>(
				(material) =>
				{
					GreyscaleMaterial = material;
				});
			// Ready stays false until this load completes and the callback stores the material.
			AssetManager.LoadAsset<Material>("material_ui_defaultgreyscale", loadOperation, null, null, true);
		}

		protected override void OnShutdown()
		{
			UnregisterForUpdate(Execution.UpdateType.LateUpdate);

			// Unlike OnDeactivate, this releases persistent shared assets too.
			foreach (UiDataStorageAsset asset in sharedAssetMap)
			{
				asset.Shutdown();
				asset.Unload();
			}

			sharedAssetMap.Clear();

			// Only panels loaded with persistLoadedScene are unloaded here; Load marked their
			// scenes to persist.
			foreach (Panel panel in namePanelDictionary.Values)
			{
				if (panel.persistent)
				{
					panel.UnloadScene();
				}
			}

			Hierarchy.HierarchyHelper.Destroy(uiEventSystem.gameObject);

			base.OnShutdown();
		}

		protected override void OnPause(bool paused)
		{
			base.OnPause(paused);

			foreach (Panel panel in namePanelDictionary.Values)
			{
				panel.OnPause(paused);
			}
		}

		public override Execution.UpdateState OnLateUpdate()
		{
			// The whole screen as a rectangle. The screen counts as occluded if the combined panel
			// area overlaps it at all, not only if it covers it.
			Rect rectangle = new Rect(0, 0, Screen.width, Screen.height);
			bool wasOccluded = IsScreenOccluded;
			bool isOccluded = IsRectangleOccluded(rectangle);
			// Notifications fire only when the state changes, not on every frame it holds.
			if (wasOccluded != isOccluded)
			{
				if (isOccluded)
				{
					NotificationManagement.INotification notification = new ScreenHasBecomeOccludedByUiNotification();
					Trigger(notification);
				}
				else
				{
					NotificationManagement.INotification notification = new ScreenHasStoppedBeingOccludedByUiNotification();
					Trigger(notification);
				}

				IsScreenOccluded = isOccluded;
			}

			return Execution.UpdateState.Updating;
		}

		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		public void EditorCloneAsset(SceneManager.IScene scene, UiDataStorage data)
		{

		}
		#endregion

		#region Input
		public bool IsHandlingInput()
		{
			// Blocked input counts as handled, so callers also ignore input while a panel is
			// loading or a blocked delayed action is pending.
			return InputBlocked || uiEventSystem.IsPointerOverGameObject();
		}

		public bool IsHandlingInput(int pointerId)
		{
			return InputBlocked || uiEventSystem.IsPointerOverGameObject(pointerId);
		}

		/// <summary>
		/// Dispose the returned handle exactly once; disposing it twice throws.
		/// </summary>
		public IDisposable BlockInput()
		{
			return new InputBlocker(this);
		}

		private void InputBlockerDisposed(InputBlocker handle)
		{
			
		}

		/// <summary>
		/// Applies only to panels registered at the moment of the call; Load blocks a panel added
		/// while input is blocked by itself.
		/// </summary>
		private void BlockInput(bool blocked)
		{
			foreach (Panel panel in namePanelDictionary.Values)
			{
				panel.BlockInput(blocked);
			}

			InputBlocked = blocked;
		}
		#endregion

		#region Lists
		/// <summary>
		/// Every CloneListElement overload ends in the private one. The ref overloads let several
		/// clones share one ReferenceMap, while the others start a fresh map per clone. Overloads
		/// without a type use the runtime type of list.element.
		/// </summary>
		public TElement CloneListElement<TElement>(Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false) where TElement : UiDataStorageNode
		{
			return (TElement)CloneListElement(typeof(TElement), panel, list, customIdentifier, disabled);
		}

		public TElement CloneListElement<TElement>(ref UiDataStorageNode.ReferenceMap referenceMap, Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false) where TElement : UiDataStorageNode
		{
			return (TElement)CloneListElement(ref referenceMap, typeof(TElement), panel, list, customIdentifier, disabled);
		}

		public UiDataStorageNode CloneListElement(Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false)
		{
			UiDataStorageNode element = list.element;
			return CloneListElement(element.GetType(), panel, list, customIdentifier, disabled);
		}

		public UiDataStorageNode CloneListElement(ref UiDataStorageNode.ReferenceMap referenceMap, Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false)
		{
			UiDataStorageNode element = list.element;
			return CloneListElement(ref referenceMap, element.GetType(), panel, list, customIdentifier, disabled);
		}

		public UiDataStorageNode CloneListElement(Type elementType, Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false)
		{
			UiDataStorageNode.ReferenceMap referenceMap = new UiDataStorageNode.ReferenceMap();
			return CloneListElement(ref referenceMap, elementType, panel, list, customIdentifier, disabled);
		}

		/// <summary>
		/// Adds a copy of the list's template element to the panel's asset, records the
		/// template-to-clone pair, appends the clone to the list (disabled if requested), then
		/// calls RemapReferences with the map. The pair is recorded before the remap so that the
		/// remap can see it.
		/// </summary>
		private UiDataStorageNode CloneListElement(ref UiDataStorageNode.ReferenceMap referenceMap, Type elementType, Panel panel, UiDataStorageNodeList list, string customIdentifier = null, bool disabled = false)
		{
			UiDataStorageAsset panelData = panel.Data.UiAsset;
			UiDataStorageNode element = list.element;
			UiDataStorageNode clone = panelData.AddNode(ref referenceMap, elementType, element, customIdentifier);
			referenceMap.AddMapping(element, clone);

			list.AddNode(clone, disabled);
			clone.RemapReferences(referenceMap);

			return clone;
		}

		public void RemoveListElement<TElement>(Panel panel, UiDataStorageNodeList list, TElement node) where TElement : UiDataStorageNode
		{
			RemoveListElement(typeof(TElement), panel, list, node);
		}

		public void RemoveListElement(Panel panel, UiDataStorageNodeList list, UiDataStorageNode node)
		{
			RemoveListElement(node.GetType(), panel, list, node);
		}

		/// <summary>
		/// Detaches the node from the list first, then removes it from the panel's asset under
		/// elementType. The generic overload passes TElement and the untyped one passes the node's
		/// runtime type.
		/// </summary>
		public void RemoveListElement(Type elementType, Panel panel, UiDataStorageNodeList list, UiDataStorageNode node)
		{
			UiDataStorageAsset panelData = panel.Data.UiAsset;

			list.RemoveNode(node);
			panelData.RemoveNode(elementType, node);
		}
		#endregion

		#region Panels
		/// <summary>
		/// Releases the panel from management before unloading its scene.
		/// </summary>
		public virtual void Close(Panel panel)
		{
			ReleaseManagedObject(panel);
			panel.UnloadScene();
		}

		/// <summary>
		/// Appended to panelName to form the scene asset name in Load; panels stay keyed by the
		/// bare name.
		/// </summary>
		protected virtual string PanelSuffix
		{
			get
			{
				return string.Empty;
			}
		}

		public void SetActive(Panel panel, bool active)
		{
			panel.SceneSetActive(active);
		}

		/// <summary>
		/// Throws KeyNotFoundException when no panel is loaded under that name.
		/// </summary>
		public Panel GetPanelByName(string name)
		{
			return namePanelDictionary[name];
		}

		/// <summary>
		/// Called from Panel.OnShutdown; uses the reverse dictionary to find the name the panel was
		/// loaded under.
		/// </summary>
		private void PanelClosed(Panel panel)
		{
			string name = panelNameDictionary[panel];
			panelNameDictionary.Remove(panel);
			namePanelDictionary.Remove(name);

			// Call panel close notification
			Trigger(new NotificationUiPanel(panel, NotificationUiPanel.State.Closed));
		}
		#endregion

		#region Panel Loading
		/// <summary>
		/// Load attaches its handlers to the operation returned here and passes it to
		/// LoadAssetScene. The base returns the type's default value and does not use enable.
		/// </summary>
		protected virtual DefaultAsynchronousOperation<SceneManager.IScene> CreateUiLoadingOperation(bool enable)
		{
			return default(DefaultAsynchronousOperation<SceneManager.IScene>);
		}

		/// <summary>
		/// Input stays blocked from this call until one frame after the panel is handed to
		/// asynchronousOperation, or until the load is cancelled, throws or fails. On success the
		/// scene's UiPanel is wrapped in a TPanel whose constructor receives the scene and the
		/// primary data storage. Loading a name that is already registered makes Dictionary.Add
		/// throw.
		/// </summary>
		public AssetManagement.AssetManager.IHandle Load<TPanel>(string panelName, IAsynchronousOperation<TPanel> asynchronousOperation, AssetManagement.AssetManager.IHandle parentHandle = null, Action finaliseAction = null, bool persistLoadedScene = false, bool enable = true) where TPanel : Panel
		{
			DefaultAsynchronousOperation<SceneManager.IScene> sceneOperation = CreateUiLoadingOperation(enable);

			IDisposable inputBlocker = BlockInput();

			sceneOperation.completionAction += (scene) =>
				{
					UiPanel uiPanel = null;
					// Only root objects are searched, and the first UiPanel found is used.
					foreach (GameObject sceneObject in scene.RootGameObjectList)
					{
						uiPanel = sceneObject.GetComponent<UiPanel>();

						if (uiPanel != null)
						{
							break;
						}
					}

					if (uiPanel == null)
					{
						throw new InvalidOperationException("Could not find the UiPanel object in the scene: " + panelName);
					}

					UiDataStorage uiDataStorage = uiPanel.PrimaryDataStorage;
					if (uiDataStorage == null)
					{
						throw new InvalidOperationException("Panel's dataStorage field is null in the scene: " + panelName);
					}

					uiDataStorage.Initialise(this);

					EventSystem eventSystem = uiPanel.RemovableEventSystem;
					if (eventSystem == null)
					{
						throw new InvalidOperationException("Panel's eventSystem field is null in scene: " + panelName);
					}
					else
					{
						// The panel scene's own event system is always removed so that only the
						// manager's shared one stays active; a missing one is treated as an error.
						Hierarchy.HierarchyHelper.Destroy(eventSystem.gameObject);
					}

					// Reinitialise secondary storage
					UiDataStorage[] uiSecondaryDataStorageList = uiPanel.SecondaryDataStorage;
					if (uiSecondaryDataStorageList == null)
					{
						throw new InvalidOperationException("Panel's secondard data storage node list is null in scene: " + panelName);
					}

					foreach (UiDataStorage secondaryDataStorage in uiSecondaryDataStorageList)
					{
						// Add returns true only the first time an asset is seen, so a secondary
						// asset shared by several panels is initialised once.
						if (sharedAssetMap.Add(secondaryDataStorage.UiAsset))
						{
							// Initialise each ui asset once
							secondaryDataStorage.Initialise(this);
						}
					}

					// The order must match the Panel constructor: scene, then data storage.
					object[] parameters = { scene, uiDataStorage };
					TPanel panel = this.CreateManagedObject<UiManager, TPanel>(parameters);
					panel.occluderList = uiPanel.OccluderList;
					panel.legacyRaycasterList = uiPanel.LegacyRaycasterList;
					panel.raycasterList = uiPanel.RaycasterList;
					panel.canvasList = uiPanel.CanvasList;
					panel.persistent = persistLoadedScene;

					panelNameDictionary.Add(panel, panelName);
					namePanelDictionary.Add(panelName, panel);

					// The load's own blocker was counted before this panel existed, so the panel
					// must be blocked by hand. When the count later returns to zero, every
					// registered panel, this one included, is unblocked.
					panel.BlockInput(true);

					asynchronousOperation.OnComplete(panel);
					// Released one frame later rather than at once, so input stays off during the
					// frame in which the caller handles the new panel.
					StartCoroutine(DelayedDispose(inputBlocker));

					if (persistLoadedScene)
					{
						PersistManagedObject(panel);
						scene.Persist();
					}

					// Call panel open notification
					Trigger(new NotificationUiPanel(panel, NotificationUiPanel.State.Opened));
				};

			// Each failure path releases the blocker straight away, since no panel was created.
			sceneOperation.cancelAction += () =>
				{
					asynchronousOperation.OnCancel();
					inputBlocker.Dispose();
				};
			sceneOperation.exceptionAction += (exception) =>
				{
					asynchronousOperation.OnException(exception);
					inputBlocker.Dispose();
				};
			sceneOperation.failedAction += (error) =>
				{
					asynchronousOperation.OnFailed(error);
					inputBlocker.Dispose();
				};

			return AssetManager.LoadAssetScene(panelName + PanelSuffix, sceneOperation, parentHandle, finaliseAction, persistLoadedScene);
		}

		private IEnumerator DelayedDispose(IDisposable disposable)
		{
			yield return null;
			disposable.Dispose();
		}
		#endregion

		#region Number Representation
		/// <summary>
		/// Formats a value with at most three significant digits plus a suffix. It rounds to a
		/// whole number, and results of four characters or fewer are returned unchanged, so 9999
		/// stays 9999. The loop counts three-digit groups after the first digit. For example,
		/// 1234567 has two groups and one leading digit, giving 1.23M; 12345 gives 12.3K; 123456
		/// gives 123K with no point.
		/// </summary>
		public string ShortValue(double value)
		{
			string str = value.ToString("0");
			if (str.Length <= 4)
			{
				return str;
			}

			int count = 0;
			int charCount = 0;
			int leftover = 3;
			for (int index = str.Length - 1; index > 0; --index)
			{
				++count;
				--leftover;
				if (count == 3)
				{
					count = 0;
					++charCount;
					leftover = 3;
				}
			}

			// Turns the count of digits left over in the unfinished group into the number of
			// leading digits, 1 to 3, which is where the decimal point goes.
			leftover = 4 - leftover;
			str = str.Substring(0, 3);

			if (leftover < 3)
			{
				str = str.Insert(leftover, ".");
			}

			str = str.Insert(str.Length, StringSuffixes[charCount - 1]);
			return str;
		}
		#endregion
	}
}
