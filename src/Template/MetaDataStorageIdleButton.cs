/*
 * Menu button rows naming an IdleUpgrade type; the bottom-menu class binds the shared base to its
 * sheet.
 */
using DallaVo.DataManagement;
using UnityEngine;

namespace Template
{
	[DataStorageNode.Sheet("Bottom Menu")]
	public class MetaDataStorageIdleBottomButton : MetaDataStorageIdleButton { }

	public abstract class MetaDataStorageIdleButton : MetaDataStorageNode
	{
		[DataStorageNode.Column("Type")]
		public IdleUpgrade type;

		public override bool NicifyDisplayName => true;

		/// <summary>
		/// The label is the upgrade type's enum name.
		/// </summary>
		public override string GetDisplayName(int index, DataStorageNode[] nodeList)
		{
			return type.ToString();
		}
	}
}
