/*
 * Holds a prefab value that can be filled directly or, in the reference-driven subclass, by
 * loading a GameObject asset by string reference through the asset manager. Setting Reference
 * starts a load whose handle is kept until one of the callbacks (complete, failed, exception or
 * cancel) clears it. Completion stores the prefab and raises onLoaded, while a failure or an
 * exception unsets the prefab instead.
 */
using DallaVo.AssetManagement;
using System;
using UnityEngine;
using Value = DallaVo.Ui.UiDataStorageNode.PrefabValue;

namespace DallaVo.Ui
{
    public class UiDataStorageNodePrefab : UiDataStorageNode
    {
        public Value prefab;
    }

    public class UiDataStorageNodePrefabReference : UiDataStorageNodePrefab, IAsynchronousOperation<GameObject>, IAsynchronousOperationFailure
    {
        [SerializeField]
        private UiDataStorageNode.StringValue prefabReference;

        public virtual string Reference 
        {
            set
            {
                // A load starts only when the reference is unassigned or actually changes, and any
                // load still in flight is cancelled first, so only the newest request stays
                // pending.
                if (!prefabReference.Assigned || prefabReference.Value != value)
                {
                    prefabReference.Value = value;

                    if (handle != null)
                    {
                        handle.Cancel();
                    }
                    handle = Manager.AssetManager.LoadAsset<GameObject>(prefabReference.Value, this);
                }
            }
        }

        private AssetManager.IHandle handle;

        public event Action<GameObject> onLoaded;

        public void OnComplete(GameObject loadedPrefab)
        {
            prefab.Value = loadedPrefab;

            handle = null;

            if (onLoaded != null)
            {
                onLoaded(loadedPrefab);
            }
        }

        public void OnFailed(IError error)
        {
            error.Log();

            prefab.Unset();

            handle = null;
        }

        public void OnException(Exception exception)
        {
            Debug.LogException(exception);

            prefab.Unset();

            handle = null;
        }

        public void OnCancel()
        {
            handle = null;
        }

        public override void OnShutdown()
        {
            onLoaded = null;

            if (handle != null)
            {
                handle.Cancel();
            }

            base.OnShutdown();
        }
    }
}
