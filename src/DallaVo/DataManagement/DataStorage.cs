/*
 * Scene object that holds a serialized DataStorageAsset and offers typed views of its nodes;
 * subclasses narrow the expected asset class through AssetType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.DataManagement
{
  public class DataStorage : UnityBehaviour
  {
    [HideInInspector]
    [SerializeField]
    protected DataStorageAsset asset;

    public virtual Type AssetType { get { return typeof(DataStorageAsset); } }

    public static class DataModuleExtensions { }

    public void Unload()
    {
      asset.Unload();
    }

    /// <summary>
    /// Filters with an "is" test, so nodes of subclasses of TDataStorage match too; the asset
    /// rebuilds its flat node list from the node map on every call.
    /// </summary>
    public List<TDataStorage> GetDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
    {
      var dataList = asset.DataStorage;
      var filteredList = new List<TDataStorage>();

      foreach (var data in dataList)
      {
        if (data is TDataStorage)
        {
          filteredList.Add(data as TDataStorage);
        }
      }

      return filteredList;
    }

    public TDataStorage GetSingleDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
    {
      var list = GetDataStorage<TDataStorage>();

      // Zero matches also land here, since GetDataStorage returns an empty list instead of
      // throwing.
      if (list.Count != 1)
      {
        throw new InvalidOperationException("There must be exactly 1: " + typeof(TDataStorage).Name + " data entry (currently " + list.Count + ")");
      }

      return list[0];
    }

  }

}
