/*
 * Recognizes deep links served under an https host ending in ".app.goo.gl" and rewrites their last
 * path segment. IsNadsDeepLink builds on IsDeepLink, and ConvertStoreUrl runs that check before
 * picking a key or a prefix through the two switch lookups.
 */
using DallaVo.DebugLogging;
using System;

namespace Template {
    public static class TemplateGameHelper {
        /// <summary>
        /// Each key is matched against the end of a link's path, so a path like "/x/BgNds" counts
        /// as a BigNads link.
        /// </summary>
        private const string BigNadsKey = "BgNds";
        private const string LittleNadsKey = "LtlNds";
        private const string StreakPlayKey = "StrkPly";
        private const string StreakOpenKey = "StrkOpn";

        /// <summary>
        /// Each prefix pairs with the key for the same enum value and is joined directly to a link
        /// id.
        /// </summary>
        private const string BigNadsPrefix = "Bn";
        private const string LittleNadsPrefix = "Ln";
        private const string StreakPlayPrefix = "Sp";
        private const string StreakOpenPrefix = "So";

        [Category]
        private static readonly string LogCategory = "Template.TemplateGameHelper";
        public enum DeepLinkType {
            BigNads,
            LittleNads,
            StreakOpen,
            StreakPlay
        }
        /// <summary>
        /// Both checks build a Uri first, so a relative or malformed url throws UriFormatException
        /// rather than returning false.
        /// </summary>
        public static bool IsNadsDeepLink(string url) {
            if (IsDeepLink(url)) {
                Uri uri = new Uri(url);
                string path = uri.AbsolutePath;
                
                return (path.EndsWith(BigNadsKey) || 
                        path.EndsWith(LittleNadsKey) ||
                        path.EndsWith(StreakPlayKey) ||
                        path.EndsWith(StreakOpenKey));
            }

            return false;
        }

        public static bool IsDeepLink(string url) {
            Uri uri = new Uri(url);
            
            // The scheme must be exactly "https"; the host only needs the suffix, so any subdomain
            // passes.
            return uri.Scheme == "https" && uri.Host.EndsWith(".app.goo.gl");
        }

        /// <summary>
        /// Returns storeUrl unchanged unless it is one of the four keyed links.
        /// </summary>
        public static string ConvertStoreUrl(string storeUrl, string deepLinkId, DeepLinkType deepLinkType) {
            string newStoreUrl = storeUrl;
            
            if (IsNadsDeepLink(storeUrl)) {
                Uri uri = new Uri(newStoreUrl);
                
                string templateReplace = 
                    uri.AbsolutePath != "/" ? 
                        $"{GetDeepLinkPrefix(deepLinkType)}{deepLinkId}" :
                        $"{GetDeepLinkKey(deepLinkType)}";
                
                newStoreUrl = $"{new Uri(uri, templateReplace)}";
            }
            
            return newStoreUrl;
        }

        public static string GetDeepLinkKey(DeepLinkType type) {
            switch (type)
            {
                case DeepLinkType.BigNads: return BigNadsKey;
                case DeepLinkType.LittleNads: return LittleNadsKey;
                case DeepLinkType.StreakPlay: return StreakPlayKey;
                case DeepLinkType.StreakOpen: return StreakOpenKey;
                // Reached only for an integer cast to DeepLinkType that matches none of the four
                // members.
                default: throw new System.NotImplementedException($"Deep link type: {type}: not supported");
            }
        }
        public static string GetDeepLinkPrefix(DeepLinkType type) {
            switch (type)
            {
                case DeepLinkType.BigNads: return BigNadsPrefix;
                case DeepLinkType.LittleNads: return LittleNadsPrefix;
                case DeepLinkType.StreakPlay: return StreakPlayPrefix;
                case DeepLinkType.StreakOpen: return StreakOpenPrefix;
                default: throw new System.NotImplementedException($"Deep link type: {type}: not supported");
            }
        }
    }
}
