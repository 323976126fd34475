using System;
using System.Collections;
using DallaVo.Error;

namespace DallaVo.AssetManagement
{
    public class AssetManager : Manager
    {
        [DebugLogging.CategoryAttribute]
        public static readonly string LogCategory = typeof(AssetManager).FullName;

        /// <summary>
        /// Interface for AssetManager load handles. These handles are returned from the Load calls and permit cancellation and
        /// also form part of a hierarchy that tracks loading lifespans.
        /// </summary>
        public interface IHandle : DallaVo.IHandle
        {
            bool Finalised { get; }
        }

        /// <summary>
        /// The AssetLoader is an abstract component of the AssetManager that handles objects that load differently
        /// depending upon the path the asset has taken.
        /// </summary>
        private abstract class AssetLoader : ManagedObject<AssetManager>, IHandle
        {
            public string asset;

            public abstract void LoadScene(string sceneName);
            public abstract void Load<TAsset>(string assetName) where TAsset : UnityEngine.Object;

            public AssetLoader()
            {
                ReferenceCount = 1;
            }

            AssetLoader parent = null;
            public AssetLoader Parent
            {
                set
                {
                    if (parent != null)
                    {
                        throw new InvalidOperationException("Parent has already been set");
                    }

                    parent = value;

                    if (parent != null)
                    {
                        if (parent.Finalised)
                        {
                            throw new InvalidOperationException("Parent has already finalised");
                        }

                        parent.ReferenceCount++;
                    }
                }
            }

            public System.Action CancelledAction { private get; set; }
            public System.Action<IError> FailedAction { private get; set; }
            public System.Action<Exception> ExceptionAction { private get; set; }
            public System.Action FinaliseAction { private get; set; }
            
            Action<object> completionAction = null;
            public void SetCompletionAction<TAsset>(System.Action<TAsset> action)
            {
                completionAction = (asset) =>
                {
                    if (action != null)
                    {
                        action((TAsset)asset);
                    }
                };
            }

            bool released = false;
            bool finished = false;

            protected void OnComplete(object asset)
            {
                if (!finished)
                {
                    if (completionAction != null)
                    {
                        completionAction(asset);
                    }

                    finished = true;

                    Finalise();
                }
            }

            protected void OnFail(IError error)
            {
                if (!finished)
                {
                    if (FailedAction != null)
                    {
                        FailedAction(error);
                    }

                    finished = true;

                    Finalise();
                }
            }

            protected void OnException(Exception exception)
            {
                if (!finished)
                {
                    if (ExceptionAction != null)
                    {
                        try
                        {
                            ExceptionAction(exception);
                        }
                        catch
                        {
                            throw;
                        }
                    }

                    finished = true;

                    Finalise();
                }
            }

            public virtual bool Cancel()
            {
                if (!finished)
                {
                    if (CancelledAction != null)
                    {
                        CancelledAction();
                    }

                    finished = true;

                    Finalise();

                    return true;
                }

                return false;
            }

            protected virtual void Finalise()
            {
                if (ReferenceCount == 0)
                {
                    throw new InvalidOperationException("Reference count error");
                }

                ReferenceCount--;

                if (ReferenceCount == 0)
                {
                    if (FinaliseAction != null)
                    {
                        FinaliseAction();
                    }

                    if (parent != null)
                    {
                        parent.Finalise();
                    }

                    if (!released)
                    {
                        released = true;
                        Manager.ReleaseManagedObject(this);
                    }
                }
            }

            public override void OnShutdown()
            {
                if (!released)
                {
                    released = true;

                    Cancel();
                }

                base.OnShutdown();
            }

            public int ReferenceCount { get; private set; }
            public bool Finalised
            {
                get
                {
                    return ReferenceCount == 0;
                }
            }
        }

        /// <summary>
        /// The GroupAssetLoader is an AssetLoader specialisation for assets that don't exist for their own sake but as a virtual
        /// container for other assets. A GroupAssetLoader always immediately completes when any asset is loaded as part of it.
        /// </summary>
        private class GroupAssetLoader : AssetLoader
        {
            public override void OnInitialise(AssetManager ownerManager)
            {
                base.OnInitialise(ownerManager);

                // Coroutine is required as the OnComplete cannot be called as part of the same execution as the load call.
                Manager.StartCoroutine(WaitForComplete());
            }

