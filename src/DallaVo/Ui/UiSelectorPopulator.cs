/*
 * Base for populators that react to a selector node's current state. It stores the node, reports
 * it as Node, and makes Setup succeed only once a node is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DallaVo.Ui
{
	public abstract class UiSelectorPopulator : UiPopulator
	{
		[SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
		protected UiDataStorageNodeSelector selectorData;
		public override UiDataStorageNode Node { get { return selectorData; } }

		protected override bool Setup()
		{
			return selectorData != null;
		}

		public override void Register(UiDataStorageNode node)
		{
			selectorData = (UiDataStorageNodeSelector)node;
		}
		/// <summary>
		/// The empty default leaves the populator unchanged; the enable selector overrides it to
		/// remove the given objects from its lists.
		/// </summary>
		public virtual void Dereference(HashSet<GameObject> dereferenceGameObjectSet, HashSet<Component> componentList) { }
	}
}
