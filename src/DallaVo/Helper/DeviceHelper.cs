/*
 * Describes the device: whether it is an iPhone with the tall screen of the notched models, and a
 * dictionary of platform, system, app version and screen values for analytics events.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Helper
{
    public static class DeviceHelper
    {
        /// <summary>
        /// True on an iPhone whose screen has the tall 19.5:9 shape of the notched models.
        /// </summary>
        public static bool IsIPhoneX
        {
            get
            {
                if (Application.platform != RuntimePlatform.IPhonePlayer)
                {
                    return false;
                }

                float longSide = Mathf.Max(Screen.width, Screen.height);
                float shortSide = Mathf.Min(Screen.width, Screen.height);
                return shortSide > 0 && longSide / shortSide > 2.1f;
            }
        }

        /// <summary>
        /// A new dictionary describing the device, for analytics events.
        /// </summary>
        public static Dictionary<string, object> Data
        {
            get
            {
                return new Dictionary<string, object>
                {
                    { "Platform", Application.platform.ToString() },
                    { "OperatingSystem", System.Environment.OSVersion.ToString() },
                    { "AppVersion", Application.version },
                    { "ScreenWidth", Screen.width },
                    { "ScreenHeight", Screen.height },
                    { "ScreenDpi", Screen.dpi },
                };
            }
        }
    }
}
