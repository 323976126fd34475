/*
 * Binds rate upgrade rows to the "Processing Rate" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Processing Rate")]
	public class MetaDataStorageIdleProcessingRate : MetaDataStorageIdleRate { }
}
