namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// An object that can both register listeners and trigger notifications.
	/// </summary>
	public interface IListenAndNotify : INotificationListenerComplete, INotifier
	{
	}
}
