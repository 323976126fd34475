/*
 * Provides the trigger objects that a TriggerMap stores: a base class holding a priority fixed at
 * construction, and an action trigger that casts each incoming notification to its type parameter
 * and passes it to the stored delegate.
 */
namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// A pure action trigger will always be triggered when the notification is called.
	/// </summary>
	public abstract class BaseNotificationTrigger<TNotification> : INotificationTrigger<TNotification>
		where TNotification : INotification
	{
		public int priority
		{
			get;
			private set;
		}

		protected BaseNotificationTrigger(int priority)
		{
			this.priority = priority;
		}

		public abstract void Invoke(INotification notification);
	}

	public class NotificationTriggerAction<TActionNotification> : BaseNotificationTrigger<TActionNotification>
		where TActionNotification : INotification
	{
		private System.Action<TActionNotification> action;

		public NotificationTriggerAction(System.Action<TActionNotification> action, int priority = 0) : base(priority)
		{
			this.action = action;
		}

		public override void Invoke(INotification notification)
		{
			// The cast holds when dispatch went through Trigger(INotification), because the map
			// key then equals the notification's runtime type.
			TActionNotification actionNotification = (TActionNotification)notification;
			action(actionNotification);
		}
	}
}
