using System;

namespace DallaVo.Utilities.Adverts
{
	/// <summary>
	/// An ad network as the AdvertManager drives it: initialisation, consent, and per-type
	/// request, display and hiding of adverts.
	/// </summary>
	public interface IAdvertPlatform
	{
		/// <summary>
		/// Null while the network has not said whether GDPR applies to the user.
		/// </summary>
		bool? GdprApplicable { get; }

		bool GdprAgeConfirmed { set; }

		bool GdprConsentGiven { set; }

		BannerPosition BannerPosition { set; }

		bool Initialised { get; }

		/// <summary>
		/// Raised when an advert of a type becomes available (true) or stops being available (false).
		/// </summary>
		event Action<AdType, bool> AvailabilityEvent;

		event Action<AdType> ClickedEvent;

		/// <summary>
		/// Starts the network; returns false when it cannot start. onInitialised reports the
		/// outcome later.
		/// </summary>
		bool Initialise(AdvertManager manager, string appKey, string secret, string bannerId, string interstitialId, string rewardedId, Action<bool> onInitialised);

		void AddTestDevice(AdTestDeviceType deviceType, string deviceId);

		void SetUserId(string userId);

		void Update();

		void OnApplicationPause(bool paused);

		void RequestGdprConsent(Action onComplete);

		void RequestAd(AdType adType, Action onLoaded, Action<string> onFailed);

		void HideAd(AdType adType, bool hide);

		bool IsAdOfTypeSupported(AdType adType);

		bool IsAdOfTypeRequested(AdType adType);

		bool HasAdOfType(AdType adType);

		bool DisplayingAdOfType(AdType adType);

		bool HidingAdOfType(AdType adType);

		/// <summary>
		/// Whether the placement's cap stops adverts of the type now; onUncapped runs once it lifts.
		/// </summary>
		bool IsAdOfTypeCapped(AdType adType, string placement, Action onUncapped);

		void DisplayAd(AdType adType, Action onComplete, Action onCancelled, Action<string> onFailed, Action<string, double> onRewardGiven = null, string placement = null);
	}
}
