/*
 * Notification after a touch lifts, holding the remaining touches and answering queries about them
 * by linear scans of that list.
 */
using System.Collections.Generic;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
	public class NotificationTouchedLifted : BaseNotification
	{
		public List<TouchData> RemainingTouches { get; private set; }

		/// <summary>
		/// True when every entry is Ended or Canceled, and also for an empty list; any other phase
		/// makes it false.
		/// </summary>
		public bool NoTouchesRemain
		{
			get
			{
				for (int i = 0; i < this.RemainingTouches.Count; i++)
				{
					TouchPhase phase = RemainingTouches[i].Phase;
					if (phase != TouchPhase.Ended && phase != TouchPhase.Canceled)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Needs a listed entry with this id that is not active; an id absent from the list gives
		/// false.
		/// </summary>
		public bool WasFingerIdLifted(int fingerId)
		{
			for (int i = 0; i < this.RemainingTouches.Count; i++)
			{
				if (RemainingTouches[i].FingerId == fingerId && !RemainingTouches[i].IsActive)
				{
					return true;
				}
			}
			return false;
		}

		public int RemainingActiveTouchesCount
		{
			get
			{
				int num = 0;
				for (int i = 0; i < this.RemainingTouches.Count; i++)
				{
					if (RemainingTouches[i].IsActive) {
						num++;
					}
				}
				return num;
			}
		}

		public NotificationTouchedLifted(List<TouchData> remainingTouches)
		{
			RemainingTouches = remainingTouches;
		}
	}
}
