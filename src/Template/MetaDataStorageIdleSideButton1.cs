/*
 * Binds menu button rows to the "Side Menu 1" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Side Menu 1")]
	public class MetaDataStorageIdleSideButton1 : MetaDataStorageIdleButton { }
}
