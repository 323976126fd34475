using DallaVo.Tools.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
namespace DallaVo.DataManagement
{
  public class DataStorageAsset : UnityScriptableObject, ISerializationCallbackReceiver
  {
    private List<DataStorageNode> originalNodeAssetList;

    private BitField filterBitFieldMask;

    [SerialiseInclude]
    protected Dictionary<string, DataStorageNode[]> nodeMap = new Dictionary<string, DataStorageNode[]>();

    [SerializeField]
    [HideInInspector]
    private string[] dataStorageTypeList = new string[0];

    /// <summary>
    /// Unity seems to deal with lists fine, but not dictionaries.  The map becomes null upon a code-reload.
    /// </summary>
    [System.Serializable]
    private class Entry
    {
      public string key;
      public DataStorageNode[] value;

      public Entry(string name, DataStorageNode[] nodeList)
      {
        key = name;
        value = nodeList;
      }
    }

    [SerializeField]
    [HideInInspector]
    private Entry[] mapEntryList = null;

    public string[] DataStorageTypes { get { return dataStorageTypeList; } }

    [DebugLogging.Category]
    public static readonly string LogCategory = typeof(DataStorageAsset).FullName;

    public event Action<DataStorageNode> editorNodeChanged;

    public virtual Type BaseNodeType { get { return typeof(DataStorageNode); } }
    public virtual string[] NamePrefixList { get { return new string[] { "DataStorage" }; } }
    #region ISerialisationCallbackReceiver
    public virtual void OnBeforeSerialize()
    {
      var entryList = new List<Entry>();

      foreach (var type in nodeMap.Keys)
      {
        var nodeList = nodeMap[type];

        if (nodeList.Length > 0)
        {
          entryList.Add(new Entry(type, nodeList));
        }
      }

      mapEntryList = entryList.ToArray();

    }

    public virtual void OnAfterDeserialize()
    {
      nodeMap.Clear();
      originalNodeAssetList = new List<DataStorageNode>();

      foreach (var entry in mapEntryList)
      {
        var nodeList = entry.value;

        if (nodeList.Length > 0)
        {
          nodeMap.Add(entry.key, nodeList);

          foreach (var node in nodeList)
          {
            originalNodeAssetList.Add(node);
          }
        }
      }
    }
    #endregion

    public List<DataStorageNode> DataStorage
    {
      get
      {
        var dataStorage = new List<DataStorageNode>();
        foreach (var nodeList in nodeMap.Values)
        {
          dataStorage.AddRange(nodeList);
        }

        return dataStorage;
      }
    }

    protected List<TDataStorageNode> GetDataStorageList<TDataStorageNode>() where TDataStorageNode : DataStorageNode
    {
      var dataStorageList = new List<TDataStorageNode>();

      foreach (var nodeList in nodeMap.Values)
      {
        foreach (var node in nodeList)
        {
          dataStorageList.Add((TDataStorageNode)node);
        }
      }

      return dataStorageList;
    }

    public DataStorageNode[] GetSpecificDataStorage<TDataStorage>() where TDataStorage : DataStorageNode
    {
      DataStorageNode[] returnList;
      if (nodeMap.TryGetValue(typeof(TDataStorage).Name, out returnList))
      {
        return returnList;
      }

      return new DataStorageNode[0];
    }

    public void Unload()
    {
      foreach (var node in originalNodeAssetList)
      {
        Resources.UnloadAsset(node);
      }

      Resources.UnloadAsset(this);
      originalNodeAssetList = null;
    }

    public void OnEditorNodeChanged(DataStorageNode node)
    {
      if (editorNodeChanged != null)
      {
        editorNodeChanged(node);
      }
    }
  }
}
