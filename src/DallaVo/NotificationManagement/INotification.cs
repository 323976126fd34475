namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// Marks a notification that the NotificationManager can dispatch; listeners are matched on its
	/// exact runtime type.
	/// </summary>
	public interface INotification
	{
	}
}
