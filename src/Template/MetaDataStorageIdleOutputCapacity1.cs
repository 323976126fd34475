/*
 * Binds capacity upgrade rows to the "Output Capacity 1" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Output Capacity 1")]
	public class MetaDataStorageIdleOutputCapacity1 : MetaDataStorageIdleCapacity { }
}
