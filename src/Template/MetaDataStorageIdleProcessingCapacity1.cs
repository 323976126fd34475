/*
 * Binds capacity upgrade rows to the "Processing Capacity 1" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Processing Capacity 1")]
	public class MetaDataStorageIdleProcessingCapacity1 : MetaDataStorageIdleCapacity { }
}
