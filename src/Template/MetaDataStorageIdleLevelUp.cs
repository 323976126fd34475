/*
 * One row per level from the "Level Up" sheet, holding its XP value and reward.
 */
using DallaVo.DataManagement;

namespace Template
{
	[DataStorageNode.Sheet("Level Up")]
	public class MetaDataStorageIdleLevelUp : MetaDataStorageNode
	{
		[DataStorageNode.Column("XP")]
		public int xp;
		[DataStorageNode.Column("Reward")]
		public double reward;

		/// <summary>
		/// Index 0 with xp 100 and reward 50 shows "Lv 1 @ XP 100 $50".
		/// </summary>
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return "Lv " + (index + 1) + " @ XP " + xp + " $" + reward;
		}
	}
}
