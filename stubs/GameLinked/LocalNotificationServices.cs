// Stands in for the device's local notification service (the OS scheduler is not rebuilt) behind
// ILocalNotificationServices: it keeps what is scheduled, by identifier, with the time each is due, and
// reports notifications as enabled once initialised. Compiled with the game assembly, as it implements
// the game's own interface.
using System;
using System.Collections.Generic;

namespace DallaVo.LocalNotifications
{
	internal class LocalNotificationServices : ILocalNotificationServices
	{
		private readonly Dictionary<int, KeyValuePair<DateTime, LocalNotification>> scheduledByIdentifier = new Dictionary<int, KeyValuePair<DateTime, LocalNotification>>();

		public NotificationsEnabledState NotificationsEnabled { get; private set; }

		public void Initialise(LocalNotificationManager manager, Action onComplete)
		{
			NotificationsEnabled = NotificationsEnabledState.Enabled;
			onComplete?.Invoke();
		}

		public void Shutdown()
		{
		}

		public void CancelAllLocalNotifications()
		{
			scheduledByIdentifier.Clear();
		}

		public void CancelLocalNotification(int notificationId)
		{
			scheduledByIdentifier.Remove(notificationId);
		}

		public void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduledByIdentifier[notification.Identifier] = new KeyValuePair<DateTime, LocalNotification>(DateTime.UtcNow + notification.FireTime, notification);
		}
	}
}
