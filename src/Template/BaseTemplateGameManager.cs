using System;
using DallaVo;

namespace Template
{
    /// <summary>
    /// Base of the template game managers (the idle and the arcade lineage): reaches the template
    /// managers held by the TemplateInitialiser and answers the advert modes.
    /// </summary>
    public abstract class BaseTemplateGameManager : Manager
    {
        #region Constants
        /// <summary>
        /// Why an advert is shown; the name serves as the placement.
        /// </summary>
        public enum AdvertServedReason
        {
            ExtraLife,
            Bonus,
            NextTurn,
            LifeLost,
            RecoverLife,
            StartGame,
            Skip,
            Continue,
            StopGame,
            Store,
            LevelUp,
            Offline,
            Opportunity,
        }

        public enum AdvertServedStatus
        {
            Default,
            Cancelled,
            Error,
        }

        public enum AdvertUnavailableReason
        {
            None,
            Unavailable,
            Unsupported,
            Experiment,
            Purchased,
        }
        #endregion // Constants

        #region Managers
        protected TemplateInitialiser TemplateInitialiser => (TemplateInitialiser)Initialiser;

        public RuntimeConfiguration RuntimeConfiguration => TemplateInitialiser.RuntimeConfiguration;

        public TemplateExperimentManager ExperimentManager => TemplateInitialiser.ExperimentManager;

        public TemplateAnalyticsManager AnalyticsManager => TemplateInitialiser.AnalyticsManager;

        public TemplateAdvertManager AdvertManager => TemplateInitialiser.AdvertManager;

        public TemplateIapManager IapManager => TemplateInitialiser.IapManager;

        public TemplateDataManager DataManager => TemplateInitialiser.DataManager;
        #endregion // Managers

        #region Advert modes
        /// <summary>
        /// The no-ads purchase is owned.
        /// </summary>
        public bool NoAdsMode => IapManager.NoAdsPurchased;

        /// <summary>
        /// The "ads_enabled" experiment turns every advert off.
        /// </summary>
        public bool AdsDisabledMode => ExperimentManager.AdsEnabled.Value == 0;

        /// <summary>
        /// The "ads_banners_enabled" experiment turns banners off.
        /// </summary>
        public bool AdsBannersDisabledMode => ExperimentManager.AdsBannersEnabled.Value == 0;

        /// <summary>
        /// The advert platform was set up.
        /// </summary>
        public bool AdvertsSupported => AdvertManager.Available;

        /// <summary>
        /// Activates the advert manager; onComplete runs once it is ready, onFailed if activation
        /// fails. Returns whether a platform is available.
        /// </summary>
        protected bool InitialiseAdvertManager(Action onComplete = null, Action onFailed = null)
        {
            return AdvertManager.Activate(onComplete, onFailed);
        }
        #endregion // Advert modes
    }
}
