/*
 * Binds capacity upgrade rows to the "Output Capacity 2" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Output Capacity 2")]
	public class MetaDataStorageIdleOutputCapacity2 : MetaDataStorageIdleCapacity { }
}
