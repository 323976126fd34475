/*
 * Base upgrade row with cost and display columns; its label is "Level " plus the zero-based index,
 * e.g. "Level 0".
 */
using DallaVo.DataManagement;

namespace Template
{
	public abstract class MetaDataStorageIdleUpgrade : MetaDataStorageNode
	{
		[DataStorageNode.Column("Cost")]
		public double cost;
		[DataStorageNode.Column("Display")]
		public double display;

		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return "Level " + index;
		}
	}
}
