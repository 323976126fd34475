using System;
using System.Collections.Generic;
using DallaVo.DataManagement;
using UnityEngine;

namespace DallaVo.Ui
{
	/// <summary>
	/// The nodes of one panel (or of an asset shared by panels); initialising it binds every node to
	/// the UiManager, and nodes can be cloned into it or removed at run time.
	/// </summary>
	public class UiDataStorageAsset : DataStorageAsset
	{
		[SerializeField]
		private bool persistent;

		public bool Persistent { get { return persistent; } }

		public UiManager Manager { get; private set; }

		public override Type BaseNodeType { get { return typeof(UiDataStorageNode); } }

		public List<UiDataStorageNode> UiDataStorage { get { return GetDataStorageList<UiDataStorageNode>(); } }

		public void Initialise(UiManager manager)
		{
			Manager = manager;

			List<UiDataStorageNode> nodeList = UiDataStorage;
			foreach (UiDataStorageNode node in nodeList)
			{
				node.asset = this;
			}

			foreach (UiDataStorageNode node in nodeList)
			{
				node.OnInitialise();
			}
		}

		public void Shutdown()
		{
			foreach (UiDataStorageNode node in UiDataStorage)
			{
				node.OnShutdown();
			}

			Manager = null;
		}

		public UiDataStorageNode AddNode(ref UiDataStorageNode.ReferenceMap referenceMap, Type type, UiDataStorageNode template, string customIdentifier)
		{
			UiDataStorageNode node = (UiDataStorageNode)Instantiate(template);
			node.customIdentifier = customIdentifier;
			node.asset = this;

			DataStorageNode[] nodeList;
			nodeMap.TryGetValue(type.Name, out nodeList);
			List<DataStorageNode> newList = new List<DataStorageNode>(nodeList ?? new DataStorageNode[0]);
			newList.Add(node);
			nodeMap[type.Name] = newList.ToArray();

			node.OnAddNode(ref referenceMap);

			if (Manager != null)
			{
				node.OnInitialise();
			}

			return node;
		}

		public void RemoveNode(Type type, UiDataStorageNode node)
		{
			DataStorageNode[] nodeList;
			if (nodeMap.TryGetValue(type.Name, out nodeList) && Array.IndexOf(nodeList, node) >= 0)
			{
				nodeMap[type.Name] = Array.FindAll(nodeList, item => item != node);

				node.OnRemoveNode();
				node.OnShutdown();
				Destroy(node);
			}
		}
	}

	/// <summary>
	/// The data asset of the ui configuration prefab.
	/// </summary>
	public class UiConfigurationDataStorageAsset : UiDataStorageAsset
	{
	}

	/// <summary>
	/// Limits a node field (or array) to nodes of the given types.
	/// </summary>
	public class UiDataStorageNodeFilterAttribute : PropertyAttribute
	{
		public readonly Type[] TypeList;

		public UiDataStorageNodeFilterAttribute(params Type[] typeList)
		{
			TypeList = typeList;
		}
	}
}
