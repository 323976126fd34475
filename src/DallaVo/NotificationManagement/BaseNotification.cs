using DallaVo.Helper;

namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// Base class for all notification objects, inhert from this to create new custom notifications.
	/// </summary>
	public abstract class BaseNotification : INotification
	{
		public override string ToString()
		{
			return TypeHelper.GetDebugString(this);
		}
	}
}
