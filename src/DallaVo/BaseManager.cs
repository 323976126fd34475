/*
 * Runs a game-wide manager through a lifecycle that an Activation object drives from outside. The
 * Initialiser is bound first, then the OnInitialise, OnRegister and OnActivate or OnDeactivate
 * hooks run, and finally OnShutdown, after which the manager is disabled and unbound. Helper
 * objects go into one of two ownership sets created in Awake: the ordinary set is disposed on
 * every deactivation and the persistent set only on shutdown. Application pause and quit events
 * become OnPause calls, and these fire only when the pause state changes. Configuration assets are
 * loaded from Resources under a path built from the manager's type name.
 */
using DallaVo.AssetManagement;
using DallaVo.Hierarchy;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DallaVo.Io.Path;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Base class for project managers.
    /// <para>Managers shouldn't be implemented with this base class, but instead further
    /// extended with DallaVo/Manager.
    /// </para>
    /// <para>DallaVo.Manager extends DallaVo.BaseManager by providing access to Manager
    /// specific messaging functionality.
    /// </para>
    /// </summary>
    /// <seealso cref="DallaVo.Manager"/>
    public abstract class BaseManager : UnityBehaviour, NotificationManagement.INotificationListener
    {
        /// <summary>
        /// Implementations receive the manager that the error belongs to and an action to run for
        /// recovery; the two overloads differ only by the extra title and confirm text.
        /// </summary>
        public interface IErrorHandler
        {
            void OnError(Manager manager, string message, Action recoveryAction);

            void OnError(Manager manager, string title, string message, string confirm, Action recoveryAction);
        }

        /// <summary>
        /// Carries the lifecycle calls into the manager. As a nested class it can set the manager's
        /// private activation field and the Initialiser's private setter, and it can call the
        /// protected hooks. Only one Activation can be bound to a manager at a time. After Complete
        /// every other method throws NullReferenceException because the manager reference has been
        /// cleared.
        /// </summary>
        public class Activation
        {
            private BaseManager manager;

            public Activation(BaseManager ownerManager)
            {
                manager = ownerManager;

                // A second Activation created before the first calls Complete is rejected here, so
                // the order must be: construct, make the lifecycle calls, then Complete.
                if (manager.activation != null)
                {
                    throw new InvalidOperationException("Manager is already being activated");
                }

                manager.activation = this;
            }

            public void Complete()
            {
                manager.activation = null;
                manager = null;
            }

            /// <summary>
            /// The Initialiser is bound before OnInitialise runs, so code in OnInitialise can
            /// already reach it and send notifications. With initial false the binding is replaced
            /// and OnInitialise does not run.
            /// </summary>
            public void InitialiseInitialiser(Initialiser ownerInitialiser, bool initial)
            {
                manager.Initialiser = ownerInitialiser;

                if (initial)
                {
                    manager.OnInitialise();
                }
            }

            public void RegisterInitialiser()
            {
                manager.OnRegister();
            }

            /// <summary>
            /// OnShutdown runs while the Initialiser is still bound, so Manager.OnShutdown and the
            /// persistent objects can still stop listening through the notification manager.
            /// Clearing it afterwards makes ValidateManager fail from then on.
            /// </summary>
            public void ShutdownInitialiser()
            {
                manager.OnShutdown();
                manager.enabled = false;
                manager.Initialiser = null;
            }

            public void ActivateInitialiser(bool firstActivation)
            {
                manager.OnActivate(firstActivation);
            }

            public void DeactivateInitialiser()
            {
                manager.OnDeactivate();
            }
        }

        #region Members

        /// <summary>
        /// Activation structure used to transfer initialisation and update bindings to the
        /// manager.
        /// </summary>
        private Activation activation;

        /// <summary>
        /// Objects managed by this manager that will be shut down with every
        /// manager deactivation.
        /// </summary>
        private HashSet<IManaged> managedObjectMap;

        /// <summary>
        /// Objects managed by this manager that will only be shut down on
        /// manager shutdown.
        /// </summary>
        private HashSet<IManaged> persistentManagedObjectMap;

        /// <summary>
        /// Last pause state passed to OnPause, starting false; used to drop repeated pause or
        /// resume events.
        /// </summary>
        private bool previousePauseState;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the filename of the asset.
        /// </summary>
        private string AssetFilename
        {
            get { return GetType().Name.ToLower(); }
        }

        /// <summary>
        /// Gets the path to the embedded asset.
        /// </summary>
        protected RelativePath AssetPath
        {
            // For TransitionManager this combines the ManagerAssets folder with the name
            // transitionmanager.
            get { return new RelativePath("ManagerAssets", AssetFilename); }
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; the cast drops the fractional part, so 1.9
        /// seconds reads as 1.
        /// </summary>
        public int EpochSeconds => (int)RealEpochSeconds;
        public double RealEpochSeconds { get { return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; } }
        #endregion

        #region Methods

        /// <summary>
        /// Loads an embedded asset. The asset name is derived from the manager's type name
        /// in lower case.
        /// E.g. TransitionManager would be searched for as an asset: transitionmanager
        /// </summary>
        /// <returns>The embedded asset.</returns>
        /// <typeparam name="TAsset">The type of asset to load.</typeparam>
        protected TAsset LoadAsset<TAsset>() where TAsset : ScriptableObject
        {
            // The relative path is turned into a string and passed to Resources.Load, which
            // returns null when no asset of type TAsset exists at that path.
            string assetFile = BasePath.Manipulator.GetAsString(AssetPath);
            return Resources.Load<TAsset>(assetFile);
        }

        /// <summary>
        /// Gets the initialiser.
        /// </summary>
        /// <value>The initialiser.</value>
        public Initialiser Initialiser { get; private set; }

        /// <summary>
        /// Validates that the manager is being used within its lifecycle. If this method is conditionally
        /// compiled out, this method will always succeed.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Validation failed</exception>
        [Conditional("ENABLE_VALIDATION")]
        protected void ValidateManager()
        {
            // Initialiser is null before the first InitialiseInitialiser call and after
            // ShutdownInitialiser.
            if (Initialiser == null)
            {
                throw new InvalidOperationException(
                    "Manager has been shut down and cannot be used at this point in time");
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Both ownership sets are created here, so registering or persisting an object before
            // Awake runs fails with a NullReferenceException.
            managedObjectMap = new HashSet<IManaged>();
            persistentManagedObjectMap = new HashSet<IManaged>();
        }

        protected virtual void OnInitialise()
        {
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnActivate(bool firstActivation)
        {
        }

        /// <summary>
        /// Overrides must call this base method; otherwise the non-persistent objects are neither
        /// disposed nor cleared and stay registered across activations.
        /// </summary>
        protected virtual void OnDeactivate()
        {
            foreach (IManaged managedObject in managedObjectMap)
            {
                managedObject.Dispose();
            }

            managedObjectMap.Clear();
        }

        /// <summary>
        /// Called when the manager is shut down.
        /// </summary>
        protected virtual void OnShutdown()
        {
            // Persistent objects are disposed first, then the executor collection returned by
            // GetAsynchronousExecutors.
            foreach (IManaged managedObject in persistentManagedObjectMap)
            {
                managedObject.Dispose();
            }

            persistentManagedObjectMap.Clear();

            GetAsynchronousExecutors().Dispose();
        }

        /// <summary>
        /// Creates a managed object of the specified type and registers it with this manager.
        /// </summary>
        /// <returns>The managed object.</returns>
        /// <typeparam name="TManager">The manager type.</typeparam>
        /// <typeparam name="TObject">The object type to create.</typeparam>
        /// <seealso cref="DallaVo.BaseManager.RegisterManagedObject{TManager,TObject}(TObject)"/>
        protected TObject CreateManagedObject<TManager, TObject>(params object[] arguments)
            where TManager : Manager
            where TObject : ManagedObject<TManager>
        {
            // Activator picks a public constructor that matches the argument types; if none
            // matches it throws MissingMethodException and nothing is registered.
            TObject pManagedObject = (TObject) Activator.CreateInstance(typeof(TObject), arguments);
            RegisterManagedObject<TManager, TObject>(pManagedObject);
            return pManagedObject;
        }

        /// <summary>
        /// A null object is ignored. Objects always start in the non-persistent set and move only
        /// through PersistManagedObject. The object is added to the set before its OnInitialise
        /// runs. The double cast through object is needed because C# does not convert this to a
        /// type parameter directly; it throws InvalidCastException at run time if this manager is
        /// not a TManager.
        /// </summary>
        private void RegisterManaged<TManager>(IManaged<TManager> @managed) where TManager : Manager
        {
            if (@managed != null)
            {
                managedObjectMap.Add(@managed);
                @managed.OnInitialise((TManager)(object)this);
            }
        }

        /// <summary>
        /// Registers the managed object of type <c>TObject</c>.
        /// </summary>
        /// <param name="managedObject">Managed object.</param>
        /// <typeparam name="TManager">The manager type.</typeparam>
        /// <typeparam name="TObject">The object type.</typeparam>
        protected void RegisterManagedObject<TManager, TObject>(TObject managedObject)
            where TManager : Manager
            where TObject : ManagedObject<TManager>
        {
            RegisterManaged<TManager>(managedObject);
        }

        protected void RegisterManagedBehaviour<TManager, TBehaviour>(TBehaviour managedBehaviour)
            where TManager : Manager
            where TBehaviour : ManagedBehaviour<TManager>
        {
            RegisterManaged<TManager>(managedBehaviour);
        }

        protected void RegisterManagedScriptableObject<TManager, TScriptableObject>(TScriptableObject managedScriptableObject)
            where TManager : Manager
            where TScriptableObject : ManagedScriptableObject<TManager>
        {
            RegisterManaged(managedScriptableObject);
        }

        /// <summary>
        /// Disposal comes before the ownership checks, so an object that neither set owns is still
        /// disposed before the exception is thrown.
        /// </summary>
        public void ReleaseManagedObject(IManaged managedObject)
        {
            managedObject.Dispose();
            bool removedManaged = managedObjectMap.Remove(managedObject);
            bool removedPersistent = persistentManagedObjectMap.Remove(managedObject);

            if (!(removedManaged || removedPersistent))
            {
                throw new InvalidOperationException("Object is not owned by this manager. Ensure " +
                                                    this.GetType().Name +
                                                    ".Create/RegisterManagedObject was called");
            }
            if (removedManaged && removedPersistent)
            {
                throw new InvalidOperationException("Managed object was both persistent and non-persistent");
            }
        }

        /// <summary>
        /// Moves an object from the non-persistent set to the persistent one so that it survives
        /// deactivations. The cases work out as follows. An object only in the normal set is moved.
        /// An object in neither set is added to the persistent set and then the exception is
        /// thrown. An object in both sets is removed from the normal set and then the exception is
        /// thrown. An object that is already only persistent is left unchanged and nothing is
        /// thrown.
        /// </summary>
        protected void PersistManagedObject(IManaged managedObject)
        {
            bool removedNormal = managedObjectMap.Remove(managedObject);
            bool addedPersistent = persistentManagedObjectMap.Add(managedObject);

            if (!removedNormal & addedPersistent)
            {
                throw new InvalidOperationException(
                    "Managed object cannot be found. Ensure that it is created with CreateManaged*Object()?");
            }
            if (removedNormal && !addedPersistent)
            {
                throw new InvalidOperationException("Managed object was both persistent and non-persistent");
            }
        }

        public virtual void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
        }

        /// <summary>
        /// Refreshes Unity's environment lighting through DynamicGI.UpdateEnvironment once a scene
        /// has loaded; an override that skips the base call also skips that refresh.
        /// </summary>
        public virtual void OnAssetSceneLoaded(SceneManager.IScene scene, AssetManager.IHandle parentHandle)
        {
            DynamicGI.UpdateEnvironment();
        }

        public virtual void OnAssetLoadingComplete(SceneManager.IScene scene)
        {

        }

        /// <summary>
        /// Returns a new list rather than a view of the sets, with non-persistent matches first and
        /// persistent ones after, so callers may release or persist objects while walking it.
        /// </summary>
        protected IEnumerable<TManaged> GetManagedObjects<TManaged>()
            where TManaged : IManaged
        {
            List<TManaged> managedObjects = new List<TManaged>();
            foreach (IManaged managedObject in managedObjectMap)
            {
                if (managedObject is TManaged)
                {
                    managedObjects.Add((TManaged)managedObject);
                }
            }
            foreach (IManaged managedObject in persistentManagedObjectMap)
            {
                if (managedObject is TManaged)
                {
                    managedObjects.Add((TManaged)managedObject);
                }
            }

            return managedObjects;
        }

        /// <summary>
        /// Iterates the live sets, so the action must not register, release or persist objects;
        /// changing a HashSet during enumeration makes its enumerator throw
        /// InvalidOperationException.
        /// </summary>
        protected void ForEachManaged(Action<IManaged> action)
        {
            foreach (IManaged managedObject in managedObjectMap)
            {
                action(managedObject);
            }
            foreach (IManaged managedObject in persistentManagedObjectMap)
            {
                action(managedObject);
            }
        }

        protected int ManagedCount {
            get { return managedObjectMap.Count + persistentManagedObjectMap.Count; }
        }

        protected virtual void OnPause(bool paused) {}

        /// <summary>
        /// Quitting reports a pause unless one was already reported, so quitting straight after the
        /// app goes to the background does not call OnPause(true) twice.
        /// </summary>
        public override void OnApplicationQuit()
        {
            base.OnApplicationQuit();

            if (!previousePauseState)
            {
                OnPause(true);
                previousePauseState = true;
            }
        }

        /// <summary>
        /// Unity calls this on the manager's component. For example, the events pause true, pause
        /// true, pause false give only OnPause(true) and then OnPause(false).
        /// </summary>
        protected void OnApplicationPause(bool paused)
        {
            if (previousePauseState != paused)
            {
                OnPause(paused);
                previousePauseState = paused;
            }
        }
        #endregion
    }
}
