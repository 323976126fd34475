using DallaVo.NotificationManagement;

namespace DallaVo.LocalNotifications
{
	/// <summary>
	/// Sent when the user's permission for local notifications is first known or has changed.
	/// </summary>
	public class NotificationLocalNotificationsEnabledStatusChanged : BaseNotification
	{
		public NotificationsEnabledState NewStatus { get; private set; }
		public bool IsRegisteringForServiceForFirstTime { get; private set; }

		public NotificationLocalNotificationsEnabledStatusChanged(NotificationsEnabledState newStatus, bool isRegisteringForServiceForFirstTime)
		{
			NewStatus = newStatus;
			IsRegisteringForServiceForFirstTime = isRegisteringForServiceForFirstTime;
		}
	}
}
