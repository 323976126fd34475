/*
 * Keeps an ordered list of nodes plus a dirty flag that every add, remove or sort sets.
 * AcquireModified reads the flag and clears it. The list is created only in Awake, so Awake must
 * run before any other member is used.
 */
using System;
using System.Collections.Generic;
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeListOrder : UiDataStorageNode
	{
		List<UiDataStorageNode> nodeList;
		bool modified;

		protected virtual void Awake()
		{
			nodeList = new List<UiDataStorageNode>();
		}

		public void AddNode(UiDataStorageNode node)
		{
			nodeList.Add(node);
			modified = true;
		}

		public void RemoveNode(UiDataStorageNode node)
		{
			nodeList.Remove(node);
			modified = true;
		}

		public int GetIndex(UiDataStorageNode node)
		{
			// Returns the first matching position, or -1 when the node is absent.
			return nodeList.FindIndex(item => item == node);
		}

		/// <summary>
		/// Returns true at most once per batch of changes, so a caller can rebuild only when
		/// something moved.
		/// </summary>
		public bool AcquireModified()
		{
			bool wasModified = modified;
			modified = false;
			return wasModified;
		}

		public void Sort(Func<UiDataStorageNode, UiDataStorageNode, int> compare)
		{
			// Uses List.Sort, which is not stable: nodes that compare equal may swap places.
			nodeList.Sort(new Comparer(compare));
			modified = true;
		}

		private class Comparer : IComparer<UiDataStorageNode>
		{
			private readonly Func<UiDataStorageNode, UiDataStorageNode, int> CompareFunction;

			public Comparer(Func<UiDataStorageNode, UiDataStorageNode, int> compare)
			{
				CompareFunction = compare;
			}

			public int Compare(UiDataStorageNode left, UiDataStorageNode right)
			{
				return CompareFunction(left, right);
			}
		}
	}
}
