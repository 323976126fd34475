using System;

namespace DallaVo.LocalNotifications
{
	/// <summary>
	/// A notification for the device to show after a delay, even when the application is not running.
	/// Scheduling one with the identifier of another replaces it.
	/// </summary>
	public class LocalNotification
	{
		public TimeSpan FireTime { get; private set; }
		public int Identifier { get; private set; }
		public string Title { get; private set; }
		public string Text { get; private set; }

		public LocalNotification(TimeSpan fireTime, int identifier, string title, string text)
		{
			FireTime = fireTime;
			Identifier = identifier;
			Title = title;
			Text = text;
		}
	}
}
