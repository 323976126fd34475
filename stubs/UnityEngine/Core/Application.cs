// Stands in for UnityEngine.Application and RuntimePlatform:
// a desktop player on the machine it runs on; persistentDataPath from UNITY_PERSISTENT_DATA_PATH or a
// host setting; OpenURL opens nothing (there is no browser).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public static class Application
    {
        static string persistentPath;
        internal static bool isPlayingValue = true;

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>The player's platform: the machine's desktop player unless the host plays another device.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
            ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return isPlayingValue; } }
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.example.game";
        public static string productName { get; set; } = "Game";

        /// <summary>The folder for saved data: the setting, else UNITY_PERSISTENT_DATA_PATH, else a folder under the temp dir.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = persistentPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "unity-standin", productName);
                Directory.CreateDirectory(p);
                return p;
            }
            set { persistentPath = value; PlayerPrefs.Reset(); }
        }
        public static string temporaryCachePath { get { var p = Path.Combine(Path.GetTempPath(), "unity-standin-cache", productName); Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static void OpenURL(string url) { }

        /// <summary>Off Android, iOS and Windows Store the identifier is not supported: false, and no callback.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) { return false; }

        internal static void Reset()
        {
            isPlayingValue = true;
        }
    }
}
