/*
 * Carries the touch list for a notification about an added touch, and counts the entries whose
 * IsActive flag is set.
 */
using System.Collections.Generic;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
	public class NotificationAdditionalTouchBegun : BaseNotification
	{
		public List<TouchData> CurrentTouches { get; private set; }

		/// <summary>
		/// Recounted by a full scan on every read, so it reflects later edits to the stored list;
		/// an empty list gives 0.
		/// </summary>
		public int ActiveTouchesCount
		{
			get
			{
				int num = 0;
				for (int i = 0; i < this.CurrentTouches.Count; i++)
				{
					if (CurrentTouches[i].IsActive) {
						num++;
					}
				}
				return num;
			}
		}

		public NotificationAdditionalTouchBegun(List<TouchData> currentTouches)
		{
			CurrentTouches = currentTouches;
		}
	}
}
