namespace DallaVo.Utilities.Adverts
{
	/// <summary>
	/// The kinds of advert a platform may serve.
	/// </summary>
	public enum AdType
	{
		Banner,
		Interstitial,
		VideoReward,
		OfferWall
	}

	/// <summary>
	/// Where a banner advert is shown; names match RuntimeConfiguration.BannerSetting's positions.
	/// </summary>
	public enum BannerPosition
	{
		Top,
		Bottom
	}

	/// <summary>
	/// The ad network a test device identifier belongs to.
	/// </summary>
	public enum AdTestDeviceType
	{
		AdMob
	}
}
