/*
 * Connects the template to IronSource adverts on Android. Activate registers the configured AdMob
 * test devices, initialises the platform with the ids and secret from the runtime advert
 * configuration, and tags it with the device id. Deactivate removes the click hook. Advert clicks
 * are forwarded to the analytics manager.
 */
namespace Template
{
	using DallaVo.Utilities.Adverts;
	using System;

	/// <summary>
	/// Manages the advert platform
	/// </summary>
	public sealed class TemplateAdvertManager : DallaVo.Utilities.Adverts.AdvertManager
	{
        #region Private Properties

        private TemplateInitialiser TemplateInitialiser => (TemplateInitialiser)Initialiser;

		private RuntimeConfiguration RuntimeConfiguration => TemplateInitialiser.RuntimeConfiguration;

		#endregion

		#region Public Properties
		public TemplateConfiguration TemplateConfiguration => TemplateConfiguration.GetInstance();
		public TemplateAnalyticsManager AnalyticsManager => TemplateInitialiser.AnalyticsManager;

		#endregion

		#region Private Methods

		private void AdvertClicked(AdType adType)
		{
			AnalyticsManager.LogAdvertClicked(adType);
		}

		#endregion

		#region AdvertManager
		protected override bool Activate(Action<bool> onActivated, out IAdvertPlatform advertPlatform)
		{
			var configTask = false;
			advertPlatform = new IronSourceAdvertPlatform();
			if (advertPlatform != null)
			{
				var config = RuntimeConfiguration.AdvertConfiguration;
				foreach (var testDevice in TemplateConfiguration.adMobTestDevices) {
					advertPlatform.AddTestDevice(AdTestDeviceType.AdMob, testDevice);
				}
				configTask = advertPlatform.Initialise(this, config.advertisingIdAndroid, config.advertisingSecretAndroid,
					config.bannerIdAndroid, config.interstitialIdAndroid, config.rewardedIdAndroid, onActivated);
				// The click handler is attached only when Initialise reports success, and that
				// same result is returned to the base manager.
				if (configTask)
				{
					advertPlatform.ClickedEvent += AdvertClicked;
				}

				// Add user id
				advertPlatform.SetUserId(TemplateInitialiser.DeviceId);
			}

			return configTask;
		}

		protected override void Deactivate(IAdvertPlatform advertPlatform)
		{
			// Detaches the handler added in Activate so that clicks stop reaching analytics.
			advertPlatform.ClickedEvent -= AdvertClicked;
		}

		#endregion
	}
}
