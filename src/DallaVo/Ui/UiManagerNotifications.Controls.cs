/*
 * Notifications for UI control events: a button notification carries the button's data node, and a
 * toggle notification carries the toggle's data node plus a ticked flag.
 */
using DallaVo.NotificationManagement;
using System;

namespace DallaVo.Ui
{
	public class UiButtonNotification : BaseNotification
	{
		public readonly UiDataStorageNodeButton Data;
		public UiButtonNotification(UiDataStorageNodeButton buttonData)
		{
			Data = buttonData;
		}
	}

	public class UiToggleNotification : BaseNotification
	{
		public readonly UiDataStorageNodeToggle Data;
		public readonly Boolean Ticked;
		public UiToggleNotification(UiDataStorageNodeToggle toggleData, Boolean isTicked)
		{
			Data = toggleData;
			Ticked = isTicked;
		}
	}
}
