/*
 * Downloads asset bundles from a base URL, keeps them loaded by name and serves asynchronous asset
 * loads from them. Setup chains two loads: first the platform manifest bundle, then the mapping
 * asset that gives each asset name its bundle and extension; Ready turns true only after both.
 * Each LoadAsset call joins a per-name LoadRequest. Every frame, Update steps the downloader and
 * then each request, which resolves its bundle, starts downloads for it and its dependencies,
 * loads the asset and hands it to every waiting entry.
 */
using System;
using System.Collections.Generic;
using DebugLogging;
using UnityEngine;

namespace DallaVo.AssetManagement
{
	public partial class AssetBundleManager : Manager
	{
		#region variables
		[CategoryAttribute]
		public static readonly string LogCategory = typeof(AssetBundleManager).FullName;

		private string url;
		private uint manifestCrc;
		private IDownloader downloader;
		private AssetBundleManifest manifest;
		private AssetBundleMapping mapping;
		/// <summary>
		/// One request per asset name; all callers of the same name share it until it finishes and
		/// is removed.
		/// </summary>
		private Dictionary<string, LoadRequest> loadRequestMap;
		/// <summary>
		/// Bundles that finished downloading, by bundle name; being listed here is what makes a
		/// bundle count as loaded.
		/// </summary>
		private Dictionary<string, AssetBundle> assetBundleMap;
		/// <summary>
		/// Handles of downloads in flight, by bundle name; a listed bundle is not started again
		/// until its entry is removed.
		/// </summary>
		private Dictionary<string, IHandle> assetBundleDownloadMap;
		/// <summary>
		/// Reused each frame as a copy of the request keys, so finished requests can be removed
		/// inside the loop without allocating a new list.
		/// </summary>
		private List<string> updateLoadRequestList;
		private IErrorHandler errorHandler;

		public string ManifestAssetBundleName
		{
			get
			{
				return ApplicationHelper.CurrentPlatformName;
			}
		}

		public bool Ready
		{
			get
			{
				return manifest != null && mapping != null;
			}
		}

		public const string ManifestAssetName = "AssetBundleManifest";
		public const string MappingAssetBundleName = "assetbundle_mapping";
		public const string MappingAssetName = "data_assetbundle_mapping";
		#endregion


		#region IErrorHandler
		public void SetDownloadErrorHandler(IErrorHandler downloadErrorHandler)
		{
			// Only one handler can be set; passing null clears it, and another handler may then be
			// set.
			if(errorHandler != null && downloadErrorHandler != null)
			{
				throw new InvalidOperationException("Download error handler has already been set");
			}
			errorHandler = downloadErrorHandler;
		}
		#endregion

		#region BaseBehaviour
		public override void Awake()
		{
			base.Awake();

			loadRequestMap = new Dictionary<string, LoadRequest>();
			assetBundleMap = new Dictionary<string, AssetBundle>();
			assetBundleDownloadMap = new Dictionary<string, IHandle>();
			updateLoadRequestList = new List<string>();

			// NOTE: Disable updates until at least the manifest has been loaded
			this.enabled = false;
		}

		protected virtual void Update()
		{
			// downloader is null until Setup, which is why Awake disables updates. Downloads are
			// stepped before the requests, so a bundle that completes this frame is used by the
			// requests in the same frame.
			if(downloader.Ready)
			{
				downloader.Update();
			}

			updateLoadRequestList.AddRange(loadRequestMap.Keys);
			foreach(string assetName in updateLoadRequestList)
			{
				// True means the request finished and already delivered its result, failure or
				// exception to its entries.
				if(loadRequestMap[assetName].Update(this))
				{
					loadRequestMap.Remove(assetName);
				}
			}
			updateLoadRequestList.Clear();
		}

		protected override void OnShutdown()
		{
			// Requests go first, so their entries get OnCancel and the map is empty when cancelled
			// downloads look for dependent requests.
			CancelRequests();
			CancelDownloads();

			foreach(string assetBundleName in assetBundleMap.Keys)
			{
				// Unload(false) frees the bundle data but leaves assets already loaded from it
				// alive.
				assetBundleMap[assetBundleName].Unload(false);
			}

			base.OnShutdown();
		}
		#endregion

		#region setup
		public void Setup(string baseUrl, uint crc)
		{
			Setup<DefaultDownloader>(baseUrl, crc);
		}

