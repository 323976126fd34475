/*
 * Boost opportunity row whose Type chooses which multiplier it feeds. Its placement is the
 * lowercased type plus "_boost", e.g. "income_boost", and all rows of one type share it.
 */
using UnityEngine;
using System;
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Boost Opportunities")]
	public class MetaDataStorageIdleBoostOpportunity : MetaDataStorageIdleOpportunity
	{
		public enum Type
		{
			XP,
			Income,
			Speed
		}

		[DataStorageNode.Column("Type")]
		public Type type;

		public override string Placement => type.ToString().ToLower() + "_boost";

		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return type.ToString() + " boost " + base.GetDisplayName(index, nodeList);
		}
	}
}
