namespace DallaVo.NotificationManagement
{
	/// <summary>
	/// A predicate based trigger will only trigger when the predicate returns true for the notification which
	/// triggered this trigger.
	/// </summary>
	public class NotificationTriggerPredicate<TActionNotification, TPredicateNotification> : NotificationTriggerAction<TActionNotification>
		where TActionNotification : TPredicateNotification
		where TPredicateNotification : INotification
	{
		private System.Predicate<TPredicateNotification> predicate;

		public NotificationTriggerPredicate(System.Action<TActionNotification> action, System.Predicate<TPredicateNotification> predicate, int priority = 0) : base(action, priority)
		{
			this.predicate = predicate;
		}

		public override void Invoke(INotification notification)
		{
			TPredicateNotification predicateNotification = (TPredicateNotification)notification;
			if (predicate(predicateNotification))
			{
				base.Invoke(notification);
			}
		}
	}
}
