/*
 * Translates events from AnalyticsManager into GameAnalytics SDK calls. LogCustomEvent picks a
 * handler from the event name. Each handler pulls typed values out of the data dictionary with the
 * GetEventData helpers and skips the SDK call when a required value is missing or has the wrong
 * type. Activate and Deactivate use two flags so the SDK is initialised once and afterwards only
 * has event submission switched on and off. The experiment id is recorded as custom dimension 01.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;

namespace DallaVo.Analytics
{
    public class GameAnalyticsController : IAnalyticsController, IDebugLogType
    {
        /// <summary>
        /// initialised stays true once Initialize has run; activated tracks whether event
        /// submission is currently on.
        /// </summary>
        bool initialised = false;
        bool activated = false;

        public void SetupController(AnalyticsManager ownerManager, int sessionTimeout)
        {
        }

        public void SetPlayerId(string id)
        {
            GameAnalytics.SetCustomId(id);
        }

        /// <summary>
        /// The first call initialises the SDK without touching submission, a call after Deactivate
        /// re-enables submission, and a call while already active changes nothing.
        /// </summary>
        public void Activate()
        {
            if (!initialised)
            {
                GameAnalytics.Initialize();

                initialised = true;
            }
            else if (!activated)
            {
                GameAnalytics.SetEnabledEventSubmission(true);
            }

            activated = true;
        }

        public void Deactivate()
        {
            if (initialised && activated)
            {
                GameAnalytics.SetEnabledEventSubmission(false);

                activated = false;
            }
        }

        /// <summary>
        /// Returns true for any present value that IsNumber rejects; value is then the string, or
        /// null for a non-string such as a bool.
        /// </summary>
        static bool GetEventDataString(Dictionary<string, object> eventData, string key, out string value)
        {
            value = null;

            object objectValue;
            if (eventData.TryGetValue(key, out objectValue) && !objectValue.IsNumber())
            {
                value = objectValue as string;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only a boxed int, so a stored 5L or 5.0f returns false and leaves value at 0.
        /// </summary>
        static bool GetEventDataInteger(Dictionary<string, object> eventData, string key, out int value)
        {
            value = 0;

            object objectValue;
            if (eventData.TryGetValue(key, out objectValue) && objectValue is int)
            {
                value = (int)objectValue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Matches only a boxed float: 1.5f succeeds, while a double 1.5 or an int 2 fails and is
        /// not converted.
        /// </summary>
        static bool GetEventDataFloat(Dictionary<string, object> eventData, string key, out float value)
        {
            value = 0;

            object objectValue;
            if (eventData.TryGetValue(key, out objectValue) && objectValue is float)
            {
                value = (float)objectValue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and also accepts numeric strings. An unknown name, a null
        /// string from a non-string value, or a TEnum that is not an enum throws ArgumentException
        /// or a subclass of it, and the catch turns that into a false return.
        /// </summary>
        static bool GetEventDataEnumeration<TEnum>(Dictionary<string, object> eventData, string key, out TEnum value)
        {
            value = default(TEnum);

            string stringValue;
            if (GetEventDataString(eventData, key, out stringValue))
            {
                try
                {
                    value = (TEnum)Enum.Parse(typeof(TEnum), stringValue);
                    return true;
                }
                catch (System.ArgumentException)
                {
                    // Leave false return type if this enumeration isn't valid.
                }
            }

            return false;
        }

        /// <summary>
        /// All five values must be present with the right types or nothing is sent; Amount must be
        /// a float and FlowType must parse as a GAResourceFlowType.
        /// </summary>
        void LogResourceEvent(Dictionary<string, object> eventData)
        {
            GAResourceFlowType flowType;
            string resourceCurrency;
            float resourceAmount;
            string itemType;
            string itemId;

            if (GetEventDataEnumeration<GAResourceFlowType>(eventData, AnalyticsManager.FlowTypeParameterKey, out flowType) &&
                GetEventDataString(eventData, AnalyticsManager.ItemTypeParameterKey, out itemType) &&
                GetEventDataString(eventData, AnalyticsManager.ItemIdParameterKey, out itemId) &&
                GetEventDataFloat(eventData, AnalyticsManager.AmountParameterKey, out resourceAmount) &&
                GetEventDataString(eventData, AnalyticsManager.CurrencyParameterKey, out resourceCurrency))
            {
                GameAnalytics.NewResourceEvent(flowType, resourceCurrency, resourceAmount, itemType, itemId);
            }
        }

        void LogProgressionEvent(Dictionary<string, object> eventData)
        {
            // A missing or unparsable Status falls back to Undefined instead of dropping the
            // event.
            GAProgressionStatus progResult;
            if (!GetEventDataEnumeration<GAProgressionStatus>(eventData, AnalyticsManager.StatusParameterKey, out progResult))
            {
                progResult = GAProgressionStatus.Undefined;
            }

            string first;
            string second;
            string third;
            int score;

            var hasFirstParameter = GetEventDataString(eventData, AnalyticsManager.FirstParameterKey, out first);
            var hasSecondParameter = GetEventDataString(eventData, AnalyticsManager.SecondParameterKey, out second);
            var hasThirdParameter = GetEventDataString(eventData, AnalyticsManager.ThirdParameterKey, out third);
            var hasScore = GetEventDataInteger(eventData, AnalyticsManager.ScoreParameterKey, out score);

            // Progression events require at least a first parameter
            if (hasFirstParameter)
            {
                // Later tiers count only when the earlier ones are present. For example, with
                // First and Third but no Second, only First is sent (plus Score if it is an int),
                // and Third is ignored.
                if (hasSecondParameter)
                {
                    if (hasThirdParameter)
                    {
                        if (hasScore)
                        {
                            GameAnalytics.NewProgressionEvent(progResult, first, second, third, score);
                        }
                        else
                        {
                            GameAnalytics.NewProgressionEvent(progResult, first, second, third);
                        }
                    }
                    else
                    {
                        if (hasScore)
                        {
                            GameAnalytics.NewProgressionEvent(progResult, first, second, score);
                        }
                        else
                        {
                            GameAnalytics.NewProgressionEvent(progResult, first, second);
                        }
                    }
                }
                else
                {
                    if (hasScore)
                    {
                        GameAnalytics.NewProgressionEvent(progResult, first, score);
                    }
                    else
                    {
                        GameAnalytics.NewProgressionEvent(progResult, first);
                    }
                }
            }
        }

        /// <summary>
        /// Skips keys whose value is a number, so the list can be shorter than the number of
        /// indexed keys.
        /// </summary>
        static void AddEventDataParamater(Dictionary<string, object> eventData, string key, List<String> parameterList)
        {
            string parameterValue;

            if (GetEventDataString(eventData, key, out parameterValue))
            {
                parameterList.Add(parameterValue);
            }
        }

        void LogDesignEvent(Dictionary<string, object> eventData)
        {
            var parameterList = new List<string>();
            // Reads the keys "0", "1" and so on, and stops at the first missing index; with keys
            // "0", "1" and "3", only the first two are read.
            for (int index = 0; eventData.ContainsKey(index.ToString()); index++)
            {
                AddEventDataParamater(eventData, index.ToString(), parameterList);
            }

            if (parameterList.Count > 0)
            {
                // For example, "0"="Shop" and "1"="Open" give the event id "Shop:Open"; Value is
                // attached only when it is stored as a float.
                var eventName = String.Join(":", parameterList.ToArray());

                float value;
                if (GetEventDataFloat(eventData, AnalyticsManager.ValueParameterKey, out value))
                {
                    GameAnalytics.NewDesignEvent(eventName, value);
                }
                else
                {
                    GameAnalytics.NewDesignEvent(eventName);
                }
            }
        }

        /// <summary>
        /// Any Value object is sent as a debug-severity error event using its ToString text;
        /// without a Value nothing is sent.
        /// </summary>
        void LogDebugEvent(Dictionary<string, object> eventData)
        {
            object message;
            if (eventData.TryGetValue(AnalyticsManager.ValueParameterKey, out message))
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Debug, message.ToString());
            }
        }

        /// <summary>
        /// Names other than the four handled here, MonetisationEventName among them, produce no SDK
        /// call.
        /// </summary>
        public void LogCustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            switch (eventName)
            {
                case AnalyticsManager.ProgressionEventName:
                    LogProgressionEvent(eventData);
                    break;

                case AnalyticsManager.ResourceEventName:
                    LogResourceEvent(eventData);
                    break;

                case AnalyticsManager.DesignEventName:
                    LogDesignEvent(eventData);
                    break;

                case AnalyticsManager.DebugEventName:
                    LogDebugEvent(eventData);
                    break;
            }
        }

        public void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null)
        {
        }

        public void SetExperiment(string experiment)
        {
            GameAnalytics.SetCustomDimension01(experiment);
        }
    }
}
