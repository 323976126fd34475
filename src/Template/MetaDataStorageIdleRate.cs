/*
 * Base for rate upgrade sheets, adding a double multiplier per row.
 */
namespace Template
{
	public abstract class MetaDataStorageIdleRate : MetaDataStorageIdleUpgrade
	{
		[DallaVo.DataManagement.DataStorageNode.Column("Multiplier")]
		public double multiplier;
	}
}
