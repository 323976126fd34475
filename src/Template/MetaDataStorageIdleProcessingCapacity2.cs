/*
 * Binds capacity upgrade rows to the "Processing Capacity 2" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Processing Capacity 2")]
	public class MetaDataStorageIdleProcessingCapacity2 : MetaDataStorageIdleCapacity { }
}
