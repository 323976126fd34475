using DallaVo.Cache;
using System;
using System.Collections;
using UnityEngine;
using CacheModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;
using FilenameHelper = DallaVo.Helper.FilenameHelper;
using WaitModuleExtensions = DallaVo.Logic.Wait.WaitModuleExtensions;

namespace DallaVo.Ui
{
	/// <summary>
	/// Properties for displaying an image by URL.
	/// 
	/// Allows specifying a cacheFolder to cache the image data into.
	/// </summary>
	public class UiDataStorageNodeImageUrl : UiDataStorageNodeRawImage
	{
		[SerializeField] private StringValue imageUrl;
		/// <summary>
		/// Cache folder - when assigned, downloaded image data is cached into it.
		/// </summary>
		public StringValue cacheFolder;
		private IHandle handle;
		private Coroutine coroutine;
		private WWW download;
		private DallaVo.Cache.CacheManager.IFilePath downloadFilePath;
		private DallaVo.Cache.CacheManager CacheManager { get { return Manager.CacheManager; } }

		public virtual string Url
		{
			set
			{
				if(!imageUrl.Assigned || imageUrl.Value != value)
				{
					imageUrl.Value = value;

					Cancel();

					handle = ReadFromCacheOrDownload(imageUrl.Value, readCoroutine =>
					{
						handle = null;
						coroutine = readCoroutine;
					});
				}
			}
		}

		private void Cancel()
		{
			if (handle != null)
			{
				handle.Cancel();
			}
			else if(coroutine != null)
			{
				Manager.StopCoroutine(coroutine);
				if (downloadFilePath != null)
				{
					downloadFilePath.Dispose();
					downloadFilePath = null;
				}
				if (download != null)
				{
					download.Dispose();
					download = null;
				}
			}
		}

		/// <summary>
		/// Waits for the WWW to download then stores it into the cache - if the image was originally sourced from the cache, dispose.
		/// </summary>
		/// <param name="www">Image to check</param>
		/// <param name="filePath">Path to the cache file</param>
		/// <param name="write">States if the www needs to write to the cache instead</param>
		private IEnumerator WaitForDownload(WWW www, DallaVo.Cache.CacheManager.IFilePath filePath, bool write)
		{
			download = www;
			downloadFilePath = filePath;

			yield return www;

			download = null;
			downloadFilePath = null;
			bool failed = !string.IsNullOrEmpty(www.error);

			if (filePath != null)
			{
				if (write && !failed)
				{
					WriteToCache(www, filePath);
				}
				else
				{
					filePath.Dispose();
				}
			}

			if (!failed)
			{
				texture.Value = www.texture;
			}
			www.Dispose();
			coroutine = null;
		}
		
		/// <summary>
		/// Gets the filepath from the CacheManager with callback so the IEnumerator coroutine can be cached.
		/// </summary>
		/// <param name="url">Image to find</param>
		/// <param name="onStarted">Callback including coroutine</param>
		/// <returns>Handle to call Cancel() on</returns>
		private IHandle ReadFromCacheOrDownload(string url, Action<Coroutine> onStarted)
		{
			if (cacheFolder.Assigned)
			{
				Action<DallaVo.Cache.CacheManager.IFilePath> fileAction = (filePath) =>
				{
					if (filePath.Exists)
					{
						string filePathUrl = FilenameHelper.GetFileUrl(filePath.Path);
						onStarted.Invoke(Manager.StartCoroutine(WaitForDownload(new WWW(filePathUrl), filePath, false)));
					}
					else
					{
						onStarted.Invoke(Manager.StartCoroutine(WaitForDownload(new WWW(url), filePath, true)));
					}
				};

				return CacheManager.GetPath(cacheFolder.Value, url, fileAction, null);
			}

			onStarted.Invoke(Manager.StartCoroutine(WaitForDownload(new WWW(url), null, false)));
			return null;
		}

		private void WriteToCache(WWW www, DallaVo.Cache.CacheManager.IFilePath filePath)
		{
			filePath.WriteAndDispose(www.bytes, null);
		}

		public void Unset()
		{
			Cancel();
			texture.Unset();
			imageUrl.Unset();
		}

		public override void OnShutdown()
		{
			Cancel();
			base.OnShutdown();
		}
	}
}