            IEnumerator WaitForComplete()
            {
                yield return null;

                if (!cancelled)
                {
                    OnComplete(null);
                }
            }

            bool cancelled = false;
            public override bool Cancel()
            {
                cancelled = true;

                return base.Cancel();
            }

            public override void LoadScene(string sceneName)
            {
                throw new InvalidOperationException("Group asset loaders cannot load assets themselves");
            }

            public override void Load<TypeAsset>(string assetName)
            {
                throw new InvalidOperationException("Group asset loaders cannot load assets themselves");
            }
        }

        /// <summary>
        /// The ResourceAssetLoader is an AssetLoader that loads an asset by polling the Unity resource manager.
        /// </summary>
        private class ResourceAssetLoader : AssetLoader
        {
            SceneManager.ISceneLoadHandle sceneLoadHandle = null;

            /// <summary>
            /// Load the specified scene as an asynchronous additive scene, as per the SceneManager.
            /// </summary>
            /// <param name="sceneName">Name of the scene asset to load.</param>
            public override void LoadScene(string sceneName)
            {
                // Passthrough action is required to adapt from using IScene for SceneManager callbacks to object for completion
                // action.
                System.Action<SceneManager.IScene> completionAction = (scene) =>
                {
                    if (scene != null)
                    {
                        OnComplete(scene);
                    }
                    else
                    {
                        OnFail(new LogError(AssetManager.LogCategory, $"Failed to load scene: '{sceneName}'."));
                    }
                };

                sceneLoadHandle = Manager.SceneManager.LoadSceneAdditive(sceneName, completionAction, null);
            }

            /// <summary>
            /// Load the specified resource using the Resource manager.
            /// </summary>
            /// <param name="assetName">Name of the resource asset to load.</param>
            public override void Load<TypeAsset>(string assetName)
            {
                if (String.IsNullOrEmpty(assetName))
                {
                    throw new ArgumentException("Loading an empty asset is not supported");
                }

                var assetRequest = UnityEngine.Resources.LoadAsync<TypeAsset>(assetName);
                Manager.StartCoroutine(WaitForResourceLoad(assetName, assetRequest));
            }

            /// <summary>
            /// Waits for the resource (potentially out-of-thread or accross many frames) to complete.
            /// </summary>
            /// <param name="assetName">Name of the asset being loaded.</param>
            /// <param name="request">The Unity resource asyncronous request that is being polled.</param>
            IEnumerator WaitForResourceLoad(string assetName, UnityEngine.ResourceRequest request)
            {
                yield return request;

                if (!cancelled)
                {
                    if (request.asset == null)
                    {
                        OnFail(new LogError(AssetManager.LogCategory, $"Failed to load asset: '{assetName}'."));
                    }
                    else
                    {
                        OnComplete(request.asset);
                    }
                }
            }

            // Tracks the state of cancelation for resource request callbacks.
            bool cancelled = false;
            public override bool Cancel()
            {
                cancelled = true;

                if (sceneLoadHandle != null)
                {
                    sceneLoadHandle.Cancel();
                }

                return base.Cancel();
            }
        }

        /// <summary>
        /// The BundleAssetLoader is an AssetLoader that loads an asset from an asset bundle
        /// </summary>
        private class BundleAssetLoader : AssetLoader
        {
            AssetBundleManager assetBundleManager = null;
            DallaVo.IHandle handle = null;

            public BundleAssetLoader(AssetBundleManager manager)
            {
                assetBundleManager = manager;
            }

            public override void LoadScene(string sceneName)
            {
                if (handle != null)
                {
                    throw new InvalidOperationException("Cannot load two assets with the same AssetLoader");
                }

                throw new NotImplementedException("Asset bundle loading is not yet implemented");
            }

            public override void Load<TAsset>(string assetName)
            {
                if (handle != null)
                {
                    throw new InvalidOperationException("Cannot load two assets with the same AssetLoader");
                }

                handle = assetBundleManager.LoadAsset<TAsset>(assetName, new Operation<TAsset>(this));
            }

