/*
 * Sequences scene startup around adverts. The busy panel loads with the scene assets; once loading
 * finishes, the advert manager is initialised. A coroutine then waits a bounded time for advert
 * activation and pending requests, calls SetupScene, and waits for GetIsGameReady before unloading
 * the logo splash. Adverts are requested every ten seconds from Update and again one second after
 * each real advert finishes, through a per-type coroutine map that blocks duplicate delayed
 * requests. In the editor, debug adverts replace real ones: the busy panel shows the type name
 * briefly, and each type is then blocked for 25 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.Localisation;
using static DallaVo.SceneManager;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using UnityEngine;

namespace Template {
    public abstract class BasicTemplateGameManager : BaseTemplateGameManager {
        public event Action<AdType, bool> OnAdvertAvailable;
        public event Action<bool> OnVideoRewardAvailable;
        protected abstract String GameManagerKey { get; }
        
        /// <summary>
        /// Seconds of unscaled time between the periodic RequestAdverts calls made from Update.
        /// </summary>
        private const float AdvertRequestInterval = 10;
        /// <summary>
        /// One deadline, measured from the start of WaitForInitialise, bounds both the activation
        /// wait and the pending-request wait together.
        /// </summary>
        private const float MaximumAdvertWaitTime = 5;

        /// <summary>
        /// Realtime of the last shown advert, or of game start; InterstitialApplicable measures its
        /// interval from here.
        /// </summary>
        private float advertShownTime;
        private float gameStartTime;
        private float advertRequestTimer;
        private const float DebugAdvertBlockTime = 25f;
        /// <summary>
        /// Last time each type was shown in debug mode; CanShowAdvert keeps a type unavailable for
        /// DebugAdvertBlockTime after it.
        /// </summary>
        private Dictionary<AdType, float> debugAdvertShownTimeMap;
        /// <summary>
        /// Types last reported as available, so Update raises availability events only when a
        /// type's state changes.
        /// </summary>
        private HashSet<AdType> debugAdvertReadySet;
        private Boolean showDebugAdverts;

        protected UiManager UiManager => TemplateInitialiser.UiManager;
        public DebugManager DebugManager => TemplateInitialiser.DebugManager;

        protected override void OnInitialise() {
            base.OnInitialise();

            if (Application.isEditor) {
                showDebugAdverts = true;
            }
            if (showDebugAdverts) {
                // Seeding every entry with the current time makes each debug advert unavailable
                // for its first 25 seconds.
                debugAdvertShownTimeMap = new Dictionary<AdType, Single> {
                    { AdType.Banner, Time.realtimeSinceStartup },
                    { AdType.Interstitial, Time.realtimeSinceStartup },
                    { AdType.OfferWall, Time.realtimeSinceStartup },
                    { AdType.VideoReward, Time.realtimeSinceStartup }
                };
                debugAdvertReadySet = new HashSet<AdType>();
            }
        }

        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle) {
            base.OnLoadSceneAssets(parentHandle);

            LoadBusy(parentHandle);
        }

        public override void OnAssetLoadingComplete(IScene scene) {
            base.OnAssetLoadingComplete(scene);

            // Requests the first batch of adverts once the advert manager reports initialisation.
            InitialiseAdvertManager(() => RequestAdverts(), null);
            StartCoroutine(WaitForInitialise(scene));
        }

        protected virtual void SetupScene(IScene scene) { }
        
        private IEnumerator WaitForInitialise(IScene scene) {
            // For example, starting at 3.0 s gives up on both waits at 8.0 s.
            var abortTime = Time.realtimeSinceStartup + MaximumAdvertWaitTime;
            
            if (AdvertManager.Available) {
                while (!AdvertManager.Activated && !AdvertManager.Failed && Time.realtimeSinceStartup < abortTime) yield return null;

                // Consent is updated after the activation wait ends, whether the manager
                // activated, failed or timed out.
                AdvertManager.UpdateConsent(true, true);
                
                while (AdvertManager.RequestCount > 0 && Time.realtimeSinceStartup < abortTime) yield return null;
            }
            
            yield return null;
            
            // Both timers start only after advert setup, so the interstitial block time is counted
            // from here rather than from scene load.
            gameStartTime = advertShownTime = Time.realtimeSinceStartup;
            
            SetupScene(scene);

            while (!GetIsGameReady()) yield return new WaitForEndOfFrame();

            TemplateInitialiser.UnloadLogoSplash();
        }

        #region GDPR

        public Boolean ShowGdprSettings(Action onComplete = null) {
            return false;
        }

        #endregion

        private void OnAdvertManagerAdvertAvailable(AdType adType, Boolean available) {
            OnAdvertAvailable?.Invoke(adType, available);
            if (adType == AdType.VideoReward) OnVideoRewardAvailable?.Invoke(available);
        }
        
        protected override void OnActivate(bool firstActivation) {
            base.OnActivate(firstActivation);
            
            // Subscribed only while active; OnDeactivate removes the handler.
            AdvertManager.OnAdvertAvailable += OnAdvertManagerAdvertAvailable;
        }

        protected override void OnDeactivate() {
            AdvertManager.OnAdvertAvailable -= OnAdvertManagerAdvertAvailable;

            // Stopped coroutines never reach their Remove call, so clearing the map is what lets
            // RequestAdvert schedule those types again after reactivation.
            foreach (var coroutine in requestAdvertDelayedCoroutines.Values) {
                StopCoroutine(coroutine);
            }
            requestAdvertDelayedCoroutines.Clear();
            
            base.OnDeactivate();
        }
        
        protected virtual Boolean GetIsGameReady() => true;

        #region Adverts

        public Boolean CanShowVideoReward => CanShowAdvert(AdType.VideoReward);

        /// <summary>
        /// In debug mode banners are never available, and other types open 25 s after their last
        /// showing: shown at 40 s, available after 65 s.
        /// </summary>
        public virtual Boolean CanShowAdvert(AdType type) {
            if (showDebugAdverts) {
                return
                    type != AdType.Banner &&
                    Time.realtimeSinceStartup > debugAdvertShownTimeMap[type] + DebugAdvertBlockTime;
            }

            return AdvertManager.HasAdvert(type);
        }

        public Boolean HasAdvert(AdType adType) => AdvertManager.HasAdvert(adType);

        private IEnumerator DisplayDebugAdvert(AdType type, Action completeAction, Action cancelledAction) {
            var cancelled = false;
            
            // The busy panel doubles as the fake advert, showing the type name.
            busyPanel.Show(type.ToString());

            // Unscaled time keeps the fake advert at 1.5 s even with a time scale of zero; holding
            // Escape cancels it.
            for (var timer = 0f; timer < 1.5f; timer += Time.unscaledDeltaTime) {
                if (Input.GetKey(KeyCode.Escape)) {
                    cancelled = true;
                    break;
                }

                yield return null;
            }

            busyPanel.Visible = false;
            // Recorded whether cancelled or completed, so either outcome starts the 25-second
            // block.
            debugAdvertShownTimeMap[type] = Time.realtimeSinceStartup;
            
            if (cancelled) cancelledAction?.Invoke();
            else completeAction?.Invoke();
        }

        /// <summary>
        /// Returns true only when an advert actually starts. In debug mode failedAction is never
        /// called and nothing is logged to analytics.
        /// </summary>
        public Boolean DisplayAdvert(AdType adType, AdvertServedReason reason, Action completeAction, Action cancelledAction, Action<String> failedAction, String placement = null) {
            if (showDebugAdverts) {
                if (CanShowAdvert(adType)) {
                    StartCoroutine(DisplayDebugAdvert(adType, completeAction, cancelledAction));
                    return true;
                }
            }
            else {
                var result = AdvertManager.DisplayAdvert(adType,
                    () => {
                        // After a real advert completes or is cancelled, a replacement is
                        // requested one second later.
                        RequestAdvert(adType, 1);
                        completeAction?.Invoke();
                        AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Default, AdvertUnavailableReason.None, null, placement);
                    },
                    () => {
                        RequestAdvert(adType, 1);
                        cancelledAction?.Invoke();
                        AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Cancelled, AdvertUnavailableReason.None, null, placement);
                    },
                    (error) => {
                        failedAction?.Invoke(error);
                        AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Error, AdvertUnavailableReason.None, error, placement);
                    },
                    null,
                    placement
                );
                // When the manager refuses, nothing is logged and the method falls through to
                // return false.
                if (result) {
                    AnalyticsManager.LogAdvertStarted(adType, reason, placement);
                    return true;
                }
            }

            return false;
        }
        
        protected virtual void Update() {
            // Unscaled time keeps periodic requests running while the game is paused through the
            // time scale.
            advertRequestTimer += Time.unscaledDeltaTime;
            if (advertRequestTimer >= AdvertRequestInterval) {
                RequestAdverts();
                advertRequestTimer = 0f;
            }

            if (!showDebugAdverts) return;
            
            foreach (var adType in (AdType[])Enum.GetValues(typeof(AdType))) {
                var available = CanShowAdvert(adType);
                // Add and Remove return true only on a change. For example, VideoReward becoming
                // available fires once, then fires again only when it becomes unavailable.
                if (available && debugAdvertReadySet.Add(adType) || !available && debugAdvertReadySet.Remove(adType)) {
                    OnAdvertManagerAdvertAvailable(adType, available);
                }
            }
        }

        private void RequestAdverts() {
            RequestAdvert(AdType.Banner);
            RequestAdvert(AdType.VideoReward);
            RequestAdvert(AdType.Interstitial);
        }

        /// <summary>
        /// Holds at most one pending delayed request per ad type; the entry is removed when its
        /// coroutine finishes.
        /// </summary>
        private readonly Dictionary<AdType, Coroutine> requestAdvertDelayedCoroutines = new Dictionary<AdType, Coroutine>();
        
        private void RequestAdvert(AdType adType, Single delay) {
            // A call while a request is already pending is ignored, so the existing delay is not
            // restarted.
            if (requestAdvertDelayedCoroutines.ContainsKey(adType)) return;
            requestAdvertDelayedCoroutines[adType] = StartCoroutine(RequestAdvertDelayed(adType, delay));
        }
        
        private IEnumerator RequestAdvertDelayed(AdType adType, Single delay) {
            yield return new WaitForSeconds(delay);
            RequestAdvert(adType);
            requestAdvertDelayedCoroutines.Remove(adType);
        }
        
        private void RequestAdvert(AdType adType) {
            // AllowRequestAdvert returns false here, so no advert is requested unless a subclass
            // overrides it.
            if (!AllowRequestAdvert(adType)) return;
            if (AdvertManager.RequestAdvert(adType,
                () => {
                    AnalyticsManager.LogAdvertLoaded(adType);
                },
                (message) => {
                    AnalyticsManager.LogAdvertRequestFailed(adType, message);
                }
            )) {
                // Logged only when AdvertManager accepts the request.
                AnalyticsManager.LogAdvertRequested(adType);
            }
        }

        protected virtual Boolean AllowRequestAdvert(AdType adType) => false;

        #endregion

        #region Analytics and AB testing
        
        public void LogAnalytics(String eventName, Dictionary<String, object> eventData) {
            AnalyticsManager.LogGameEvent(eventName, eventData);
        }

        #endregion

        #region Interstitial

        protected virtual Boolean CanShowInterstitial(AdvertServedReason reason) => true;

        /// <summary>
        /// Example: blockTime 30, firstSessionBlockTime 60 in a first session gives minBlockTime
        /// 60, so 45 s after game start returns false. With interval 90 and the last advert at 100
        /// s, the check at 180 s has 80 &lt; 90 and returns false.
        /// </summary>
        protected virtual Boolean InterstitialApplicable {
            get {
                var interval = (Single)ExperimentManager.AdvertInterval.Value;
                var blockTime = (Single)ExperimentManager.AdvertBlockTime.Value;
                var firstSessionBlockTime = (Single)ExperimentManager.FirstSessionAdvertBlockTime.Value;
                var minBlockTime = AnalyticsManager.FirstSession ? Mathf.Max(blockTime, firstSessionBlockTime) : blockTime;
                
                var timeSinceGameStart = Time.realtimeSinceStartup - gameStartTime;
                // A block time below one second switches off the start-of-game block.
                if (minBlockTime >= 1f && timeSinceGameStart <= minBlockTime) return false;
                // The negated comparison also rejects NaN; an interval of one second or less
                // disables interstitials entirely.
                if (!(interval > 1f)) return false;
                
                var timeSinceAdvert = Time.realtimeSinceStartup - advertShownTime;
                return timeSinceAdvert > interval;
            }
        }

        protected void ResetAdvertShownTime() => advertShownTime = Time.realtimeSinceStartup;
        
        public Boolean ShowVideoReward(AdvertServedReason reason, Action onComplete, Action onCancelled, Action<String> onFailed, String placement = null) {
            // Immediate requests for both types, bypassing the one-second delay path.
            RequestAdvert(AdType.Interstitial);
            RequestAdvert(AdType.VideoReward);

            // Resetting advertShownTime here makes a rewarded video also restart the interstitial
            // interval; a failure leaves it unchanged.
            Action<Action> shownAction = (action) => {
                ResetAdvertShownTime();
                action?.Invoke();
            };
            
            return DisplayAdvert(AdType.VideoReward, reason, () => shownAction(onComplete), () => shownAction(onCancelled), onFailed, placement);
        }
        
        public Boolean ShowInterstitial(AdvertServedReason reason, Action onComplete = null, Action<String> onFailed = null) {
            RequestAdvert(AdType.Interstitial);
            RequestAdvert(AdType.VideoReward);
            
            if (CanShowInterstitial(reason) && InterstitialApplicable) {
                Action shownAction = () => {
                    ResetAdvertShownTime();
                    onComplete?.Invoke();
                }; 
                // The same action serves completion and cancellation, so onComplete runs even when
                // the interstitial is cancelled.
                return DisplayAdvert(AdType.Interstitial, reason, shownAction, shownAction, onFailed);
            }
            return false;
        }
        #endregion

        #region Busy

        /// <summary>
        /// Reads and writes the busy panel, which stays null until LoadBusy's completion action
        /// runs.
        /// </summary>
        public Boolean Busy { get => busyPanel.Visible; set => busyPanel.Visible = value; }

        private class BusyPanel : UiManager.Panel {
            readonly UiDataPanelBusy PanelData;

            /// <summary>
            /// Mirrors the root canvas disabled flag; Visible reports its inverse.
            /// </summary>
            Boolean disabled;
            
            public BusyPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData) {
                PanelData = GetPanelData<UiDataPanelBusy>(null);
            }

            public void Setup() {
                Visible = false;
            }

            public void Show(String message) {
                Visible = true;
                PanelData.messageText.text.Value = (LocalisationString)message;
            }

            public Boolean Visible {
                get => !disabled;
                set {
                    disabled = !value;
                    PanelData.rootCanvas.disabled.Value = disabled;
                    // Hiding also unsets the message, so the next Show starts without stale text.
                    if (!value) PanelData.messageText.text.Unset();
                }
            }
        }

        BusyPanel busyPanel;

        private void LoadBusy(AssetManager.IHandle parentHandle) {
            var operation = new DefaultAsynchronousOperation<BusyPanel>();
            // The panel is assigned and hidden only when the asynchronous load completes.
            operation.completionAction += (panel) => {
                busyPanel = panel;
                busyPanel.Setup();
            };
            UiManager.Load<BusyPanel>("uiscene_busy", operation, parentHandle);
        }

        #endregion
    }
}
