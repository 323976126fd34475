/*
 * Binds capacity upgrade rows to the "Input Capacity 2" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Input Capacity 2")]
	public class MetaDataStorageIdleInputCapacity2 : MetaDataStorageIdleCapacity { }
}
