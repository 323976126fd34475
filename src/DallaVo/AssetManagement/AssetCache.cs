/*
 * Keeps loaded assets by name for synchronous lookup after an asynchronous batch load. Create
 * builds the instance and fetches the AssetManager. LoadAssets drops names already cached, loads
 * the rest through the asset manager, and stores them before passing them to the caller. Reset
 * cancels a pending load and empties the cache.
 */
using System.Collections.Generic;
using DallaVo.Helper;
using DallaVo.Hierarchy;
using UnityEngine;

namespace DallaVo.AssetManagement
{
	public class AssetCache : UnityScriptableObject, IAssetCacheQuerying
	{
		#region variables
		private Dictionary<string, Object> assetsByName = new Dictionary<string, Object>();
		private AssetManager assetManager;
		/// <summary>
		/// Holds only the latest batch load; a new LoadAssets call replaces it.
		/// </summary>
		private AssetManager.IHandle loadHandle;
		#endregion

		#region IHierarchy
		protected void Setup(IInitialiser initialiser)
		{
			assetManager = initialiser.GetManager<AssetManager>();
		}
		#endregion

		#region private
		private void OnAssetsLoaded(Dictionary<string, Object> assetsLoadedByName)
		{
			foreach(string assetName in assetsLoadedByName.Keys)
			{
				Object asset = assetsLoadedByName[assetName];
				// A name already cached by an overlapping load is overwritten; LoadAssets strips
				// cached names before loading.
				assetsByName[assetName] = asset;
			}
		}
		#endregion

		#region interface
		public AssetManager.IHandle LoadAssets(AssetNameGathering assetNames, IAsynchronousOperation<Dictionary<string, Object>> callbacks)
		{
			AssetManager.IHandle thisHandle = null;
			IAsynchronousOperation<Dictionary<string, UnityEngine.Object>> assetLoadOperation = new DefaultAsynchronousOperation<Dictionary<string, UnityEngine.Object>>((assetsLoadedByName) =>
			{
				OnAssetsLoaded(assetsLoadedByName);
				callbacks.OnComplete(assetsLoadedByName);
				// Cleared after completion so that a later Reset has nothing to cancel.
				if(loadHandle == thisHandle)
				{
					loadHandle = null;
				}
			}, callbacks);

			var currentAssetNames = assetsByName.Keys;
			// Example: asking for a and b while a is cached loads only b, and the completion
			// callback then receives only b.
			assetNames.RemoveRange(currentAssetNames);

			thisHandle = assetNames.LoadAssets(assetManager, assetLoadOperation);
			loadHandle = thisHandle;
			return loadHandle;
		}
		#endregion

		#region IAssetCache
		public override void Reset()
		{
			base.Reset();

			HandleHelper.CancelAndMakeDefault(ref loadHandle);
			assetsByName.Clear();
		}

		public bool Contains(string assetName)
		{
			return assetsByName.ContainsKey(assetName);
		}

		public TAsset GetAsset<TAsset>(string assetName) where TAsset : Object
		{
			// Throws if the name is missing or the stored object is not a TAsset.
			return (TAsset)assetsByName[assetName];
		}

		public bool TryGetAsset<TAsset>(string assetName, out TAsset asset) where TAsset : Object
		{
			if(string.IsNullOrEmpty(assetName))
			{
				asset = default(TAsset);
				return false;
			}
			Object unityObject;
			if(assetsByName.TryGetValue(assetName, out unityObject))
			{
				// A stored object of another type throws here instead of returning false.
				asset = (TAsset)unityObject;
				return true;
			}
			else
			{
				asset = default(TAsset);
				return false;
			}
		}

		public TComponent GetComponent<TComponent>(string assetName) where TComponent : Component
		{
			return GetAsset<GameObject>(assetName).GetComponent<TComponent>();
		}

		public bool TryGetComponent<TComponent>(string assetName, out TComponent component) where TComponent : Component
		{
			if(string.IsNullOrEmpty(assetName))
			{
				component = default(TComponent);
				return false;
			}
			GameObject gameObject;
			if(TryGetAsset(assetName, out gameObject))
			{
				// Success means a GameObject of that name is cached; the component is whatever
				// GetComponent returns.
				component = gameObject.GetComponent<TComponent>();
				return true;
			}
			else
			{
				component = default(TComponent);
				return false;
			}
		}

		public static AssetCache Create(IInitialiser initialiser)
		{
			AssetCache assetCache = CreateInstance<AssetCache>();
			assetCache.Setup(initialiser);
			return assetCache;
		}

		public override void Dispose()
		{
			// Cancels any pending load and clears the cache before the base disposal.
			Reset();
			base.Dispose();
		}
		#endregion
	}
}
