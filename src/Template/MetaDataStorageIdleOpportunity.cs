/*
 * Shared columns for advert opportunities: offer window, run time and lockout in seconds, plus a
 * multiplier. Subclasses supply the Placement used in saved keys.
 */
using DallaVo.DataManagement;

namespace Template
{
	public abstract class MetaDataStorageIdleOpportunity : MetaDataStorageNode
	{
		[DataStorageNode.Column("Offer Duration")]
		public int offerDuration;
		[DataStorageNode.Column("Duration")]
		public int duration;
		[DataStorageNode.Column("Lockout")]
		public int lockout;
		[DataStorageNode.Column("Multiplier")]
		public float multiplier;
		
		public abstract string Placement { get; }

		/// <summary>
		/// Multiplier 2 and duration 30 show "x2 30s".
		/// </summary>
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return "x" + multiplier + " " + duration + "s";
		}
	}
}