		public void Setup<TDownloader>(string baseUrl, uint crc) where TDownloader : IDownloader, new()
		{
			// A second Setup throws, because downloader is null only before the first one.
			if(downloader != null)
			{
				throw new InvalidOperationException("Asset Bundle Manager has already been set up");
			}
			url = baseUrl;
			manifestCrc = crc;
			downloader = new TDownloader();

			// The mapping load starts from the manifest's completion, because resolving the
			// mapping bundle's dependencies and hash needs the manifest.
			DefaultAsynchronousOperation<AssetBundleManifest> manifestOperation = default(DefaultAsynchronousOperation<AssetBundleManifest>);
			manifestOperation.completionAction += (assetBundleManifest) =>
			{
				manifest = assetBundleManifest;

				DefaultAsynchronousOperation<AssetBundleMapping> mappingOperation = default(DefaultAsynchronousOperation<AssetBundleMapping>);
				mappingOperation.completionAction += (assetBundleMapping) =>
				{
					mapping = assetBundleMapping;
				};
				LoadAsset<AssetBundleMapping>(MappingAssetName, mappingOperation);
			};
			LoadAsset<AssetBundleManifest>(ManifestAssetName, manifestOperation);

			// Enabling Update lets the manifest request just queued be processed from the next
			// frame on.
			this.enabled = true;
		}
		#endregion

		#region private
		private bool TryGetAssetBundleName(string assetName, out string assetBundleName)
		{
			// The manifest and mapping names resolve without the mapping, which lets them load
			// before Ready; every other name throws from TryGetAssetBundleMappingValue until
			// Ready.
			if(assetName == ManifestAssetName)
			{
				assetBundleName = ManifestAssetBundleName;
			}
			else if(assetName == MappingAssetName)
			{
				assetBundleName = MappingAssetBundleName;
			}
			else
			{
				AssetBundleMapping.Value mappingValue;
				if(!TryGetAssetBundleMappingValue(assetName, out mappingValue))
				{
					assetBundleName = null;
					return false;
				}
				assetBundleName = mappingValue.bundleName;
			}
			return true;
		}

		private bool TryGetAssetExtension(string assetName, out string assetExtension)
		{
			AssetBundleMapping.Value mappingValue;
			// The manifest and mapping names are tested first, so this never throws for them
			// before Ready, and they load by bare name.
			if(assetName != ManifestAssetName && assetName != MappingAssetName && TryGetAssetBundleMappingValue(assetName, out mappingValue))
			{
				assetExtension = mappingValue.extension;
				return true;
			}
			assetExtension = null;
			return false;
		}

		private bool TryGetAssetBundleMappingValue(string assetName, out AssetBundleMapping.Value assetBundleMappingValue)
		{
			if(!Ready)
			{
				throw new InvalidOperationException("Cannot get an asset name before the asset mapping data has been loaded. Check 'Ready' before loading assets.");
			}
			return mapping.assetBundleMapping.TryGetValue(assetName, out assetBundleMappingValue);
		}

		private string GetAssetBundleHash(string assetBundleName)
		{
			// The downloader passes this manifest hash to the cache, so a bundle whose hash is
			// unchanged can be served from the cache.
			return manifest.GetAssetBundleHash(assetBundleName).ToString();
		}

		private List<string> GetAssetBundleDependencies(string assetName)
		{
			if(!Ready)
			{
				throw new InvalidOperationException("AssetBundleManager is not yet ready");
			}
			string assetBundleName;
			if(!TryGetAssetBundleName(assetName, out assetBundleName))
			{
				throw new InvalidOperationException("Invalid call to GetAssetBundleDependencies: Asset: " + assetName + ": not found");
			}
			List<string> dependencies = new List<string>();
			// The list holds the bundle itself followed by all its transitive dependencies; the
			// manifest bundle has none to ask for.
			dependencies.Add(assetBundleName);
			if(assetBundleName != ManifestAssetBundleName)
			{
				dependencies.AddRange(manifest.GetAllDependencies(assetBundleName));
			}
			return dependencies;
		}

