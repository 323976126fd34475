/*
 * Binds localisation nodes to the "Ornaments" and "Worlds" sheets.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Ornaments")]
	public class LocalisationOrnaments : LocalisationDataStorageNode { }

	[DataStorageNode.Sheet("Worlds")]
	public class LocalisationWorlds : LocalisationDataStorageNode { }
}
