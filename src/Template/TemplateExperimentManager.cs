/*
 * Defines remotely tunable game settings as typed variables, each with a string key and a default
 * taken from the runtime configuration, and applies experiment variants to them. Initialise resets
 * the registry, creates the built-in variables, runs an optional callback for custom ones, and
 * only then calls the base Initialise. Each variable registers itself in variableMap from its own
 * constructor, so every variable must be created after the map is reset. PrepareForActivate wipes
 * every persisted value. ActivateExperimentVariant parses a variant string into the matching
 * variable, persists the raw string in PlayerPrefs and logs it. On a later launch a variable reads
 * that string back instead of its default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Template
{
    public sealed class TemplateExperimentManager : DallaVo.Experiments.ExperimentManager
    {
        /// <summary>
        /// Maps experiment id to variable and is filled by the Variable constructor. Dictionary.Add
        /// throws ArgumentException on a repeated key, so every id passed to a Create method must
        /// be unique. Calling Initialise again builds a new map and new variables.
        /// </summary>
        private Dictionary<string, IVariable> variableMap;

        private TemplateInitialiser TemplateInitialiser
        {
            get
            {
                // This is a hard cast, so it throws InvalidCastException if the base Initialiser
                // is any other type.
                return (TemplateInitialiser) Initialiser;
            }
        }

        public IVariable<int> RewardScorePercentageLow
        {
            get;
            private set;
        }

        public IVariable<int> RewardScorePercentageHigh
        {
            get;
            private set;
        }

        public IVariable<int> RewardScoreMinimum
        {
            get;
            private set;
        }

        public IVariable<int> InitialAdvertAfterGameCount
        {
            get;
            private set;
        }

        public IVariable<int> AdvertAfterGameCount
        {
            get;
            private set;
        }

        public IVariable<double> AdvertInterval
        {
            get;
            private set;
        }

        public IVariable<int> InitialRewardAfterGameCount
        {
            get;
            private set;
        }

        public IVariable<int> RewardAfterGameCount
        {
            get;
            private set;
        }

        public IVariable<double> ContinueCountdownDuration
        {
            get;
            private set;
        }

        public IVariable<double> ContinueRejectDelay
        {
            get;
            private set;
        }

        public IVariable<int> AppReviewMinimumGamePlays
        {
            get;
            private set;
        }

        public IVariable<int> AppReviewMinimumHighScore
        {
            get;
            private set;
        }

        public IVariable<int> AppReviewMinimumLevel
        {
            get;
            private set;
        }

        public IVariable<int> NotificationsMinimumGamePlays
        {
            get;
            private set;
        }

        public IVariable<int> NotificationsMinimumHighScore
        {
            get;
            private set;
        }

        public IVariable<int> NotificationsMinimumLevel
        {
            get;
            private set;
        }

        public IVariable<double> GameMultiplier1
        {
            get;
            private set;
        }

        public IVariable<double> GameMultiplier2
        {
            get;
            private set;
        }

        public IVariable<double> GameMultiplier3
        {
            get;
            private set;
        }

        public IVariable<int> GameLimit1
        {
            get;
            private set;
        }

        public IVariable<int> GameLimit2
        {
            get;
            private set;
        }

        public IVariable<int> GameLimit3
        {
            get;
            private set;
        }

        public IVariable<int> InitialExtraLifeAtGameCount
        {
            get;
            private set;
        }

        public IVariable<int> ExtraLifeAtGameCount
        {
            get;
            private set;
        }

        public IVariable<int> AdsEnabled
        {
            get;
            private set;
        }

        public IVariable<int> AdsBannersEnabled
        {
            get;
            private set;
        }

        public IVariable<double> AdvertBlockTime
        {
            get;
            private set;
        }

        public IVariable<double> FirstSessionAdvertBlockTime
        {
            get;
            private set;
        }

        public IVariable<TemplateGameManager.ContinueLayout> ContinueLayout
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification01
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification02
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification03
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification04
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification05
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification06
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification07
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification08
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification09
        {
            get;
            private set;
        }

        public IVariable<Vector2> Notification10
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new array on each call, always in the order 01 to 10. Entries are null until
        /// Initialise has run.
        /// </summary>
        public IVariable<Vector2>[] AllNotificationInfoVariables
        {
            get
            {
                return new[]
                {
                    Notification01, Notification02, Notification03, Notification04, Notification05,
                    Notification06, Notification07, Notification08, Notification09, Notification10
                };
            }
        }

        private TemplateAnalyticsManager AnalyticsManager
        {
            get
            {
                return TemplateInitialiser.AnalyticsManager;
            }
        }

        /// <summary>
        /// The factories are public so the createCustomVariables callback can add its own variables
        /// to the same registry. Calling any of them before Initialise creates variableMap throws
        /// NullReferenceException, because the constructor adds to the map.
        /// </summary>
        public IVariable<int> CreateIntegerVariable(string key, int defaultValue)
        {
            return new IntegerVariable(this, key, defaultValue);
        }

        public IVariable<double> CreateDoubleVariable(string key, double defaultValue)
        {
            return new DoubleVariable(this, key, defaultValue);
        }

        public IVariable<TEnumeration> CreateEnumerationVariable<TEnumeration>(string key, TEnumeration defaultValue) where TEnumeration : struct, Enum
        {
            return new EnumerationVariable<TEnumeration>(this, key, defaultValue);
        }

        public IVariable<bool> CreateBooleanVariable(string key, bool defaultValue)
        {
            return new BooleanVariable(this, key, defaultValue);
        }

        public void Initialise(Action createCustomVariables)
        {
            variableMap = new Dictionary<string, IVariable>();

            var runtimeConfiguration = TemplateInitialiser.RuntimeConfiguration;
            var experimentDefaults = runtimeConfiguration.experimentDefaults;

            RewardScorePercentageLow = CreateIntegerVariable("reward_percentage_low", experimentDefaults.rewardScorePercentageLow);
            RewardScorePercentageHigh = CreateIntegerVariable("reward_percentage_high", experimentDefaults.rewardScorePercentageHigh);
            RewardScoreMinimum = CreateIntegerVariable("reward_score_minimum", experimentDefaults.rewardScoreMinimum);

            InitialAdvertAfterGameCount = CreateIntegerVariable("initial_advert_after_game_count", experimentDefaults.initialAdvertAfterGameCount);
            AdvertAfterGameCount = CreateIntegerVariable("advert_after_game_count", experimentDefaults.advertAfterGameCount);
            AdvertInterval = CreateDoubleVariable("advert_interval", experimentDefaults.advertInterval);
            InitialRewardAfterGameCount = CreateIntegerVariable("initial_reward_after_game_count", experimentDefaults.initialRewardAfterGameCount);
            RewardAfterGameCount = CreateIntegerVariable("reward_after_game_count", experimentDefaults.rewardAfterGameCount);
            ContinueCountdownDuration = CreateDoubleVariable("continue_countdown_duration", experimentDefaults.continueCountdownDuration);
            ContinueRejectDelay = CreateDoubleVariable("continue_reject_delay", experimentDefaults.continueRejectDelay);
            AppReviewMinimumGamePlays = CreateIntegerVariable("app_review_minimum_game_plays", experimentDefaults.appReviewMinimumGamePlays);
            AppReviewMinimumHighScore = CreateIntegerVariable("app_review_minimum_high_score", experimentDefaults.appReviewMinimumHighScore);
            AppReviewMinimumLevel = CreateIntegerVariable("app_review_minimum_level", experimentDefaults.appReviewMinimumLevel);
            NotificationsMinimumGamePlays = CreateIntegerVariable("notification_minimum_game_plays", experimentDefaults.notificationMinimumGamePlays);
            NotificationsMinimumHighScore = CreateIntegerVariable("notification_minimum_high_score", experimentDefaults.notificationMinimumHighScore);
            NotificationsMinimumLevel = CreateIntegerVariable("notification_minimum_level", experimentDefaults.notificationMinimumLevel);
            GameMultiplier1 = CreateDoubleVariable("game_multiplier_1", experimentDefaults.gameMultiplier1);
            GameMultiplier2 = CreateDoubleVariable("game_multiplier_2", experimentDefaults.gameMultiplier2);
            GameMultiplier3 = CreateDoubleVariable("game_multiplier_3", experimentDefaults.gameMultiplier3);
            GameLimit1 = CreateIntegerVariable("game_limit_1", experimentDefaults.gameLimit1);
            GameLimit2 = CreateIntegerVariable("game_limit_2", experimentDefaults.gameLimit2);
            GameLimit3 = CreateIntegerVariable("game_limit_3", experimentDefaults.gameLimit3);

            InitialExtraLifeAtGameCount = CreateIntegerVariable("initial_extra_life_at_game_count", experimentDefaults.initialExtraLifeAtGameCount);
            ExtraLifeAtGameCount = CreateIntegerVariable("extra_life_at_game_count", experimentDefaults.extraLifeAtGameCount);
            // The boolean defaults are stored as integer variables with 1 for true and 0 for
            // false. A variant string for these keys must be an integer such as "1"; "true" fails
            // Int32.TryParse and is rejected.
            AdsEnabled = CreateIntegerVariable("ads_enabled", experimentDefaults.adsEnabled == true ? 1 : 0);
            AdsBannersEnabled = CreateIntegerVariable("ads_banners_enabled", experimentDefaults.adsBannersEnabled == true ? 1 : 0);
            AdvertBlockTime = CreateDoubleVariable("advert_block_time", experimentDefaults.advertBlockTime);
            FirstSessionAdvertBlockTime = CreateDoubleVariable("first_session_advert_block_time", experimentDefaults.firstSessionAdvertBlockTime);
            ContinueLayout = CreateEnumerationVariable("continue_layout", experimentDefaults.continueLayout);

            // Each notification packs its trigger time in minutes into x and its trigger
            // percentage into y. These are built with the Vector2Variable constructor because no
            // public factory exists for that type.
            Notification01 = new Vector2Variable(this, "notification_01",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification01.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification01.triggerPercentage));

            Notification02 = new Vector2Variable(this, "notification_02",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification02.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification02.triggerPercentage));

            Notification03 = new Vector2Variable(this, "notification_03",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification03.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification03.triggerPercentage));

            Notification04 = new Vector2Variable(this, "notification_04",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification04.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification04.triggerPercentage));

            Notification05 = new Vector2Variable(this, "notification_05",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification05.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification05.triggerPercentage));

            Notification06 = new Vector2Variable(this, "notification_06",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification06.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification06.triggerPercentage));

            Notification07 = new Vector2Variable(this, "notification_07",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification07.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification07.triggerPercentage));
            
            Notification08 = new Vector2Variable(this, "notification_08",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification08.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification08.triggerPercentage));

            Notification09 = new Vector2Variable(this, "notification_09",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification09.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification09.triggerPercentage));

            Notification10 = new Vector2Variable(this, "notification_10",
                new Vector2(
                    runtimeConfiguration.notificationInfoDefaults.notification10.triggerTimeInMinutes,
                    runtimeConfiguration.notificationInfoDefaults.notification10.triggerPercentage));

            // The callback runs after the map has been reset and before the base Initialise, so
            // any Create calls it makes are registered before experiments load. A null callback is
            // skipped.
            createCustomVariables?.Invoke();

            // Load all experiments after all variables have been created
            Initialise();
        }

        protected override void PrepareForActivate()
        {
            // Clear all the stored values to ensure the experiment states are all completely reset
            foreach (var key in variableMap.Keys)
            {
                // Only the persisted strings are emptied. Each variable's in-memory Value and its
                // Set flag stay as they were until a new variant is applied.
                variableMap[key].ClearStoredValue();
            }
        }

        protected override void ActivateExperimentVariant(string experiment, string variant)
        {
            // Experiment names with no matching variable are ignored and not logged. For a
            // matching name the variant is logged whether or not it parsed, since the result of
            // SetAndStoreValue is not checked.
            if (variableMap.TryGetValue(experiment, out IVariable variable))
            {
                variable.SetAndStoreValue(variant);
                AnalyticsManager.LogExperimentLegacy(experiment, variant);
            }
        }

        /// <summary>
        /// Holds the current Value, the key and a flag for whether a variant was applied. The
        /// constructor picks the initial value from PlayerPrefs or the default, and subclasses
        /// supply only parsing.
        /// </summary>
        private abstract class Variable<TVariable> : IVariable<TVariable>, IVariable
        {
            public TVariable Value
            {
                get; set;
            }

            public string Id
            {
                get; private set;
            }

            /// <summary>
            /// True only when the most recent SetAndStoreValue parsed its input. It stays false for
            /// values taken from storage or from the default.
            /// </summary>
            public bool Set
            {
                get; private set;
            }

            private readonly TemplateExperimentManager manager;

            private string PlayerPreferencesKey
            {
                get
                {
                    // The storage key is the prefix joined to the id, e.g. id "advert_interval"
                    // gives "StoredExperimentsadvert_interval".
                    return "StoredExperiments" + Id;
                }
            }

            protected virtual bool HasStoredValue
            {
                get
                {
                    // PlayerPrefs.GetString returns an empty string for a missing key, so a key
                    // that was never written and one cleared by ClearStoredValue both count as
                    // having no stored value.
                    return !String.IsNullOrEmpty(StoredValueString);
                }
            }

            protected string StoredValueString
            {
                get
                {
                    return PlayerPrefs.GetString(PlayerPreferencesKey);
                }
            }

            protected abstract TVariable StoredValue
            {
                get;
            }

            public Variable(TemplateExperimentManager ownerManager, string experimentId, TVariable defaultValue)
            {
                manager = ownerManager;
                Id = experimentId;
                // The stored value wins over the default whenever HasStoredValue, which subclasses
                // may override, accepts it. Registration comes last, so a duplicate id throws only
                // after the value has been resolved.
                Value = HasStoredValue ? StoredValue : defaultValue;
                manager.variableMap.Add(experimentId, this);
            }

            public bool SetAndStoreValue(string stringValue)
            {
                // A failed parse leaves both Value and the persisted string unchanged, while Set
                // still records the failure of this latest attempt.
                Set = SetValue(stringValue);
                if (Set == true)
                {
                    // The raw variant string is persisted rather than the parsed value. On the
                    // next launch StoredValue parses it again with the same rules as SetValue.
                    PlayerPrefs.SetString(PlayerPreferencesKey, stringValue);
                }

                return Set;
            }

            public string StringValue
            {
                get
                {
                    return Value.ToString();
                }
            }

            public void ClearStoredValue()
            {
                // An empty string is written instead of deleting the key, and HasStoredValue reads
                // empty as absent.
                PlayerPrefs.SetString(PlayerPreferencesKey, String.Empty);
            }

            public abstract bool SetValue(string stringValue);
        }

        //
        // Interface to control variable access by the manager to prevent external setting.
        // All variables MUST be created with the manager, which stores in a map and can do a bulk
        // load to set all at once, including storing values where the app was killed inbetween sessions
        //
        private interface IVariable
        {
            bool SetValue(string stringValue);
            bool SetAndStoreValue(string stringValue);
            string StringValue { get; }
            void ClearStoredValue();
        }

        /// <summary>
        /// Public read-only view of a variable. Outside code can read Value, Id and Set but cannot
        /// reach the setters on the private IVariable.
        /// </summary>
        public interface IVariable<TVariable>
        {
            TVariable Value { get; }
            string Id { get; }
            bool Set { get; }
        }

        private class IntegerVariable : Variable<int>
        {
            public IntegerVariable(TemplateExperimentManager ownerManager, string experimentId, int defaultValue) : base(ownerManager, experimentId, defaultValue)
            {
            }

            protected override int StoredValue
            {
                get
                {
                    // Only strings that passed Int32.TryParse are written by SetAndStoreValue, so
                    // this normally succeeds. A non-numeric stored string would make
                    // Convert.ToInt32 throw FormatException during construction.
                    return Convert.ToInt32(StoredValueString);
                }
            }

            public override bool SetValue(string stringValue)
            {
                // "3" gives 3, while "3.5" or "abc" return false and leave Value unchanged.
                if (Int32.TryParse(stringValue, out int value))
                {
                    Value = value;
                    return true;
                }

                return false;
            }
        }

        private class DoubleVariable : Variable<double>
        {
            public DoubleVariable(TemplateExperimentManager ownerManager, string experimentId, double defaultValue) : base(ownerManager, experimentId, defaultValue)
            {
            }

            protected override double StoredValue
            {
                get
                {
                    // Invariant culture matches the culture SetValue parses with, so "0.5" reads
                    // back as 0.5 whatever the device locale.
                    return Convert.ToDouble(StoredValueString, CultureInfo.InvariantCulture);
                }
            }

            public override bool SetValue(string stringValue)
            {
                // With Float and AllowThousands, "1,000.5" parses as 1000.5 and "1e3" as 1000. A
                // comma used as a decimal separator, as in "0,5", is read as a thousands
                // separator.
                if (Double.TryParse(stringValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
                {
                    Value = value;
                    return true;
                }

                return false;
            }
        }

        private class EnumerationVariable<TEnumeration> : Variable<TEnumeration> where TEnumeration : struct, Enum
        {
            public EnumerationVariable(TemplateExperimentManager ownerManager, string experimentId, TEnumeration defaultValue) : base(ownerManager, experimentId, defaultValue)
            {
            }

            protected override bool HasStoredValue
            {
                get
                {
                    // A non-empty stored string that does not parse as this enum falls back to the
                    // default instead of making Enum.Parse throw. Numeric strings such as "7"
                    // still parse, even when no member has that value.
                    return base.HasStoredValue && Enum.TryParse(StoredValueString, true, out TEnumeration _);
                }
            }

            protected override TEnumeration StoredValue
            {
                get
                {
                    return (TEnumeration)Enum.Parse(typeof(TEnumeration), StoredValueString, true);
                }
            }

            public override bool SetValue(string stringValue)
            {
                // Matching ignores case, so "Vertical" and "vertical" select the same member if
                // one is named that way.
                if (Enum.TryParse(stringValue, true, out TEnumeration value) == true)
                {
                    Value = value;
                    return true;
                }

                return false;
            }
        }

        private class BooleanVariable : Variable<bool>
        {
            public BooleanVariable(TemplateExperimentManager ownerManager, string experimentId, bool defaultValue) : base(ownerManager, experimentId, defaultValue)
            {
            }

            protected override bool HasStoredValue
            {
                get
                {
                    // Only the recognised words count as stored. Any other non-empty string falls
                    // back to the default rather than reading as false.
                    return base.HasStoredValue && ConvertFromString(StoredValueString) != null;
                }
            }

            protected override bool StoredValue
            {
                get
                {
                    // HasStoredValue has already confirmed the string converts, so the comparison
                    // here only turns the nullable result into a bool.
                    return ConvertFromString(StoredValueString) == true;
                }
            }

            public override bool SetValue(string stringValue)
            {
                var result = ConvertFromString(stringValue);
                if (result != null)
                {
                    Value = result == true;
                    return true;
                }

                return false;
            }

            private bool? ConvertFromString(string value)
            {
                value = value.ToLower();
                // Input is lower-cased first, so "YES" becomes "yes" and gives true. "maybe"
                // matches neither list and gives null, so SetValue returns false.
                if (Array.FindIndex(trueValues, item => item == value) != -1)
                {
                    return true;
                }

                if (Array.FindIndex(falseValues, item => item == value) != -1)
                {
                    return false;
                }

                return null;
            }

            // NOTE: For the booleans, any value that is in these lists, and the opposite for true/false, are treated as true/false
            // If only the value "True" is sent, then the value is set to true and any other value is ignored and so remains false
            private static readonly string[] trueValues = { "true", "1", "yes", "on" };
            private static readonly string[] falseValues = { "false", "0", "no", "off" };
        }

        private class Vector2Variable : Variable<Vector2>
        {
            public Vector2Variable(TemplateExperimentManager ownerManager, string experimentId, Vector2 defaultValue) : base(ownerManager, experimentId, defaultValue)
            {
            }

            protected override Vector2 StoredValue
            {
                get
                {
                    // The parse result is ignored here. Because HasStoredValue is not overridden,
                    // a malformed non-empty stored string gives (0, 0) instead of the default.
                    ConvertStringToVector2(StoredValueString, out Vector2 returnValue);
                    return returnValue;
                }
            }
    
            public override bool SetValue(string stringValue)
            {
                if (ConvertStringToVector2(stringValue, out Vector2 value) == true)
                {
                    Value = value;
                    return true;
                }
    
                return false;
            }
     
            private bool ConvertStringToVector2(string stringValue, out Vector2 convertedValue)
            {
                // (0, 0) is the output on every failure path.
                convertedValue = new Vector2();
        
                // Strip off the brackets if included
                stringValue = stringValue.Replace("(", "");
                // Brackets are removed wherever they appear, so "(30, 0.5)" becomes "30, 0.5"
                // before the split.
                stringValue = stringValue.Replace(")", "");
    
                // String should have x and y info in it
                var info = stringValue.Split(',');
                // Exactly one comma is required. "1,000, 5" splits into three parts and is
                // rejected, so AllowThousands in the parses below never sees a separator.
                if (info.Length != 2)
                {
                    return false;
                }
    
                // NumberStyles.Float allows leading and trailing whitespace, so the part " 0.5"
                // left after the split still parses.
                if (Single.TryParse(info[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float x) == false)
                {
                    return false;
                }
                if (Single.TryParse(info[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float y) == false)
                {
                    return false;
                }
    
                convertedValue = new Vector2(x, y);
                return true;
            }
        }
    }
}
