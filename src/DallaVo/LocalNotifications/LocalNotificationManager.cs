/*
 * Schedules the application's local notifications through the device's notification service.
 * Registering (which on iOS asks the user's permission) initialises the service; once a user has
 * registered, later sessions initialise it on activation. Whenever the service's enabled state is
 * first known or has changed since it was last seen (checked after initialising and on resume),
 * NotificationLocalNotificationsEnabledStatusChanged is sent.
 */
using UnityEngine;

namespace DallaVo.LocalNotifications
{
	public class LocalNotificationManager : Manager
	{
		private const string RegisteredKey = "LocalNotificationsRegistered";
		private const string EnabledStateKey = "LocalNotificationsEnabledState";

		private ILocalNotificationServices services;
		private bool initialising;
		private bool initialised;

		protected override void OnInitialise()
		{
			base.OnInitialise();

			services = new LocalNotificationServices();
		}

		protected override void OnActivate(bool firstActivation)
		{
			base.OnActivate(firstActivation);

			if (firstActivation && (Application.platform != RuntimePlatform.IPhonePlayer || PlayerPrefs.HasKey(RegisteredKey)))
			{
				RegisterForNotifications();
			}
		}

		protected override void OnShutdown()
		{
			services.Shutdown();

			base.OnShutdown();
		}

		protected override void OnPause(bool paused)
		{
			base.OnPause(paused);

			if (!paused && initialised)
			{
				ReportEnabledState(false);
			}
		}

		/// <summary>
		/// Initialises the notification service, once.
		/// </summary>
		public void RegisterForNotifications()
		{
			if (initialising)
			{
				return;
			}

			initialising = true;
			bool firstTime = !PlayerPrefs.HasKey(RegisteredKey);

			services.Initialise(this, () =>
			{
				initialised = true;
				PlayerPrefs.SetInt(RegisteredKey, 1);
				ReportEnabledState(firstTime);
			});
		}

		public void ScheduleNotification(LocalNotification notification)
		{
			services.ScheduleLocalNotification(notification);
		}

		public void CancelAllNotifications()
		{
			services.CancelAllLocalNotifications();
		}

		private void ReportEnabledState(bool firstTime)
		{
			var state = services.NotificationsEnabled;

			if (firstTime || PlayerPrefs.GetInt(EnabledStateKey, (int)NotificationsEnabledState.Unknown) != (int)state)
			{
				PlayerPrefs.SetInt(EnabledStateKey, (int)state);
				Trigger(new NotificationLocalNotificationsEnabledStatusChanged(state, firstTime));
			}
		}
	}
}
