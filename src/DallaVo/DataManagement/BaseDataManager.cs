/*
 * Loads data storage objects by file name through the asset manager, keeps them as children of
 * this manager and answers typed lookups over them. Each Load method wraps a completion callback
 * in an asynchronous operation via CloneAsset. When the clone finishes, the callback records the
 * storage, either in one of two localisation slots or in a dictionary keyed by file name, and
 * reparents it under this transform. The lookups search those records, and OnShutdown unloads and
 * destroys them. OnRegister must have run before any Load call, because CloneAsset goes through
 * assetManager.
 */
using DallaVo.Tools.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.DataManagement
{
  using xAssetManager = DallaVo.AssetManagement.AssetManager;
  using xAssetHandle = DallaVo.AssetManagement.AssetManager.IHandle;
  using DallaVo.Hierarchy;

  public abstract class BaseDataManager : Manager
  {
    /// <summary>
    /// Remote localisation table, set by LoadLocalisationStorage; Translate prefers it over the
    /// local one below.
    /// </summary>
    private LocalisationDataStorage localisationDataStorage = null;
    private LocalisationDataStorage localLocalisationDataStorage = null;
    /// <summary>
    /// Filled only when each clone completes, so a lookup made before then cannot see that file.
    /// </summary>
    private Dictionary<string, ApplicationDataStorage> applicationDataByFileName = new Dictionary<string, ApplicationDataStorage>();
    private Dictionary<string, MetaDataStorage> metaDataByFileName = new Dictionary<string, MetaDataStorage>();

    public abstract void LoadRemoteData(Action onCompleteCallback);

    protected xAssetManager assetManager { get; private set; }
    public DebugManager DebugManager { get; private set; }

    protected override void OnRegister()
    {
      base.OnRegister();

      assetManager = Initialiser.AcquireManager<xAssetManager>();
      DebugManager = Initialiser.AcquireManager<DebugManager>();
    }

    protected override void OnActivate(bool firstActivation)
    {
      base.OnActivate(firstActivation);
    }

    protected override void OnDeactivate()
    {
      base.OnDeactivate();
    }

    /// <summary>
    /// Uses the remote table once it has loaded and falls back to the local one otherwise; at least
    /// one of the two must have loaded before the first call.
    /// </summary>
    public string Translate(string key)
    {
      if (localisationDataStorage != null)
      {
        return localisationDataStorage.Translate(key);
      }
      else
      {
        return localLocalisationDataStorage.Translate(key);
      }
    }

    /// <summary>
    /// The handle is returned at once; the field is set later, when the asset manager completes the
    /// clone and runs the callback.
    /// </summary>
    protected xAssetHandle LoadLocalLocalisationStorage(xAssetHandle parentHandle, string fileName)
    {
      System.Action<LocalisationDataStorage> completionCallback = (dataStorage) =>
      {

        localLocalisationDataStorage = dataStorage;
        dataStorage.transform.parent = transform;
      };

      return this.CloneAsset<LocalisationDataStorage>(fileName, completionCallback, parentHandle);
    }

    protected xAssetHandle LoadLocalisationStorage(xAssetHandle parentHandle, string fileName)
    {
      System.Action<LocalisationDataStorage> completionCallback = (dataStorage) =>
      {

        localisationDataStorage = dataStorage;
        dataStorage.transform.parent = transform;
      };

      return this.CloneAsset<LocalisationDataStorage>(fileName, completionCallback, parentHandle);
    }

    protected xAssetHandle LoadMetaDataStorage(xAssetHandle parentHandle, string fileName)
    {
      Action<MetaDataStorage> completionCallback = (dataStorage) =>
        {
          // Dictionary.Add throws on a repeated key, so loading the same file name twice fails
          // when the second clone completes.
          metaDataByFileName.Add(fileName, dataStorage);
          dataStorage.transform.parent = transform;
        };

      return this.CloneAsset<MetaDataStorage>(fileName, completionCallback, parentHandle);
    }

    /// <summary>
    /// Builds a one-off operation whose completionAction receives the cloned object, then hands it
    /// to the asset manager with the parent handle; the handle returned here is what each Load
    /// method passes back.
    /// </summary>
    private xAssetHandle CloneAsset<T>(string fileName, System.Action<T> cloneCallback, xAssetHandle parentHandle) where T : UnityEngine.Object
    {
      var operation = new DefaultAsynchronousOperation<T>();
      operation.completionAction += cloneCallback;

      return assetManager.CloneAsset<T>(fileName, operation, parentHandle);
    }

    protected xAssetHandle LoadApplicationDataStorage(xAssetHandle parentHandle, string fileName)
    {
      Action<ApplicationDataStorage> completionCallback = (dataStorage) =>
      {
        applicationDataByFileName.Add(fileName, dataStorage);
        dataStorage.transform.parent = transform;
      };

      return this.CloneAsset<ApplicationDataStorage>(fileName, completionCallback, parentHandle);
    }

    protected List<TDataStorage> GetMetaDataStorage<TDataStorage>() where TDataStorage : MetaDataStorageNode
    {
      // Returns the first sheet that has any matching nodes rather than merging across sheets; if
      // two sheets hold the type, which one wins follows dictionary enumeration order, which is
      // not guaranteed.
      foreach (var fileName in metaDataByFileName.Keys)
      {
        var list = metaDataByFileName[fileName].GetDataStorage<TDataStorage>();

        if (list.Count > 0)
        {
          return list;
        }
      }

      // Reached when no sheet holds the type, including when no sheet has loaded yet.
      throw new ArgumentException("The data type you are looking for was not found in any of the meta data sheets: " + typeof(TDataStorage).Name);
    }

    protected List<TDataStorage> GetApplicationDataStorage<TDataStorage>() where TDataStorage : ApplicationDataStorageNode
    {
      foreach (var fileName in applicationDataByFileName.Keys)
      {
        var list = applicationDataByFileName[fileName].GetDataStorage<TDataStorage>();

        if (list.Count > 0)
        {
          return list;
        }
      }

      throw new ArgumentException("The data type you are looking for was not found in any of the application data sheets: " + typeof(TDataStorage).Name);
    }

    public TDataStorage GetSingleApplicationDataStorage<TDataStorage>() where TDataStorage : ApplicationDataStorageNode
    {
      var list = GetApplicationDataStorage<TDataStorage>();

      // An empty result never reaches this check because GetApplicationDataStorage throws first;
      // two matching nodes in one sheet give "currently 2".
      if (list.Count != 1)
      {
        throw new InvalidOperationException("There must be exactly 1: " + typeof(TDataStorage).Name + " data entry (currently " + list.Count + ")");
      }

      return list[0];
    }

    /// <summary>
    /// Called as the managed transitions from <see cref="Status.Active" /> to <see cref="Status.Shutting_Down" />.
    /// Put here any logic that must be executed prior to deactivating the manager.
    /// </summary>
    protected override void OnShutdown()
    {
      // Meta and application storages are unloaded before their GameObjects are destroyed; the
      // localisation storages are only destroyed.
      foreach (var fileName in metaDataByFileName.Keys)
      {
        metaDataByFileName[fileName].Unload();
        HierarchyHelper.Destroy(metaDataByFileName[fileName].gameObject);
      }

      foreach (var fileName in applicationDataByFileName.Keys)
      {
        applicationDataByFileName[fileName].Unload();
        HierarchyHelper.Destroy(applicationDataByFileName[fileName].gameObject);
      }

      if (localisationDataStorage != null)
      {
        HierarchyHelper.Destroy(localisationDataStorage.gameObject);
      }

      if (localLocalisationDataStorage != null)
      {
        HierarchyHelper.Destroy(localLocalisationDataStorage.gameObject);
      }

      // Base shutdown runs last, after every owned storage object is gone.
      base.OnShutdown();
    }
  }
}
