namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// A trigger bound to the notification type it is registered for.
	/// </summary>
	public interface INotificationTrigger<TNotification> : INotificationTrigger
		where TNotification : INotification
	{
	}
}
