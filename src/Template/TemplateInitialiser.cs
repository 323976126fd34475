using System;
using DallaVo.Hierarchy;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Scene initialiser of a template game: loads the RuntimeConfiguration, gives the device id and
    /// acquires the data, experiment, analytics, advert, IAP and UI managers before the game's own.
    /// </summary>
    public abstract class TemplateInitialiser : SceneInitialiser
    {
        #region Private Consts
        private const string DeviceIdKey = "TemplateInitialiser_DeviceId";
        #endregion Private Consts

        #region SerializeFields
#pragma warning disable 0649
        /// <summary>
        /// Shown while the game starts; destroyed by UnloadLogoSplash.
        /// </summary>
        [SerializeField] private GameObject logoSplash;
#pragma warning restore 0649
        #endregion SerializeFields

        #region Public Properties
        public RuntimeConfiguration RuntimeConfiguration { get; private set; }

        /// <summary>
        /// An identifier made on first launch and kept in PlayerPrefs.
        /// </summary>
        public string DeviceId { get; private set; }

        public TemplateDataManager DataManager { get; private set; }
        public TemplateExperimentManager ExperimentManager { get; private set; }
        public TemplateAnalyticsManager AnalyticsManager { get; private set; }
        public TemplateAdvertManager AdvertManager { get; private set; }
        public TemplateIapManager IapManager { get; private set; }
        public TemplateUiManager UiManager { get; private set; }
        #endregion Public Properties

        #region Inherit
        protected override void OnInitialise()
        {
            base.OnInitialise();

            RuntimeConfiguration = RuntimeConfiguration.GetInstance();

            if (!PlayerPrefs.HasKey(DeviceIdKey))
            {
                PlayerPrefs.SetString(DeviceIdKey, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }
            DeviceId = PlayerPrefs.GetString(DeviceIdKey);

            DataManager = AcquireManager<TemplateDataManager>();
            AnalyticsManager = AcquireManager<TemplateAnalyticsManager>();
            ExperimentManager = AcquireManager<TemplateExperimentManager>();
            ExperimentManager.Initialise(CreateExperimentVariables);
            AdvertManager = AcquireManager<TemplateAdvertManager>();
            IapManager = AcquireManager<TemplateIapManager>();
            UiManager = AcquireManager<TemplateUiManager>();
        }
        #endregion Inherit

        /// <summary>
        /// Lets a game add its own experiment variables before the experiments load.
        /// </summary>
        protected virtual void CreateExperimentVariables()
        {
        }

        public void UnloadLogoSplash()
        {
            if (logoSplash != null)
            {
                Destroy(logoSplash);
                logoSplash = null;
            }
        }
    }
}