            public override bool Cancel()
            {
                return base.Cancel() && (handle == null || handle.Cancel());
            }

            class Operation<TAsset> : IAsynchronousOperation<TAsset>, IAsynchronousOperationFailure
            {
                private readonly BundleAssetLoader Loader;
                public Operation(BundleAssetLoader bundleAssetLoader)
                {
                    Loader = bundleAssetLoader;
                }

                public void OnComplete(TAsset asset)
                {
                    Loader.OnComplete(asset);
                }

                public void OnFailed(IError error)
                {
                    Loader.OnFail(error);
                }

                public void OnException(Exception exception)
                {
                    Loader.OnException(exception);
                }

                public void OnCancel()
                {
                    Loader.Cancel();
                }
            }
        }

        AssetBundleManager assetBundleManager = null;
        public SceneManager SceneManager
        {
            get;
            private set;
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            SceneManager = Initialiser.GetManager<SceneManager>();
        }

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);

            Initialiser.TryGetManager(out assetBundleManager);
        }

        private bool IsAssetBundleAsset(string assetName)
        {
            if (assetBundleManager != null && assetBundleManager.Ready && assetBundleManager.ContainsAsset(assetName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates an asset loader for the given asset path, parent handle and asynchronous callback recipient.
        /// </summary>
        /// <param name="assetName">Path of the asset to load.</param>
        /// <param name="parentHandle">Parent handle reference which will be held while the child asset is loading to keep the hierarchy of loading valid.</param>
        /// <param name="asynchronousOperation">Asynchronous callback recipient for load completion, failure, cancelation and exceptions.</param>
        /// <param name="finaliseAction">A finalise action that is called when the asset loader finishes what ever action it was performing. It is not guarenteed to be called on the main thread.</param>
        /// <param name="persistDeactivate">Should this asset continue to load after the asset manager has been deactivated?</param>
        private AssetLoader CreateAssetLoader<TAsset>(string assetName, IHandle parentHandle, IAsynchronousOperation<TAsset> asynchronousOperation, Action finaliseAction = null, bool persistDeactivate = false)
        {
            if (String.IsNullOrEmpty(assetName))
            {
                throw new InvalidOperationException("Cannot pass a null or empty file name to Load/Clone. Use CreateAssetLoadGroup if a handle is required");
            }

            AssetLoader assetLoader;

            if (IsAssetBundleAsset(assetName))
            {
                var bundleLoader = new BundleAssetLoader(assetBundleManager);
                RegisterManagedObject<AssetManager, BundleAssetLoader>(bundleLoader);

                assetLoader = bundleLoader;
            }
            else
            {
                // Resource loader is constructed as a managed object tracked by the asset manager.
                assetLoader = CreateManagedObject<AssetManager, ResourceAssetLoader>();
            }

            if (persistDeactivate)
            {
                PersistManagedObject(assetLoader);
            }

            assetLoader.asset = assetName;

            assetLoader.Parent = (AssetLoader)parentHandle;
            assetLoader.CancelledAction = asynchronousOperation.OnCancel;
            assetLoader.ExceptionAction = asynchronousOperation.OnException;
            assetLoader.FinaliseAction = finaliseAction;

            return assetLoader;
        }

        /// <summary>
        /// Create a new asset load group for sequential hierarchial loading of multiple assets. The load group completes instantly, but references assets that are being loaded like a handle.
        /// </summary>
        /// <param name="asynchronousOperation">Asynchronous callback recipient.</param>
        /// <param name="parentHandle">Parent handle reference to use as the parent of the load group, or null if this will be a root asset.</param>
        /// <param name="finaliseAction">Callback to execute when the load group construction has been completed. Only guaranteed to be callable from the main thread.</param>
        /// <param name="persistDeactivate">Should the asset continue to load when the asset manager deactivates?</param>
        public IHandle CreateAssetLoadGroup(IAsynchronousOperation asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false)
        {
            var assetLoader = CreateManagedObject<AssetManager, GroupAssetLoader>();

            if (persistDeactivate)
            {
                PersistManagedObject(assetLoader);
            }

            assetLoader.SetCompletionAction<object>((unused) => asynchronousOperation.OnComplete());

            assetLoader.Parent = (AssetLoader)parentHandle;
            assetLoader.CancelledAction = asynchronousOperation.OnCancel;
            assetLoader.FinaliseAction = finaliseAction;

            return assetLoader;
        }

        /// <summary>
        /// Load the scene asset by name.
        /// </summary>
        /// <param name="sceneName">Name of the scene asset to load.</param>
        /// <param name="asynchronousOperation">Asynchronous callback recipient.</param>
        /// <param name="parentHandle">Parent handle reference to use as the parent of the load group, or null if this will be a root asset.</param>
        /// <param name="finaliseAction">Callback to execute when the load group construction has been completed. Only guaranteed to be callable from the main thread.</param>
        /// <param name="persistDeactivate">Should the asset continue to load when the asset manager deactivates?</param>
        public IHandle LoadAssetScene(string sceneName, IAsynchronousOperation<SceneManager.IScene> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false)
        {
            var assetLoader = CreateAssetLoader(sceneName, parentHandle, asynchronousOperation, finaliseAction, persistDeactivate);

            assetLoader.SetCompletionAction<SceneManager.IScene>(asynchronousOperation.OnComplete);
            assetLoader.FailedAction = asynchronousOperation.OnFailed;
            assetLoader.ExceptionAction = asynchronousOperation.OnException;

            assetLoader.LoadScene(sceneName);

            return assetLoader;
        }

        /// <summary>
        /// Clone the specified asset by name. The provided asynchronous operation will not be called when this asset is cloned, but it remains in any load hierarchies.
        /// </summary>
        /// <param name="assetName">Name of the asset to load.</param>
        /// <param name="asynchronousOperation">Asynchronous callback recipient.</param>
        /// <param name="parentHandle">Parent handle reference to use as the parent of the load group, or null if this will be a root asset.</param>
        /// <param name="finaliseAction">Callback to execute when the load group construction has been completed. Only guaranteed to be callable from the main thread.</param>
        /// <param name="persistDeactivate">Should the asset continue to load when the asset manager deactivates?</param>
        public IHandle CloneAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false) where TAsset : UnityEngine.Object
        {
            var cloneOperation = new DefaultAsynchronousOperation<TAsset>();
            cloneOperation.completionAction += (TAsset loadedObject) =>
            {
                var clonedObject = UnityEngine.Object.Instantiate<TAsset>(loadedObject);
                asynchronousOperation.OnComplete(clonedObject);
            };

            cloneOperation.failedAction += asynchronousOperation.OnFailed;
            cloneOperation.cancelAction += asynchronousOperation.OnCancel;
            cloneOperation.exceptionAction += asynchronousOperation.OnException;

            return LoadAsset<TAsset>(assetName, cloneOperation, parentHandle, finaliseAction, persistDeactivate);
        }

        /// <summary>
        /// Loads the asset with the given name.
        /// </summary>
        /// <param name="assetName">Name of the asset to load.</param>
        /// <param name="asynchronousOperation">Asynchronous callback recipient.</param>
        /// <param name="parentHandle">Parent handle reference to use as the parent of the load group, or null if this will be a root asset.</param>
        /// <param name="finaliseAction">Callback to execute when the load group construction has been completed. Only guaranteed to be callable from the main thread.</param>
        /// <param name="persistDeactivate">Should the asset continue to load when the asset manager deactivates?</param>
        public IHandle LoadAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false) where TAsset : UnityEngine.Object
        {
            var assetLoader = CreateAssetLoader(assetName, parentHandle, asynchronousOperation, finaliseAction, persistDeactivate);

            assetLoader.SetCompletionAction<TAsset>(asynchronousOperation.OnComplete);
            assetLoader.FailedAction = asynchronousOperation.OnFailed;
            assetLoader.ExceptionAction = asynchronousOperation.OnException;

            assetLoader.Load<TAsset>(assetName);

            return assetLoader;
        }
    }
}
