/*
 * Product upgrade rows from the "Product" sheet, each adding a value.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Product")]
	public class MetaDataStorageIdleProduct : MetaDataStorageIdleUpgrade
	{
		[DataStorageNode.Column("Value")]
		public double value;
	}
}
