/*
 * Collects unique, non-empty asset names and loads them together through an AssetManager, chaining
 * each request into one grouped handle. Loaded assets are stored by name in a shared dictionary,
 * and the caller's OnComplete receives that dictionary.
 */
using System;
using System.Collections.Generic;
using DallaVo.Collections.Generic;

namespace DallaVo.AssetManagement
{
	public class AssetNameGathering : IDebugLogType
	{
		private readonly HashSet<string> assetNames = new HashSet<string>();

		public void Add(string assetName)
		{
			// Null and empty names are skipped, and the set ignores duplicates.
			if (!string.IsNullOrEmpty(assetName))
			{
				_ = assetNames.Add(assetName);
			}
		}

		public bool Remove(string assetName)
		{
			return assetNames.Remove(assetName);
		}

		public void RemoveRange(IEnumerable<string> assetNamesToRemove)
		{
			foreach (string assetNameToRemove in assetNamesToRemove)
			{
				_ = assetNames.Remove(assetNameToRemove);
			}
		}

		public AssetManager.IHandle LoadAssets(AssetManager assetManager, IAsynchronousOperation<Dictionary<string, UnityEngine.Object>> callbacks)
		{
			if (assetNames.Count > 0)
			{
				Dictionary<string, UnityEngine.Object> loadedAssetsByAssetName = new DeferredDictionary<string, UnityEngine.Object>();
				Action deferredCallback = () =>
				{
					callbacks.OnComplete(loadedAssetsByAssetName);
				};
				// Each LoadAsset call receives the handle returned by the previous one, so the
				// final value groups all requests. The completion callback is passed only with the
				// first call and then cleared.
				AssetManager.IHandle groupedHandle = null;
				foreach (string currentAssetName in assetNames)
				{
					Action<UnityEngine.Object> assetLoadedCallback = (UnityEngine.Object asset) =>
					{
						loadedAssetsByAssetName.Add(currentAssetName, asset);
					};
					var assetLoadedOperation = new DefaultAsynchronousOperation<UnityEngine.Object>(assetLoadedCallback, callbacks);
					groupedHandle = assetManager.LoadAsset(currentAssetName, assetLoadedOperation, groupedHandle, deferredCallback);
					deferredCallback = null;
				}
				return groupedHandle;
			}
			else
			{
				throw new InvalidOperationException("Must have assets in order to load them.");
			}
		}
	}
}
