/*
 * Binds capacity upgrade rows to the "Input Capacity 1" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Input Capacity 1")]
	public class MetaDataStorageIdleInputCapacity1 : MetaDataStorageIdleCapacity { }
}
