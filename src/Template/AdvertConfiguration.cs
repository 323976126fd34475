/*
 * Serializable holder for per-platform advert settings: an app key, secret and banner,
 * interstitial and rewarded unit IDs, once for iOS and once for Android. Only the two app keys
 * show in the Unity inspector. The other eight fields are hidden there but are still serialized,
 * so their values must come from saved data or code.
 */
using DallaVo;
using UnityEngine;

namespace Template
{
    [System.Serializable]
    public class AdvertConfiguration
    {
        [Label("iOS App Key")]
        public string advertisingIdIos;
        [Label("iOS Advertising Secret")]
        [HideInInspector]
        public string advertisingSecretIos;
        [Label("iOS Banner ID")]
        [HideInInspector]
        public string bannerIdIos;
        [Label("iOS Interstitial ID")]
        [HideInInspector]
        public string interstitialIdIos;
        [Label("iOS Rewarded ID")]
        [HideInInspector]
        public string rewardedIdIos;

        /// <summary>
        /// The Android fields follow the same order as the iOS set above.
        /// </summary>
        [Label("Android App Key")]
        public string advertisingIdAndroid;
        [Label("Android Advertising Secret")]
        [HideInInspector]
        public string advertisingSecretAndroid;
        [Label("Android Banner ID")]
        [HideInInspector]
        public string bannerIdAndroid;
        [Label("Android Interstitial ID")]
        [HideInInspector]
        public string interstitialIdAndroid;
        [Label("Android Rewarded ID")]
        [HideInInspector]
        public string rewardedIdAndroid;
    }
}
