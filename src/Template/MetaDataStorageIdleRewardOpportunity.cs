/*
 * Reward opportunity row. Its placement is the same constant for every row, so all rewards share
 * one pair of saved offered and accepted keys in the opportunity manager.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Reward Opportunities")]
	public class MetaDataStorageIdleRewardOpportunity : MetaDataStorageIdleOpportunity
	{
		public enum Type
		{
			Product
		}

		[DataStorageNode.Column("Type")]
		public Type type;


		public override string Placement => "random_placement";
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return type.ToString() + " reward " + base.GetDisplayName(index, nodeList);
		}
	}
}
