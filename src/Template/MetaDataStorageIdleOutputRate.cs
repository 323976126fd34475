/*
 * Binds rate upgrade rows to the "Output Rate" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Output Rate")]
	public class MetaDataStorageIdleOutputRate : MetaDataStorageIdleRate { }
}
