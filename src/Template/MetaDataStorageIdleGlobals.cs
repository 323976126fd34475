/*
 * Single-row "Globals" sheet of tuning values, always labelled "Globals".
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.SingleElement]
	[DataStorageNode.Sheet("Globals")]
	public class MetaDataStorageIdleGlobals : MetaDataStorageNode
	{
		[DataStorageNode.Column("Cycle Time")]
		public float cycleTime;
		[DataStorageNode.Column("Minimum Offline Time")]
		public int minimumOfflineTime;
		[DataStorageNode.Column("Maximum Offline Time")]
		public int maximumOfflineTime;
		[DataStorageNode.Column("Offline Advert Multiplier")]
		public double offlineAdvertMultiplier;
		[DataStorageNode.Column("Level Up Advert Multiplier")]
		public double levelUpAdvertMultiplier;
		[DataStorageNode.Column("Initial Currency")]
		public double initialCurrency;
		/// <summary>
		/// The opportunity manager reads this once at initialisation: the seconds after any
		/// opportunity ends before another can be offered.
		/// </summary>
		[DataStorageNode.Column("Minimum Opportunity Lockout")]
		public int minimumOpportunityLockout;

		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return "Globals";
		}
	}
}
