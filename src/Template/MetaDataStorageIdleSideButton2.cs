/*
 * Binds menu button rows to the "Side Menu 2" sheet.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Side Menu 2")]
	public class MetaDataStorageIdleSideButton2 : MetaDataStorageIdleButton { }
}
