/*
 * Base for capacity upgrade sheets, adding an integer amount per row.
 */
namespace Template
{
	public abstract class MetaDataStorageIdleCapacity : MetaDataStorageIdleUpgrade
	{
		[DallaVo.DataManagement.DataStorageNode.Column("Amount")]
		public int amount;
	}
}
