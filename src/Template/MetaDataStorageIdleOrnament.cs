/*
 * Ornament row with its unlock level and world index.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Ornaments")]
	public class MetaDataStorageIdleOrnament : MetaDataStorageNode
	{
		[DataStorageNode.Column("ID")]
		public string id;
		[DataStorageNode.Column("Unlock Level")]
		public int unlockLevel;
		[DataStorageNode.Column("World")]
		public int world;
		/// <summary>
		/// upgradeCost collects the Cost column from "Ornament Upgrades" rows whose upgrade ID and
		/// world match this row.
		/// </summary>
		[DataStorageNode.SelectColumn("Ornament Upgrades", "Cost", "where [>Upgrade ID<] = '{ID}' and [>Upgrade World<] = {World}")]
		public double[] upgradeCost;
		
		/// <summary>
		/// World is zero-based, so world 0 shows as "on world 1".
		/// </summary>
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return id + " on world " + (world + 1);
		}
	}
}
