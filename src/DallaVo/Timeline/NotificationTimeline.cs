/*
 * Notifications sent when a timeline starts and ends, holding the name of its director. The
 * NotificationTriggerPlayableAsset finds them by name ("Notification" + its NotificationType), so
 * they sit in the global namespace.
 */
using DallaVo.NotificationManagement;

public class NotificationTimelineStart : BaseNotification
{
	public readonly string SceneName;

	public NotificationTimelineStart(string sceneName)
	{
		SceneName = sceneName;
	}
}

public class NotificationTimelineEnd : BaseNotification
{
	public readonly string SceneName;

	public NotificationTimelineEnd(string sceneName)
	{
		SceneName = sceneName;
	}
}
