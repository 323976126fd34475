/*
 * Creates, places and destroys scene objects, and keeps the one persistent root. Objects made
 * without an explicit parent go under a root object named "Game Objects" in the active scene,
 * which is found by name or made on first use. Every Instantiate overload clones a prefab and
 * parents it, then runs the optional post-instantiation callback before calling Setup on each
 * notification behaviour in the clone. The proxy overloads do the same, but first try a Setup or
 * Shutdown that also takes the proxy. The dallaVoRoot property builds the root on demand and
 * marks it to survive scene loads.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;

using DallaVo.UnityWrapper;

namespace DallaVo.Hierarchy
{
	public static class HierarchyHelper
	{
		/// <summary>
		/// Name of the per-scene root that parentless objects are grouped under; this helper only
		/// makes one when the active scene has none.
		/// </summary>
		private const string gameObjectsName = "Game Objects";

		/// <summary>
		/// Scans only the scene's root objects, so children with the same name never match. On
		/// several matches the first in GetRootGameObjects order wins, and gameObject is null when
		/// false is returned.
		/// </summary>
		static bool TryGetRootGameObject(
			Scene scene,
			string name,
			out GameObject gameObject)
		{
			foreach (GameObject anObject in
				scene.GetRootGameObjects())
			{
				if (anObject.name == name)
				{
					gameObject = anObject;
					return true;
				}
			}

			gameObject = null;
			return false;
		}

		/// <summary>
		/// Find-or-create. A new GameObject lands in the active scene, which is the scene
		/// AcquireRootTransformInCurrentScene always passes, so a later call finds it instead of
		/// making another.
		/// </summary>
		static GameObject AcquireRootGameObject(
			Scene scene,
			string name)
		{
			if (TryGetRootGameObject(
				scene,
				name,
				out GameObject gameObject))
			{
				return gameObject;
			}

			return new GameObject(name);
		}

		/// <summary>
		/// Every parentless creation path goes through here, so a scene's group root is made lazily
		/// when its first object is created.
		/// </summary>
		static Transform AcquireRootTransformInCurrentScene(
			string name)
		{
			return AcquireRootGameObject(
				UnityEngine.SceneManagement.SceneManager.GetActiveScene(),
				name)
				.transform;
		}

		/// <summary>
		/// Adding the DallaVoRoot component runs its Awake at once, which sets
		/// DallaVoRoot.Instance, so later reads take the early return. DontDestroyOnLoad keeps the
		/// root and its children, such as ManagerRoot, alive across scene loads.
		/// </summary>
		public static DallaVoRoot dallaVoRoot
		{
			get
			{
				DallaVoRoot instance = DallaVoRoot.Instance;
				if (instance == null)
				{
					GameObject dallaVoRootObject = new GameObject("DallaVo");
					instance = dallaVoRootObject.AddComponent<DallaVoRoot>();

					GameObject.DontDestroyOnLoad(dallaVoRootObject);
				}

				return instance;
			}
		}

		/// <summary>
		/// Returns the first TComponent on the root or an active descendant. When none is found it
		/// makes a child named after the type; for example, ManagerRoot yields a child called
		/// "ManagerRoot". GetComponentInChildren here skips inactive children, so only an active
		/// match is reused.
		/// </summary>
		public static TComponent GetChildOfDallaVoRoot<TComponent>()
			where TComponent : Component
		{
			Transform dallaVoRootTransform = dallaVoRoot.transform;
			TComponent component = dallaVoRootTransform.GetComponentInChildren<TComponent>();
			if (component == null)
			{
				return CreateGameObjectWithComponent<TComponent>(typeof(TComponent).Name, dallaVoRootTransform);
			}

			return component;
		}

		/// <summary>
		/// Parented under the active scene's "Game Objects" root.
		/// </summary>
		public static GameObject CreateGameObject(
			string name)
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);
			return CreateGameObject(name, transform);
		}

		public static GameObject CreateGameObject(
			string name,
			Vector3 position,
			Quaternion rotation)
		{
			GameObject gameObject = new GameObject(name);
			Transform transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = AcquireRootTransformInCurrentScene(gameObjectsName);
			return gameObject;
		}

		/// <summary>
		/// Assigning Transform.parent keeps the current world pose, so the object stays at the
		/// world origin and its local position becomes the inverse of the parent's offset. A null
		/// parent leaves it at the scene root.
		/// </summary>
		public static GameObject CreateGameObject(
			string name,
			Transform parent)
		{
			GameObject gameObject = new GameObject(name);
			gameObject.transform.parent = parent;
			return gameObject;
		}

		/// <summary>
		/// The pose is set before parenting, so position and rotation are world-space values that
		/// survive the reparent, and the local values are then derived from the parent.
		/// </summary>
		public static GameObject CreateGameObject(
			string name,
			Vector3 position,
			Quaternion rotation,
			Transform parent)
		{
			GameObject gameObject = new GameObject(name);
			Transform transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = parent;
			return gameObject;
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name)
			where TComponent : Component
		{
			return CreateGameObject(name).AddComponent<TComponent>();
		}

		/// <summary>
		/// The component is added before the pose is set, so its Awake, which runs during
		/// AddComponent on an active object, sees the origin pose and not the given one.
		/// </summary>
		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Vector3 position,
			Quaternion rotation)
			where TComponent : Component
		{
			GameObject gameObject = new GameObject(name);
			TComponent component = gameObject.AddComponent<TComponent>();

			Transform transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = AcquireRootTransformInCurrentScene(gameObjectsName);
			return component;
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Transform parent)
			where TComponent : Component
		{
			GameObject gameObject = new GameObject(name);
			TComponent component = gameObject.AddComponent<TComponent>();

			gameObject.transform.parent = parent;
			return component;
		}

		public static TComponent CreateGameObjectWithComponent<TComponent>(
			string name,
			Vector3 position,
			Quaternion rotation,
			Transform parent)
			where TComponent : Component
		{
			GameObject gameObject = new GameObject(name);
			TComponent component = gameObject.AddComponent<TComponent>();

			Transform transform = gameObject.transform;
			transform.position = position;
			transform.rotation = rotation;
			transform.parent = parent;
			return component;
		}

		/// <summary>
		/// Unity's overloaded null test also treats already-destroyed objects as null, so repeated
		/// calls do nothing. The destruction itself takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(
			GameObject gameObject)
		{
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		public static void Destroy(
			Component component)
		{
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
		}

		public static void Destroy(
			Material material)
		{
			if (material != null)
			{
				UnityEngine.Object.Destroy(material);
			}
		}

		/// <summary>
		/// Shared tail of the non-proxy Instantiate overloads. The callback runs first, so anything
		/// it adds below transform is present when the behaviour list is gathered.
		/// GetComponentsInChildren(true) includes inactive objects and the clone's own root, so
		/// hidden parts of a prefab are set up too.
		/// </summary>
		static void SetupBehaviours(
			IInitialiser initialiser,
			Transform transform,
			Action<Transform> onPostInstantiation)
		{
			onPostInstantiation?.Invoke(transform);

			foreach (BaseNotificationBehaviour notificationBehaviour in
				transform.GetComponentsInChildren<BaseNotificationBehaviour>(true))
			{
				notificationBehaviour.Setup(initialiser);
			}
		}

		/// <summary>
		/// The group root is looked up before cloning. The clone is then moved under it with
		/// Transform.parent, which keeps the prefab's world pose.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Action<Transform> onPostInstantiation = null)
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		/// <summary>
		/// Instantiate(prefab, parent) places the clone using the prefab's local pose relative to
		/// parent, unlike the position and rotation overloads, which take world values.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		/// <summary>
		/// The locator decides how the clone is created and placed; this method only adds the
		/// behaviour setup.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
		{
			GameObject instance = parent.InstantiateChild(prefab);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		/// <summary>
		/// The world position and rotation are applied at creation and kept when the clone is moved
		/// under the group root.
		/// </summary>
		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Action<Transform> onPostInstantiation = null)
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
			var instanceTransform = instance.transform;
			instanceTransform.parent = parent;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}


		public static GameObject Instantiate(
			IInitialiser initialiser,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
		{
			GameObject instance = parent.InstantiateChild(prefab, position, rotation);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		/// <summary>
		/// Cloning a component clones its whole GameObject and returns the matching component on
		/// the copy, so the Setup pass covers the full hierarchy.
		/// </summary>
		public static TComponent Instantiate<TComponent>(
			IInitialiser initialiser,
			TComponent prefab,
			Action<Transform> onPostInstantiation = null)
			where TComponent : Component
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			TComponent instance = UnityEngine.Object.Instantiate(prefab);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, instanceTransform, onPostInstantiation);
			return instance;
		}

		#region Proxy Support

		/// <summary>
		/// For each notification behaviour, a Setup taking the initialiser and the proxy is called
		/// by name through TypeHelper. When that raises MissingMethodException, the plain
		/// Setup(initialiser) is used instead. Any other exception propagates and leaves the
		/// remaining behaviours without setup.
		/// </summary>
		public static void SetupBehaviours<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			Transform transform,
			Action<Transform> onPostInstantiation)
			where TProxy : Pattern.IProxy
		{
			onPostInstantiation?.Invoke(transform);

			foreach (BaseNotificationBehaviour notificationBehaviour in
				transform.GetComponentsInChildren<BaseNotificationBehaviour>(true))
			{
				try
				{
					object[] arguments = new object[] { initialiser, proxy };
					Helper.TypeHelper.InvokeMethod(
						notificationBehaviour,
						"Setup",
						arguments);
				}
				catch (MissingMethodException)
				{
					notificationBehaviour.Setup(initialiser);
				}
			}
		}

		/// <summary>
		/// Mirror of the proxy setup for teardown: Shutdown with the proxy is tried first, and
		/// plain Shutdown() is the fallback. No Instantiate overload calls it, so callers run it
		/// themselves.
		/// </summary>
		public static void ShutdownBehaviours<TProxy>(
			Transform transform,
			TProxy proxy)
			where TProxy : Pattern.IProxy
		{
			foreach (BaseNotificationBehaviour notificationBehaviour in
				transform.GetComponentsInChildren<BaseNotificationBehaviour>(true))
			{
				try
				{
					object[] arguments = new object[] { proxy };
					Helper.TypeHelper.InvokeMethod(
						notificationBehaviour,
						"Shutdown",
						arguments);
				}
				catch (MissingMethodException)
				{
					notificationBehaviour.Shutdown();
				}
			}
		}

		/// <summary>
		/// Same flow as the non-proxy overload with matching parameters, except that behaviours go
		/// through the proxy-aware SetupBehaviours.
		/// </summary>
		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			GameObject instance = UnityEngine.Object.Instantiate(prefab);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, parent);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			GameObject instance = parent.InstantiateChild(prefab);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			Transform parent,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			GameObject instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
			var instanceTransform = instance.transform;
			instanceTransform.parent = parent;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static GameObject Instantiate<TProxy>(
			IInitialiser initialiser,
			TProxy proxy,
			GameObject prefab,
			Vector3 position,
			Quaternion rotation,
			IComponentLocator parent,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
		{
			GameObject instance = parent.InstantiateChild(prefab, position, rotation);
			var instanceTransform = instance.transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		public static TComponent Instantiate<TProxy, TComponent>(
			IInitialiser initialiser,
			TProxy proxy,
			TComponent prefab,
			Action<Transform> onPostInstantiation = null)
			where TProxy : Pattern.IProxy
			where TComponent : Component
		{
			Transform transform = AcquireRootTransformInCurrentScene(gameObjectsName);

			TComponent instance = UnityEngine.Object.Instantiate(prefab);
			var instanceTransform = instance.transform;
			instanceTransform.parent = transform;
			SetupBehaviours(initialiser, proxy, instanceTransform, onPostInstantiation);
			return instance;
		}

		#endregion // Proxy Support
	}
}
