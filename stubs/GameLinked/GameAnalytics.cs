// Stands in for the GameAnalytics SDK (namespace GameAnalyticsSDK, class GameAnalytics): no service is reached;
// each event sent while the SDK is initialised and submission is enabled is written to the log. Compiled with
// the game assembly, as it takes the SDK's enums that the game's sources hold.
namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static bool initialized;
        static bool submissionEnabled = true;
        static string customId;
        static string customDimension01;

        /// <summary>
        /// No game key or secret is read here, and no server is reached, whereas the SDK's
        /// Initialize takes them from its settings asset.
        /// </summary>
        public static void Initialize()
        {
            initialized = true;
            UnityEngine.Debug.Log("[GameAnalytics] initialised" + (customId != null ? " for user " + customId : ""));
        }

        public static void SetCustomId(string customId)
        {
            GameAnalytics.customId = customId;
        }

        public static void SetEnabledEventSubmission(bool flag)
        {
            submissionEnabled = flag;
        }

        /// <summary>
        /// Any string is kept here, while the SDK accepts only the dimension values listed in its
        /// settings.
        /// </summary>
        public static void SetCustomDimension01(string dimension)
        {
            customDimension01 = dimension;
        }

        public static void NewDesignEvent(string eventName)
        {
            Send("design " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Send("design " + eventName + " = " + eventValue);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            Send("progression " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            Send("progression " + progressionStatus + " " + progression01 + " score " + score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Send("progression " + progressionStatus + " " + progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            Send("progression " + progressionStatus + " " + progression01 + ":" + progression02 + " score " + score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            Send("progression " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Send("progression " + progressionStatus + " " + progression01 + ":" + progression02 + ":" + progression03 + " score " + score);
        }

        /// <summary>
        /// Currency and item type go unchecked here, while the SDK drops a resource event whose
        /// currency or item type is not listed in its settings.
        /// </summary>
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Send("resource " + flowType + " " + amount + " " + currency + " " + itemType + ":" + itemId);
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            Send("error " + severity + " " + message);
        }

        static void Send(string description)
        {
            if (!initialized || !submissionEnabled) return;
            UnityEngine.Debug.Log("[GameAnalytics] " + description + (customDimension01 != null ? " (dimension01 " + customDimension01 + ")" : ""));
        }
    }
}
