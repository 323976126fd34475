/*
 * ScriptableObject loaded from Resources that lists in-app purchases and builds their store
 * identifiers. Each identifier is the prefix, followed by a dot and the item's suffix. When the
 * prefix is null or empty, the app's bundle identifier takes its place.
 */
using UnityEngine;

namespace Template
{
    public class RuntimeIapConfiguration : ScriptableObject
    {
        public string iapPrefix;
        
        public Iap[] iapList;
        
        [System.Serializable]
        public class Iap
        {
            public string suffix;

            public IapType type;

            public enum IapType
            {
                Consumable,
                NonConsumable,
                NoAds,
                Skip
            }
        }

        /// <summary>
        /// The path is relative to a Resources folder and has no file extension.
        /// </summary>
        public const string RuntimeIapConfigurationName = "configuration/runtimeiapconfiguration";

        public static RuntimeIapConfiguration GetInstance()
        {
            // Resources.Load returns null when no asset exists at this path.
            return Resources.Load<RuntimeIapConfiguration>(RuntimeIapConfigurationName);
        }

        public string IapIdentifier => !string.IsNullOrEmpty(iapPrefix) ? iapPrefix : Application.identifier;

        public string GetIapIdentifier(RuntimeIapConfiguration.Iap iap)
        {
            // For example, an empty prefix, an app identifier of com.example.game and a suffix of
            // "coins" give "com.example.game.coins".
            return $"{IapIdentifier}.{iap.suffix}";
        }
    }
}
