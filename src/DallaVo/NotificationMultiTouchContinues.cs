/*
 * Notification that wraps the list of continuing touches; the list is stored by reference, not
 * copied.
 */
using System.Collections.Generic;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
	public class NotificationMultiTouchContinues : BaseNotification
	{
		public List<TouchData> Touches { get; private set; }

		public NotificationMultiTouchContinues(List<TouchData> touches)
		{
			Touches = touches;
		}
	}
}
