/*
 * Holds serialised per-game settings as a ScriptableObject asset loaded from Resources. Nested
 * serialisable classes group the game options and notification timings so they show in the
 * inspector.
 */
using System;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// The per-game settings the template reads at start (advert ids, banner placement, game options,
    /// experiment and notification defaults), kept in Resources; without an asset the defaults apply.
    /// </summary>
    public class RuntimeConfiguration : ScriptableObject
    {
        /// <summary>
        /// A Resources path without an extension, as Resources.Load expects.
        /// </summary>
        public const string RuntimeConfigurationName = "configuration/runtimeconfiguration";

        /// <summary>
        /// Where a banner is shown in a state; the position names match BannerPosition.
        /// </summary>
        public enum BannerSetting
        {
            Default,
            Disabled,
            Top,
            Bottom,
        }

        /// <summary>
        /// Serializable so Unity saves this nested class inside the asset.
        /// </summary>
        [Serializable]
        public class GameSettings
        {
            public bool allowBonus;
            public bool disableScoreDisplay;
            public bool neverDisplayLogo;
            public bool disableLogoAfterPlay;
            public bool autoStartGame;
            public bool autoRestartGame;
            /// <summary>
            /// Settings, sound and music default to on, and the other flags default to false.
            /// </summary>
            public bool showSettings = true;
            public bool enableSound = true;
            public bool enableMusic = true;
            public bool showPlayerName;
            public bool disableReview;
            public bool disableNotifications;
        }

        [Serializable]
        public class NotificationInfo
        {
            public float triggerTimeInMinutes;
            public float triggerPercentage;
        }

        /// <summary>
        /// The ten slots are separate fields rather than an array.
        /// </summary>
        [Serializable]
        public class NotificationInfoDefaults
        {
            public NotificationInfo notification01 = new NotificationInfo();
            public NotificationInfo notification02 = new NotificationInfo();
            public NotificationInfo notification03 = new NotificationInfo();
            public NotificationInfo notification04 = new NotificationInfo();
            public NotificationInfo notification05 = new NotificationInfo();
            public NotificationInfo notification06 = new NotificationInfo();
            public NotificationInfo notification07 = new NotificationInfo();
            public NotificationInfo notification08 = new NotificationInfo();
            public NotificationInfo notification09 = new NotificationInfo();
            public NotificationInfo notification10 = new NotificationInfo();
        }

        /// <summary>
        /// Private and serialised, exposed read-only through AdvertConfiguration.
        /// </summary>
        [SerializeField]
        private AdvertConfiguration advertConfiguration = new AdvertConfiguration();

        public string googleLeaderboardId;

        public BannerSetting launchBannerSetting;
        public BannerSetting menuBannerSetting;
        public BannerSetting gameBannerSetting;
        public BannerSetting continueBannerSetting;

        public GameSettings gameSettings = new GameSettings();

        public TemplateExperimentDefaults experimentDefaults = new TemplateExperimentDefaults();

        public NotificationInfoDefaults notificationInfoDefaults = new NotificationInfoDefaults();

        public AdvertConfiguration AdvertConfiguration => advertConfiguration;

        public static RuntimeConfiguration GetInstance()
        {
            // Returns null when no asset exists at that path. Each call loads again rather than
            // caching.
            RuntimeConfiguration instance = Resources.Load<RuntimeConfiguration>(RuntimeConfigurationName);
            // The fallback is a fresh in-memory instance holding the field initialisers' defaults,
            // and it is not saved as an asset.
            return instance != null ? instance : CreateInstance<RuntimeConfiguration>();
        }
    }
}
