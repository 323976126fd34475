// Stands in for the IronSource ad network behind IAdvertPlatform: no network is reached. It initialises,
// loads each requested advert type and raises AvailabilityEvent; a displayed advert completes (giving the
// reward of a rewarded video) unless Result (or the environment variable ADS_STANDIN_RESULT =
// complete|cancel|fail) says it is cancelled or fails. Answers arrive on the next Update, as the network's
// callbacks arrive on a later frame. Compiled with the game assembly, as it implements the game's own interface.
using System;
using System.Collections.Generic;
using DallaVo.Utilities.Adverts;

public class IronSourceAdvertPlatform : IAdvertPlatform
{
    /// <summary>How a displayed advert ends.</summary>
    public enum DisplayResult { Complete, Cancel, Fail }

    /// <summary>How displayed adverts end; starts from ADS_STANDIN_RESULT (default complete).</summary>
    public static DisplayResult Result { get; set; } = ReadSetting();

    readonly HashSet<AdType> requested = new HashSet<AdType>();
    readonly HashSet<AdType> loaded = new HashSet<AdType>();
    readonly HashSet<AdType> displaying = new HashSet<AdType>();
    readonly HashSet<AdType> hidden = new HashSet<AdType>();
    readonly List<Action> pending = new List<Action>();

    // Consent, banner position, test devices, user id and pauses only matter to a real network.
    public bool? GdprApplicable { get { return null; } }
    public bool GdprAgeConfirmed { set { } }
    public bool GdprConsentGiven { set { } }
    public BannerPosition BannerPosition { set { } }
    public bool Initialised { get; private set; }

    public event Action<AdType, bool> AvailabilityEvent;
    #pragma warning disable 67
    public event Action<AdType> ClickedEvent;
    #pragma warning restore 67

    static DisplayResult ReadSetting()
    {
        switch ((Environment.GetEnvironmentVariable("ADS_STANDIN_RESULT") ?? "").Trim().ToLowerInvariant())
        {
            case "cancel": return DisplayResult.Cancel;
            case "fail": return DisplayResult.Fail;
            default: return DisplayResult.Complete;
        }
    }

    public bool Initialise(AdvertManager manager, string appKey, string secret, string bannerId, string interstitialId, string rewardedId, Action<bool> onInitialised)
    {
        pending.Add(() =>
        {
            Initialised = true;
            onInitialised?.Invoke(true);
        });
        return true;
    }

    public void AddTestDevice(AdTestDeviceType deviceType, string deviceId) { }

    public void SetUserId(string userId) { }

    /// <summary>Delivers the answers due since the last frame.</summary>
    public void Update()
    {
        var due = pending.ToArray();
        pending.Clear();
        foreach (var answer in due) answer();
    }

    public void OnApplicationPause(bool paused) { }

    public void RequestGdprConsent(Action onComplete)
    {
        pending.Add(() => onComplete?.Invoke());
    }

    public void RequestAd(AdType adType, Action onLoaded, Action<string> onFailed)
    {
        if (!Initialised)
        {
            onFailed?.Invoke("ad network not initialised");
            return;
        }
        requested.Add(adType);
        pending.Add(() =>
        {
            requested.Remove(adType);
            loaded.Add(adType);
            AvailabilityEvent?.Invoke(adType, true);
            onLoaded?.Invoke();
        });
    }

    public void HideAd(AdType adType, bool hide)
    {
        if (!loaded.Contains(adType)) return;
        displaying.Add(adType);
        if (hide) hidden.Add(adType);
        else hidden.Remove(adType);
    }

    public bool IsAdOfTypeSupported(AdType adType) { return true; }
    public bool IsAdOfTypeRequested(AdType adType) { return requested.Contains(adType); }
    public bool HasAdOfType(AdType adType) { return loaded.Contains(adType); }
    public bool DisplayingAdOfType(AdType adType) { return displaying.Contains(adType); }
    public bool HidingAdOfType(AdType adType) { return hidden.Contains(adType); }

    public bool IsAdOfTypeCapped(AdType adType, string placement, Action onUncapped) { return false; }

    public void DisplayAd(AdType adType, Action onComplete, Action onCancelled, Action<string> onFailed, Action<string, double> onRewardGiven = null, string placement = null)
    {
        if (!loaded.Contains(adType))
        {
            onFailed?.Invoke("no " + adType + " advert loaded");
            return;
        }
        if (adType == AdType.Banner)
        {
            HideAd(adType, false);
            return;
        }
        var result = Result;
        displaying.Add(adType);
        pending.Add(() =>
        {
            displaying.Remove(adType);
            if (result == DisplayResult.Fail)
            {
                onFailed?.Invoke(adType + " advert failed to show");
                return;
            }
            loaded.Remove(adType);
            AvailabilityEvent?.Invoke(adType, false);
            if (result == DisplayResult.Cancel)
            {
                onCancelled?.Invoke();
                return;
            }
            if (adType == AdType.VideoReward) onRewardGiven?.Invoke(placement ?? "reward", 1);
            onComplete?.Invoke();
        });
    }
}
