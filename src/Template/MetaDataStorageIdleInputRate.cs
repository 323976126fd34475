/*
 * Binds rate upgrade rows to the "Input Rate" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Input Rate")]
	public class MetaDataStorageIdleInputRate : MetaDataStorageIdleRate { }
}