		private void OnAssetBundleDownloadCancelled(string assetBundleName)
		{
			// Keys are copied because a cancelled request is removed from the map inside the loop.
			foreach(string assetName in new List<string>(loadRequestMap.Keys))
			{
				LoadRequest loadRequest = loadRequestMap[assetName];
				foreach(string dependencyName in GetAssetBundleDependencies(loadRequest.AssetName))
				{
					if(dependencyName == assetBundleName)
					{
						if(loadRequest.OnCancel())
						{
							loadRequestMap.Remove(assetName);
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// With a handler set, the bundle stays listed as downloading until the handler runs the
		/// callback, so no new download starts meanwhile. Without a handler it is removed at once,
		/// and because waiting requests call TryGetAssetBundle every frame, the next Update starts
		/// the download again.
		/// </summary>
		private void HandleDownloadError(string assetBundleName)
		{
			if(errorHandler != null)
			{
				NotificationDownloadOfAssetBundlesFailed notification = new NotificationDownloadOfAssetBundlesFailed();
				Trigger(notification);
				errorHandler.OnError(this, "Download of asset bundle failed: " + assetBundleName, () =>
				{
					assetBundleDownloadMap.Remove(assetBundleName);
				});
				return;
			}
			assetBundleDownloadMap.Remove(assetBundleName);
		}

		private void DownloadAssetBundle(string assetBundleName)
		{
			// Callers check IsAssetBundleDownloading first; starting the same bundle twice throws.
			if(IsAssetBundleDownloading(assetBundleName))
			{
				throw new InvalidOperationException("Asset bundle: " + assetBundleName + ": is already being downloaded");
			}

			DefaultAsynchronousOperation<AssetBundle> downloadOperation = default(DefaultAsynchronousOperation<AssetBundle>);
			downloadOperation.completionAction += (downloadedAssetBundle) =>
			{
				// Add throws if the bundle is already stored; downloads start only for bundles
				// that are absent from assetBundleMap.
				assetBundleMap.Add(assetBundleName, downloadedAssetBundle);
				assetBundleDownloadMap.Remove(assetBundleName);
			};
			downloadOperation.failedAction += (error) =>
			{
				error.Log();
				HandleDownloadError(assetBundleName);
			};
			downloadOperation.cancelAction += () =>
			{
				OnAssetBundleDownloadCancelled(assetBundleName);
				assetBundleDownloadMap.Remove(assetBundleName);
			};
			downloadOperation.exceptionAction += (exception) =>
			{
				HandleDownloadError(assetBundleName);
			};

			IHandle downloadHandle;
			// The manifest bundle cannot be checked against a manifest hash, so it is checked with
			// the CRC given to Setup.
			if(assetBundleName == ManifestAssetBundleName)
			{
				downloadHandle = downloader.Download(url, ManifestAssetBundleName, manifestCrc, downloadOperation);
			}
			else
			{
				string hash = GetAssetBundleHash(assetBundleName);
				downloadHandle = downloader.Download(url, assetBundleName, hash, downloadOperation);
			}
			// Recording the handle marks the bundle as downloading for TryGetAssetBundle and gives
			// CancelDownloads something to cancel.
			assetBundleDownloadMap.Add(assetBundleName, downloadHandle);
		}

		private bool IsAssetBundleDownloading(string assetBundleName)
		{
			return assetBundleDownloadMap.ContainsKey(assetBundleName);
		}

		private bool TryGetAssetBundle(string assetBundleName, out AssetBundle assetBundle)
		{
			// Every dependency is visited even after one is found missing, so all missing bundles
			// start downloading in one pass. Example: A needs B and B needs C; the first call
			// starts C, then B, then A, and returns false. Later calls return true only once all
			// three are in assetBundleMap.
			bool allLoaded = true;
			AssetBundle loadedAssetBundle;

			// The manifest bundle is skipped because it is loaded before the manifest exists.
			if(assetBundleName != ManifestAssetBundleName)
			{
				foreach(string dependencyName in manifest.GetDirectDependencies(assetBundleName))
				{
					AssetBundle dependency;
					if(!TryGetAssetBundle(dependencyName, out dependency))
					{
						allLoaded = false;
					}
				}
			}

			if(!assetBundleMap.TryGetValue(assetBundleName, out loadedAssetBundle))
			{
				allLoaded = false;
				if(!IsAssetBundleDownloading(assetBundleName))
				{
					DownloadAssetBundle(assetBundleName);
				}
			}

			if(allLoaded)
			{
				assetBundle = loadedAssetBundle;
				return true;
			}
			assetBundle = null;
			return false;
		}

		private void CancelDownloads()
		{
			// Copied because each cancel runs cancelAction, which removes the handle from
			// assetBundleDownloadMap.
			foreach(IHandle downloadHandle in new List<IHandle>(assetBundleDownloadMap.Values))
			{
				downloadHandle.Cancel();
			}
		}

		private void CancelRequests()
		{
			foreach(LoadRequest loadRequest in loadRequestMap.Values)
			{
				// The result is ignored; a request that already finished does nothing.
				loadRequest.OnCancel();
			}
			loadRequestMap.Clear();
		}
		#endregion

		#region loading
		public IHandle LoadAsset<TAssetType>(string assetName, IAsynchronousOperation<TAssetType> operation) where TAssetType : UnityEngine.Object
		{
			LoadRequest loadRequest;
			// Callers of the same name share one request, and each gets its own LoadEntry as a
			// handle, so cancelling one leaves the others waiting. Calling this for a name from
			// inside that request's own callbacks throws, because the finished request is still in
			// the map.
			if(!loadRequestMap.TryGetValue(assetName, out loadRequest))
			{
				loadRequest = new LoadRequest(assetName);
				loadRequestMap.Add(assetName, loadRequest);
			}
			LoadEntry<TAssetType> loadEntry = new LoadEntry<TAssetType>(loadRequest, operation);
			loadRequest.AddLoadEntry(loadEntry);
			return loadEntry;
		}

		public bool ContainsAsset(string assetName)
		{
			// Throws before Ready; the manifest and mapping names are always reported as present.
			if(!Ready)
			{
				throw new InvalidOperationException("AssetBundleManager is not yet ready");
			}
			string assetBundleName;
			return TryGetAssetBundleName(assetName, out assetBundleName);
		}
		#endregion

		#region interface
		private class Error : IError
		{
			private readonly string Message;

			public Error(string errorMessage)
			{
				Message = errorMessage;
			}

			#region IError
			public void Log()
			{
			}
			#endregion
		}
		#endregion
		#region load entry
		/// <summary>
		/// Adapts the untyped object a request delivers to the caller's asset type, and also serves
		/// as the handle returned by LoadAsset.
		/// </summary>
		private class LoadEntry<TAsset> : ILoadEntry, IAsynchronousOperation<UnityEngine.Object>, IAsynchronousOperationFailure, IHandle where TAsset : UnityEngine.Object
		{
			private readonly LoadRequest Request;
			private readonly IAsynchronousOperation<TAsset> Operation;

			public LoadEntry(LoadRequest loadRequest, IAsynchronousOperation<TAsset> asynchronousOperation)
			{
				Request = loadRequest;
				Operation = asynchronousOperation;
			}

			#region ILoadEntry
			public void OnComplete(UnityEngine.Object unityObject)
			{
				// Example: requesting an AudioSource from a prefab delivers a GameObject, which is
				// not an AudioSource, so the component is looked up on it; any other type mismatch
				// fails.
				if(typeof(TAsset).IsAssignableFrom(unityObject.GetType()))
				{
					// NOTE: Match
					Operation.OnComplete((TAsset)(object)unityObject);
				}
				else if(typeof(GameObject).IsAssignableFrom(unityObject.GetType()))
				{
					// NOTE: Attempt to find a component
					TAsset component = ((GameObject)(object)unityObject).GetComponent<TAsset>();
					if(component != null)
					{
						Operation.OnComplete(component);
					}
					else
					{
						Operation.OnFailed(new Error("Cannot find component of type: " + typeof(TAsset).Name + ": on GameObject"));
					}
				}
				else
				{
					Operation.OnFailed(new Error("Cannot convert requested object type: Requested type: " + typeof(TAsset).Name + ": Recieved type: " + unityObject.GetType().Name));
				}
			}

			public void OnFailed(IError error)
			{
				Operation.OnFailed(error);
			}

			public void OnException(Exception exception)
			{
				Operation.OnException(exception);
			}

			public void OnCancel()
			{
				Operation.OnCancel();
			}
			#endregion

			#region IHandle
			public bool Cancel()
			{
				// Cancels only this entry, and only while the request is unfinished; otherwise it
				// returns false.
				return Request.CancelLoadEntry(this);
			}
			#endregion
		}
		#endregion

		#region load request
		/// <summary>
		/// Follows one asset name from bundle lookup to loaded asset. Once finished, its entries
		/// have been notified and the list is null; adding an entry then throws, and cancels return
		/// false.
		/// </summary>
		private class LoadRequest
		{
			public readonly string AssetName;
			private AssetBundle assetBundle;
			private AssetBundleRequest request;
			private List<ILoadEntry> loadEntryList;
			private bool finished;

			public LoadRequest(string requestedAssetName)
			{
				AssetName = requestedAssetName;
				loadEntryList = new List<ILoadEntry>();
			}

			public void AddLoadEntry(ILoadEntry loadEntry)
			{
				if(finished)
				{
					throw new InvalidOperationException("It's not possible to load an asset during its own operation actions");
				}
				loadEntryList.Add(loadEntry);
			}

			public bool CancelLoadEntry(ILoadEntry loadEntry)
			{
				if(!finished && loadEntryList.Remove(loadEntry))
				{
					loadEntry.OnCancel();
					return true;
				}
				return false;
			}

			/// <summary>
			/// Returns false when already finished, so entries are never notified twice.
			/// </summary>
			public bool OnCancel()
			{
				if(!finished)
				{
					finished = true;
					foreach(ILoadEntry loadEntry in loadEntryList)
					{
						loadEntry.OnCancel();
					}
					loadEntryList = null;
					return true;
				}
				return false;
			}

			public bool Update(AssetBundleManager manager)
			{
				try
				{
					// While the bundle or one of its dependencies is missing, TryGetAssetBundle
					// starts downloads and leaves assetBundle null, so this branch repeats every
					// frame until all of them are loaded.
					if(assetBundle == null)
					{
						string assetBundleName;
						if(manager.TryGetAssetBundleName(AssetName, out assetBundleName))
						{
							manager.TryGetAssetBundle(assetBundleName, out assetBundle);
						}
						else
						{
							// An unknown name fails every entry at once; before Ready the lookup
							// throws instead, and the catch below reports it.
							Error error = new Error(this);
							finished = true;
							foreach(ILoadEntry loadEntry in loadEntryList)
							{
								loadEntry.OnFailed(error);
							}
							loadEntryList = null;
							return true;
						}
					}

					if(assetBundle != null)
					{
						if(request == null)
						{
							string extension;
							// Example: name hero with extension prefab loads hero.prefab.
							if(manager.TryGetAssetExtension(AssetName, out extension))
							{
								request = assetBundle.LoadAssetAsync(AssetName + "." + extension);
							}
							else
							{
								request = assetBundle.LoadAssetAsync(AssetName);
							}
						}
						if(request.isDone)
						{
							finished = true;
							// The asynchronous load finished without returning an object, so every
							// entry gets a failure.
							if(request.asset == null)
							{
								Error error = new Error(this);
								foreach(ILoadEntry loadEntry in loadEntryList)
								{
									loadEntry.OnFailed(error);
								}
							}
							else
							{
								foreach(ILoadEntry loadEntry in loadEntryList)
								{
									loadEntry.OnComplete(request.asset);
								}
							}
							loadEntryList = null;
							return true;
						}
					}
				}
				catch(Exception exception)
				{
					// Exceptions, including the not-ready error from the mapping lookup, reach
					// every entry through OnException, and the request finishes.
					if(loadEntryList != null)
					{
						finished = true;
						foreach(ILoadEntry loadEntry in loadEntryList)
						{
							loadEntry.OnException(exception);
						}
						loadEntryList = null;
						return true;
					}
				}

				return false;
			}

			public class Error : IError
			{
				private readonly LoadRequest Request;

				public Error(LoadRequest loadRequest)
				{
					Request = loadRequest;
				}

				#region IError
				public void Log()
				{
					if(Request.assetBundle == null)
					{
						// NOTE: No asset bundle found
					}
					else
					{
						// NOTE: Asset not found in the asset bundle
					}
				}
				#endregion
			}
		}
		#endregion
		#region downloader
		/// <summary>
		/// Downloads bundles through the cache with one entry per full URL, and polls each entry on
		/// Update until it succeeds or fails.
		/// </summary>
		public class DefaultDownloader : IDownloader, IDebugLogType
		{
			#region variables
			private Dictionary<string, Entry> downloadMap = new Dictionary<string, Entry>();
			private List<string> updateList = new List<string>();
			#endregion

			#region class
			private class Entry : IHandle
			{
				#region variables
				private DefaultDownloader downloader;
				private string url;
				private IAsynchronousOperation<AssetBundle> operation;
				private WWW www;
				#endregion

				#region private
				private Entry(DefaultDownloader defaultDownloader, string downloadUrl, IAsynchronousOperation<AssetBundle> asynchronousOperation)
				{
					downloader = defaultDownloader;
					url = downloadUrl;
					operation = asynchronousOperation;
				}
				#endregion
				#region interface
				public Entry(DefaultDownloader defaultDownloader, string downloadUrl, string hash, IAsynchronousOperation<AssetBundle> asynchronousOperation) : this(defaultDownloader, downloadUrl, asynchronousOperation)
				{
					// The manifest hash string is parsed into the cache version key; the CRC
					// constructor below uses version 0 with a CRC check instead.
					Hash128 h = Hash128.Parse(hash);
					www = WWW.LoadFromCacheOrDownload(downloadUrl, h);
				}
				public Entry(DefaultDownloader defaultDownloader, string downloadUrl, uint crc, IAsynchronousOperation<AssetBundle> asynchronousOperation) : this(defaultDownloader, downloadUrl, asynchronousOperation)
				{
					www = WWW.LoadFromCacheOrDownload(downloadUrl, 0, crc);
				}

				public bool Update()
				{
					// A download that ends without a bundle counts as failed, like an explicit
					// error; returning true tells Update to drop the entry.
					if(!string.IsNullOrEmpty(www.error) || (www.isDone && www.assetBundle == null))
					{
						operation.OnFailed(new Error(www));
						return true;
					}
					else if(www.isDone)
					{
						operation.OnComplete(www.assetBundle);
						www.Dispose();
						return true;
					}
					else
					{
						return false;
					}
				}
				#endregion

				#region private
				private class Error : IError
				{
					private WWW www;

					public Error(WWW errorWww)
					{
						www = errorWww;
					}

					#region IError
					public void Log()
					{
						if(www.error != null)
						{
							// NOTE: www error
						}
						else if(www.isDone)
						{
							if(www.assetBundle == null)
							{
								// NOTE: No asset bundle was returned after sending the request
							}
						}
					}
					#endregion
				}
				#endregion

				#region IHandle
				public bool Cancel()
				{
					// Success depends on removal from the map: an entry that already finished or
					// was cancelled returns false and does not call OnCancel again.
					if(downloader.RemoveDownloadEntry(url))
					{
						if(!www.isDone)
						{
							www.Dispose();
						}
						operation.OnCancel();
						return true;
					}
					else
					{
						return false;
					}
				}
				#endregion
			}
			#endregion

			#region private
			private string GetDownloadUrl(string baseUrl, string assetBundleName)
			{
				// The URL is the base and the bundle name joined by a slash; a second download of
				// the same URL throws.
				string url = baseUrl + "/" + assetBundleName;

				if(downloadMap.ContainsKey(url))
				{
					throw new InvalidOperationException("Already downloading from: " + url);
				}
				return url;
			}

			private IHandle AddDownloadEntry(string url, Entry entry)
			{
				downloadMap.Add(url, entry);
				return entry;
			}

			private bool RemoveDownloadEntry(string url)
			{
				return downloadMap.Remove(url);
			}
			#endregion

			#region interface
			#region IDownloader
			public IHandle Download(string baseUrl, string assetBundleName, string hash, IAsynchronousOperation<AssetBundle> operation)
			{
				string url = GetDownloadUrl(baseUrl, assetBundleName);
				return AddDownloadEntry(url, new Entry(this, url, hash, operation));
			}

			public IHandle Download(string baseUrl, string assetBundleName, uint crc, IAsynchronousOperation<AssetBundle> operation)
			{
				string url = GetDownloadUrl(baseUrl, assetBundleName);
				return AddDownloadEntry(url, new Entry(this, url, crc, operation));
			}
			#endregion
			#endregion

			#region IDownloader
			public bool Ready
			{
				get
				{
					// LoadFromCacheOrDownload needs the cache to be ready, so the manager waits on
					// this before stepping downloads.
					return UnityEngine.Caching.ready;
				}
			}

			public void Update()
			{
				// Keys are copied so that finished entries can be removed inside the loop.
				updateList.AddRange(downloadMap.Keys);
				foreach(string key in updateList)
				{
					if(downloadMap[key].Update())
					{
						downloadMap.Remove(key);
					}
				}
				updateList.Clear();
			}
			#endregion
		}
		#endregion

		#region downloader interface
		public interface IDownloader
		{
			#region variables
			bool Ready
			{
				get;
			}
			#endregion

			#region interface
			IHandle Download(string baseUrl, string assetBundleName, string hash, IAsynchronousOperation<AssetBundle> operation);
			IHandle Download(string baseUrl, string assetBundleName, uint crc, IAsynchronousOperation<AssetBundle> operation);
			void Update();
			#endregion
		}
		#endregion
	}
}
