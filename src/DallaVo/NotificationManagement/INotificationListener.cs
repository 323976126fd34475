namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// Marks an object that listens for notifications; the object itself identifies its
	/// registrations.
	/// </summary>
	public interface INotificationListener
	{
	}
}
