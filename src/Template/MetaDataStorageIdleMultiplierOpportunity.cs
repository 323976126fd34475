/*
 * Multiplier opportunity row whose id builds its placement, e.g. "timed_income_boost_2", and links
 * it to the upgrade with the next id.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Multiplier Opportunities")]
	public class MetaDataStorageIdleMultiplierOpportunity : MetaDataStorageIdleOpportunity
	{
		[DataStorageNode.Column("ID")]
		public int id;

		public override string Placement => "timed_income_boost_" + id.ToString().ToLower();

		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return "Multiplier " + base.GetDisplayName(index, nodeList);
		}
	}
}
