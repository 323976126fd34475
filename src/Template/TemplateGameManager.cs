/*
 * Runs the shared game session for a game built on this template. A derived class supplies the
 * gameplay through the abstract members, while this class moves each round between the Reset,
 * Started and Stopped states, keeps settings and scores in PlayerPrefs, and decides when banner,
 * interstitial and rewarded adverts appear. A round goes from HandleStartGame through
 * ProcessStartGame to StartGame. StopGame then either opens the continue panel or goes through
 * HandleStopGame to ProcessStopGame, which reloads the main menu. The nested main menu, continue,
 * store, bonus, busy and tips panels are loaded through the UI manager and call back into this
 * class. They share its pause counters, banner position and per-session game counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DallaVo;
using DallaVo.AssetManagement;
using static DallaVo.DebugManager;
using DallaVo.Environment;
using DallaVo.Localisation;
using DallaVo.LocalNotifications;
using DallaVo.NotificationManagement;
using static DallaVo.SceneManager;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using DallaVo.Utilities.Encryption;
using DallaVo.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Random = UnityEngine.Random;
namespace Template
{
    public abstract class TemplateGameManager : BaseTemplateGameManager
    {
        private const string NoAdsPurchaseKey = "no_ads_purchase_key";

        /// <summary>
        /// Base parts of the PlayerPrefs keys. Each stored game-manager value joins GameManagerKey,
        /// an underscore and one of these names, so renaming any part leaves values saved under the
        /// old key unread.
        /// </summary>
        private const string GameManagerKey = "GameManager";
        private const string HighScoreKey = "HighScore";
        private const string TimeInMenuKey = "TimeInMenu";
        private const string PausedKey = "Paused";
        private const string LevelKey = "Level";
        private const string GamesPlayedKey = "NumberOfPlays";
        private const string DebugMarketingKey = "DebugMarketing";
        private const string SoundEnabledKey = "SoundEnabled";
        private const string MusicEnabledKey = "MusicEnabled";
        private const string SoundVolume = "Volume";
        private const string HapticEnabledKey = "HapticEnabled";
        private const string PlayerNameKey = "PlayerName";
        private const string TotalInterstitialWatchedKey = "TotalInterstitialWatched";
        private const string TotalRewardedWatchedKey = "TotalRewardedWatched";
        private const string GdprAnalyticsKey = "GDPRAnalytics";
        private const string GdprAgeKey = "GDPRAge";
        private const string GdprAdsKey = "GDPRAds";
        private const string GdprConfirmedKey = "GDPR";

        /// <summary>
        /// Composed keys: for example GameManagerHighScoreKey is "GameManager_HighScore" and
        /// GameManagerLevelKey is "GameManager_Level".
        /// </summary>
        private const string GameManagerHighScoreKey = GameManagerKey + "_" + HighScoreKey;
        private const string GameManagerLevelKey = GameManagerKey + "_" + LevelKey;
        private const string GameManagerGamesPlayedKey = GameManagerKey + "_" + GamesPlayedKey;
        private const string GameManagerTotalInterstitialWatchedKey = GameManagerKey + "_" + TotalInterstitialWatchedKey;
        private const string GameManagerTotalRewardedWatchedKey = GameManagerKey + "_" + TotalRewardedWatchedKey;
        private const string GameManagerDebugMarketingKey = GameManagerKey + "_" + DebugMarketingKey;
        private const string GameManagerSoundEnabledKey = GameManagerKey + "_" + SoundEnabledKey;
        private const string GameManagerMusicEnabledKey = GameManagerKey + "_" + MusicEnabledKey;
        private const string GameManagerSoundVolumeKey = GameManagerKey + "_" + SoundVolume;
        private const string GameManagerHapticEnabledKey = GameManagerKey + "_" + HapticEnabledKey;
        private const string GameManagerPlayerNameKey = GameManagerKey + "_" + PlayerNameKey;
        private const string GameManagerGdprAnalyticsKey = GameManagerKey + "_" + GdprAnalyticsKey;
        private const string GameManagerGdprAgeKey = GameManagerKey + "_" + GdprAgeKey;
        private const string GameManagerGdprAdsKey = GameManagerKey + "_" + GdprAdsKey;
        private const string GameManagerGdprCompletedKey = GameManagerKey + "_" + GdprConfirmedKey;

        /// <summary>
        /// Resources path of the UI configuration loader, which UiConfiguration loads on first
        /// access.
        /// </summary>
        private const string UiConfigurationName = "configuration/prefab_ui_configuration";

        private const float PausedDurationForAdvert = 20f;

        /// <summary>
        /// Fixed at AfterGame, so InterstialAfterGame is true and InterstialBeforeGame is false.
        /// Interstitials are therefore considered when a round stops and not before it starts.
        /// </summary>
        protected const InterstitialPlacement InterstitialDisplayPlacement = InterstitialPlacement.AfterGame;

        public const string BonusDescriptionKey = "Bonus_Description";

        /// <summary>
        /// A pause only counts as sleep, and is taken out of SessionLength, when it lasts longer
        /// than this many seconds. A 45 s pause stays in the session, while a 90 s pause adds 90 to
        /// sleepDuration.
        /// </summary>
        private const float SleepThreshold = 60f;
        /// <summary>
        /// Used twice. The simulated editor advert lasts this many real seconds, and
        /// WaitForLoadActions gives advert start-up and the first requests this many seconds
        /// between them.
        /// </summary>
        private const float MaximumAdvertWaitTime = 5f;

        /// <summary>
        /// enterMenuTime is reset whenever the main menu finishes loading or the app resumes, and
        /// it measures menu time for analytics. startGameTime marks the latest ProcessStartGame.
        /// gameDuration adds up the played time of a round across its continues.
        /// </summary>
        private float enterMenuTime;
        private float startGameTime;
        private float gameDuration;

        /// <summary>
        /// continueOfferTime is stamped when the continue panel has loaded. continueReason is
        /// written by StoreContinueReason and logged when the continue is claimed.
        /// </summary>
        private float continueOfferTime;
        private TemplateAnalyticsManager.ContinueReason continueReason;

        private bool updatedNadsScore;

        /// <summary>
        /// Last position sent to AdvertManager, so SetBannerPosition can skip calls that would not
        /// change it.
        /// </summary>
        private BannerPosition currentBannerPosition;

        /// <summary>
        /// Records, when asset loading completes, whether the launch banner is not meant to be
        /// visible.
        /// </summary>
        private bool bannerAdvertHidden;

        /// <summary>
        /// Nested pause counts: one for pauses taken while a round is Started, one for pauses taken
        /// in any other state. PauseGame calls PauseActive or PauseInactive only when a count moves
        /// between 0 and 1.
        /// </summary>
        private int activePauseCount;
        private int inactivePauseCount;

        /// <summary>
        /// Stops HandleAutoStart from starting a second round while one start is under way;
        /// ProcessStartGame clears it.
        /// </summary>
        private bool autoStarting;

        /// <summary>
        /// Real time at which the app was last suspended; OnPause uses it to measure the length of
        /// the pause.
        /// </summary>
        private float pausedTime;

        /// <summary>
        /// Set by StopGame when the reason is LevelComplete. It selects the LevelComplete menu and
        /// start reason, and it allows auto-restart even when the autoRestartGame setting is off.
        /// </summary>
        private bool levelCompleted;

        /// <summary>
        /// sessionStartTime is set in Startup. sleepDuration adds up long pauses so that
        /// SessionLength leaves them out.
        /// </summary>
        private float sessionStartTime;
        private float sleepDuration;

        /// <summary>
        /// Set once the main menu after a round has loaded and cleared by ProcessStartGame;
        /// auto-restarts wait for it.
        /// </summary>
        private bool restartGameReady;

        /// <summary>
        /// Backing field for Muted. It lives only in memory and is never saved.
        /// </summary>
        private bool soundMuted;

        /// <summary>
        /// True from the start of a ShowCustomInterstitial advert until its completion; StopGame
        /// throws while it is set.
        /// </summary>
        private bool customAdvertShowing;

        /// <summary>
        /// Backing field, written only through the GameState setter, which checks the pause
        /// counters.
        /// </summary>
        private State gameState;

        private UiConfigurationDataStorageAsset cachedUiConfiguration;

        /// <summary>
        /// Limits the extra-life advert to one per round; ProcessStopGame resets it.
        /// </summary>
        private bool seenExtraLifeAdvert;

        /// <summary>
        /// Pending auto-start and auto-restart flags. instantAutoRestart marks a zero-delay restart
        /// that waits for OnRestartGameReady.
        /// </summary>
        private bool waitingForAutoStart;
        private bool instantAutoRestart;
        private bool waitingForAutoRestart;

        /// <summary>
        /// On iOS the id is the application identifier with ".score" appended. On Android it comes
        /// from the runtime configuration. On every other platform, the editor included, it is an
        /// empty string.
        /// </summary>
        private string ScoreLeaderboardId
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return Application.identifier + ".score";
                    case RuntimePlatform.Android:
                        return RuntimeConfiguration.googleLeaderboardId;
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Games started in the current analytics session. HandleStartGame adds one for each start
        /// that is not a continuation, NextTurn adds one per turn, and OnSessionEnded sets both
        /// counts back to 0. GameCountSinceAdvert also drops to 0 after an interstitial ends or a
        /// rewarded advert finishes.
        /// </summary>
        public int GameCount { get; private set; }
        public int GameCountSinceAdvert { get; private set; }

        /// <summary>
        /// GameStartTime is stamped by the first HandleStartGame of a session and starts the advert
        /// block time. InterstitialShownTime is stamped at the same moment and again after each
        /// interstitial. RewardedShownTime is stamped after each rewarded advert that finishes or
        /// is cancelled.
        /// </summary>
        protected float GameStartTime { get; private set; }
        protected float InterstitialShownTime { get; private set; }
        protected float RewardedShownTime { get; private set; }

        public DebugVideoMode DebugVideoModeValue { get; private set; }

        /// <summary>
        /// Time of the latest advert of either kind, used by InterstitialApplicable for the advert
        /// interval. For example, an interstitial at 300 s and a rewarded advert at 420 s give 420
        /// s.
        /// </summary>
        protected float AdvertShownTime => Mathf.Max(InterstitialShownTime, RewardedShownTime);

        /// <summary>
        /// Debug option stored as 1 or 0 and saved at once, so it survives restarts; a missing key
        /// reads as off.
        /// </summary>
        [Option("Marketing Mode", OptionFlag.None)]
        public bool DebugMarketingMode
        {
            get { return PlayerPrefs.GetInt(GameManagerDebugMarketingKey, 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerDebugMarketingKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Turning the option on moves Inactive to Active and leaves Active or Failed as they are.
        /// Turning it off first runs ContinueDebugVideoMode, which loads the main menu if a failed
        /// round is waiting, and then forces Inactive.
        /// </summary>
        [Option("Promo Video Mode/Enable", OptionFlag.CloseWhenPressed)]
        protected bool EnableDebugVideoMode
        {
            get { return DebugVideoModeValue != DebugVideoMode.Inactive; }
            set
            {
                if (value)
                {
                    if (DebugVideoModeValue == DebugVideoMode.Inactive)
                    {
                        DebugVideoModeValue = DebugVideoMode.Active;
                    }
                }
                else
                {
                    ContinueDebugVideoMode = true;
                    DebugVideoModeValue = DebugVideoMode.Inactive;
                }
            }
        }

        /// <summary>
        /// Write-only option that acts only in the Failed state. ProcessStopGame enters that state
        /// instead of loading the menu; this option then loads the menu with the record state and
        /// clears the mode.
        /// </summary>
        [Option("Promo Video Mode/Continue", OptionFlag.HideValue | OptionFlag.CloseWhenPressed)]
        protected bool ContinueDebugVideoMode
        {
            set
            {
                if (DebugVideoModeValue == DebugVideoMode.Failed)
                {
                    LoadMainMenu(RecordState, false);
                    DebugVideoModeValue = DebugVideoMode.Inactive;
                }
            }
        }

        /// <summary>
        /// Stored with a default of on. The setter sets AudioListener to Volume when true and to
        /// silence when false, unless Muted is set, and enables or disables the main menu music
        /// button to match.
        /// </summary>
        public virtual bool SoundEnabled
        {
            get { return PlayerPrefs.GetInt(GameManagerSoundEnabledKey, 1) != 0; }
            set
            {
                if (!Muted)
                {
                    AudioListener.volume = value ? Volume : 0.0f;
                }

                if (mainMenuPanel != null)
                {
                    mainMenuPanel.EnableMusicButton(value);
                }

                // Compares with the stored value so PlayerPrefs is written only on a change. The
                // listener and button updates above still run on every assignment, which
                // OnInitialise relies on.
                if (SoundEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerSoundEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// Only stores the flag, with a default of on. The menu shows music as on only when music
        /// and sound are both on.
        /// </summary>
        public virtual bool MusicEnabled
        {
            get { return PlayerPrefs.GetInt(GameManagerMusicEnabledKey, 1) != 0; }
            set
            {
                if (MusicEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerMusicEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>
        /// Stored with a default of 1. A new value reaches AudioListener only while sound is on and
        /// Muted is false; otherwise it is kept until SoundEnabled or Muted applies it.
        /// </summary>
        public virtual float Volume
        {
            get { return PlayerPrefs.GetFloat(GameManagerSoundVolumeKey, 1.0f); }
            set
            {
                PlayerPrefs.SetFloat(GameManagerSoundVolumeKey, value);
                if (!soundMuted && SoundEnabled)
                {
                    AudioListener.volume = value;
                }
            }
        }

        /// <summary>
        /// Temporary mute used around full-screen adverts. With sound turned off the listener stays
        /// at 0 either way, so unmuting never brings back sound the player turned off.
        /// </summary>
        public virtual bool Muted
        {
            get { return soundMuted; }
            set
            {
                soundMuted = value;
                if (SoundEnabled)
                {
                    AudioListener.volume = soundMuted ? 0.0f : Volume;
                }
            }
        }

        /// <summary>
        /// Passes the value to HapticFeedback on every assignment. On a real change it also saves
        /// the value and plays one selection vibration.
        /// </summary>
        public virtual bool HapticEnabled
        {
            get { return PlayerPrefs.GetInt(GameManagerHapticEnabledKey, 1) != 0; }
            set
            {
                HapticFeedback.enabled = value;
                if (HapticEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerHapticEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                    HapticFeedback.SelectionVibrate();
                }
            }
        }

        /// <summary>
        /// Hooks for derived games: the name returned when none is stored, and the length limit,
        /// where 0 means no limit.
        /// </summary>
        protected virtual string DefaultPlayerName => "";
        protected virtual int MaximumPlayerNameLength => 0;

        public virtual string PlayerName
        {
            get { return PlayerPrefs.GetString(GameManagerPlayerNameKey, DefaultPlayerName); }
            set
            {
                // Truncates to MaximumPlayerNameLength when that is positive; for example, a limit
                // of 8 turns "Alexandria" into "Alexandr". The value must not be null when a limit
                // is set, because its Length is read.
                var trimmedValue = MaximumPlayerNameLength > 0
                    ? value.Substring(0, Mathf.Min(value.Length, MaximumPlayerNameLength))
                    : value;
                PlayerPrefs.SetString(GameManagerPlayerNameKey, trimmedValue);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Lifetime count of finished rounds, 0 when never stored. ProcessStopGame adds one as its
        /// last step, so FirstPlay stays true through the whole first round, continues included.
        /// </summary>
        public int TotalGamesPlayed
        {
            get { return PlayerPrefs.GetInt(GameManagerGamesPlayedKey); }
            private set
            {
                PlayerPrefs.SetInt(GameManagerGamesPlayedKey, value);
                PlayerPrefs.Save();
            }
        }

        public bool FirstPlay => TotalGamesPlayed == 0;

        /// <summary>
        /// Lifetime advert counters, saved on each change. While TotalInterstitialWatched is 0,
        /// InterstitialApplicable uses the initial game-count threshold.
        /// </summary>
        protected int TotalInterstitialWatched
        {
            get { return PlayerPrefs.GetInt(GameManagerTotalInterstitialWatchedKey); }
            private set
            {
                PlayerPrefs.SetInt(GameManagerTotalInterstitialWatchedKey, value);
                PlayerPrefs.Save();
            }
        }

        protected int TotalRewardedWatched
        {
            get { return PlayerPrefs.GetInt(GameManagerTotalRewardedWatchedKey); }
            private set
            {
                PlayerPrefs.SetInt(GameManagerTotalRewardedWatchedKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// True while at least one PauseGame(true) on that counter has no matching unpause.
        /// GameState refuses changes while either one is true.
        /// </summary>
        public bool PausedActive => activePauseCount > 0;
        public bool PausedInactive => inactivePauseCount > 0;

        protected State GameState
        {
            get { return gameState; }
            private set
            {
                // Both pause counters must be 0, because PauseGame picks its counter from
                // GameState. Changing state in the middle of a pause would make the matching
                // unpause decrement the other counter, so ProcessStartGame, StopGame and
                // ProcessStopGame throw if they run while paused.
                if (PausedActive || PausedInactive)
                {
                    throw new InvalidOperationException("Cannot change the game state while paused");
                }

                gameState = value;
            }
        }

        /// <summary>
        /// Continues taken in the current round. It is compared with MaximumContinueCount and reset
        /// to 0 by ProcessStopGame.
        /// </summary>
        protected int ContinueCount { get; private set; }

        public UiConfigurationDataStorageAsset UiConfiguration
        {
            get
            {
                // The result is cached only when the loader is found. If the Resources asset is
                // missing, this returns null and retries the load on every access.
                if (cachedUiConfiguration == null)
                {
                    var storageLoader = Resources.Load<UiDataStorageLoader>(UiConfigurationName);
                    if (storageLoader != null)
                    {
                        cachedUiConfiguration = (UiConfigurationDataStorageAsset) storageLoader.UiAsset;
                    }
                }

                return cachedUiConfiguration;
            }
        }

        /// <summary>
        /// Hides the base property behind the game-specific initialiser; the cast throws
        /// InvalidCastException if the base holds another initialiser type. The manager properties
        /// below all read through it.
        /// </summary>
        protected new GameTemplateInitialiser TemplateInitialiser => (GameTemplateInitialiser) base.TemplateInitialiser;
        public DebugManager DebugManager => TemplateInitialiser.DebugManager;
        protected KeyboardManager KeyboardManager => TemplateInitialiser.KeyboardManager;
        protected TemplateStoreManager StoreManager => TemplateInitialiser.StoreManager;
        protected ScreenCaptureManager ScreenCaptureManager => TemplateInitialiser.ScreenCaptureManager;
        protected TemplateUiManager UiManager => TemplateInitialiser.UiManager;

        /// <summary>
        /// Continue panel settings and game tuning values are read from the experiment manager each
        /// time they are used, so a changed experiment value applies at the next read.
        /// </summary>
        private ContinueLayout ContinueUiLayout => ExperimentManager.ContinueLayout.Value;

        private float ContinueCountdownDuration => (float)ExperimentManager.ContinueCountdownDuration.Value;

        private float ContinueRejectDelay => (float)ExperimentManager.ContinueRejectDelay.Value;

        public double GameExperimentMultiplier1 => ExperimentManager.GameMultiplier1.Value;
        
        public double GameExperimentMultiplier2 => ExperimentManager.GameMultiplier2.Value;
        
        public double GameExperimentMultiplier3 => ExperimentManager.GameMultiplier3.Value;
        
        public int GameExperimentLimit1 => ExperimentManager.GameLimit1.Value;
        
        public int GameExperimentLimit2 => ExperimentManager.GameLimit2.Value;
        
        public int GameExperimentLimit3 => ExperimentManager.GameLimit3.Value;

        /// <summary>
        /// Called when the extra-life rewarded advert started by ShowExtraLifeAdvert finishes; the
        /// derived game grants the life.
        /// </summary>
        protected abstract void AddExtraLife();

        /// <summary>
        /// Should return a 0 value when infinite continues is desired.
        /// </summary>
        protected virtual int MaximumContinueCount => 1;
        
        protected bool VoodooReleaseMode => false;

        /// <summary>
        /// Final game-specific check in ContinueGameAvailable, made after the advert, count and
        /// score conditions.
        /// </summary>
        protected abstract bool ContinueGameAllowed { get; }

        /// <summary>
        /// Lifecycle hooks in call order. LoadAssets runs during OnLoadSceneAssets and
        /// LoadAssetsAfterScene once the asset scene is loaded. SetupScene runs at the end of
        /// WaitForLoadActions. StartGame is called from ProcessStartGame after the state becomes
        /// Started. ResetGame is called near the end of ProcessStopGame.
        /// </summary>
        protected abstract void LoadAssets(AssetManager.IHandle parentHandle);
        protected abstract void LoadAssetsAfterScene(IScene scene, AssetManager.IHandle parentHandle);
        protected abstract void SetupScene(IScene scene);
        protected abstract void StartGame(StartGameReason reason);
        public abstract void ResetGame();

        /// <summary>
        /// Raised by ProcessStopGame with an empty dictionary. Handlers add entries that are sent
        /// with the minigame-completed analytics.
        /// </summary>
        public event Action<Dictionary<string, object>> GameCompleteAnalyticsEvent;

        /// <summary>
        /// Subscribed by InitialiseLocalNotifications on iOS. OnClosedNadsFirstTime removes itself
        /// after one call, so notification registration happens once.
        /// </summary>
        private event Action OnClosedNadsPromotion;

        /// <summary>
        /// A visible placement with a non-Default setting is converted by parsing the setting's
        /// name as a BannerPosition. Setting names used this way must therefore match
        /// BannerPosition names, or Enum.Parse throws. Hidden placements and Default both give
        /// Bottom.
        /// </summary>
        private BannerPosition GetBannerPosition(bool visible, RuntimeConfiguration.BannerSetting setting)
        {
            if (visible && setting != RuntimeConfiguration.BannerSetting.Default)
            {
                return (BannerPosition) Enum.Parse(typeof(BannerPosition), setting.ToString());
            }

            return BannerPosition.Bottom;
        }

        /// <summary>
        /// A banner placement is visible unless the no-ads purchase is active or its runtime
        /// setting is Disabled.
        /// </summary>
        private bool LaunchBannerVisible => !NoAdsMode && RuntimeConfiguration.launchBannerSetting != RuntimeConfiguration.BannerSetting.Disabled;

        private BannerPosition LaunchBannerPosition => GetBannerPosition(LaunchBannerVisible, RuntimeConfiguration.launchBannerSetting);

        private bool MenuBannerVisible => !NoAdsMode && RuntimeConfiguration.menuBannerSetting != RuntimeConfiguration.BannerSetting.Disabled;

        private BannerPosition MenuBannerPosition => GetBannerPosition(MenuBannerVisible, RuntimeConfiguration.menuBannerSetting);

        private bool GameBannerVisible => !NoAdsMode && RuntimeConfiguration.gameBannerSetting != RuntimeConfiguration.BannerSetting.Disabled;

        private BannerPosition GameBannerPosition => GetBannerPosition(GameBannerVisible, RuntimeConfiguration.gameBannerSetting);

        /// <summary>
        /// Unlike the other placements, the continue banner also needs CanShowAdvert(Banner), which
        /// requires a banner to be available already.
        /// </summary>
        private bool ContinueBannerVisible => CanShowAdvert(AdType.Banner) && RuntimeConfiguration.continueBannerSetting != RuntimeConfiguration.BannerSetting.Disabled;

        private BannerPosition ContinueBannerPosition => GetBannerPosition(ContinueBannerVisible, RuntimeConfiguration.continueBannerSetting);

        /// <summary>
        /// Lets gameplay input ignore touches over the main menu, continue or bonus panels; each
        /// test is false while its panel is not loaded.
        /// </summary>
        protected bool IsTouchOverUi(Vector2 position)
        {
            return IsTouchOverMainMenu(position) || IsTouchOverContinue(position) || IsTouchOverBonus(position);
        }

        private void InitialiseInvites()
        {
        }

        /// <summary>
        /// The launch banner position is set only when the advert manager initialises. Advert
        /// requests start later, in WaitForLoadActions.
        /// </summary>
        private void InitialiseAdverts()
        {
            if (InitialiseAdvertManager())
            {
                SetBannerPosition(BannerState.Launch);
            }
        }

        /// <summary>
        /// Hides the banner when asked, and also whenever no-ads or banner-disabled mode is on.
        /// HideBannerAdvert(false) therefore cannot show a banner in those modes.
        /// </summary>
        private void HideBannerAdvert(bool hide = true)
        {
            AdvertManager.HideBannerAdvert(hide || NoAdsMode || AdsBannersDisabledMode);
        }

        /// <summary>
        /// Offered at most once per round, and only when a rewarded advert can be shown. gameIndex
        /// is the number of the coming game (GameCount + 1). With initial 3 and repeat 2 the offer
        /// appears for games 3, 5, 7 and so on; with initial 3 and repeat 0 only for game 3; with
        /// initial 0 and repeat 4 for games 4, 8, 12; with both at 0 never.
        /// </summary>
        protected bool ExtraLifeAvailable
        {
            get
            {
                if (CanShowAdvert(AdType.VideoReward) && !seenExtraLifeAdvert)
                {
                    var initial = ExperimentManager.InitialExtraLifeAtGameCount.Value;
                    var repeat = ExperimentManager.ExtraLifeAtGameCount.Value;
                    var gameIndex = GameCount + 1;
                    if (initial > 0)
                    {
                        if (gameIndex >= initial)
                        {
                            if (repeat > 0)
                            {
                                return (gameIndex - initial) % repeat == 0;
                            }
                            return gameIndex == initial;
                        }
                    }
                    else if (repeat > 0)
                    {
                        return gameIndex % repeat == 0;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The flag is set as soon as the advert is started, so the offer disappears for the rest
        /// of the round whether or not the advert is watched to the end.
        /// </summary>
        private void ShowExtraLifeAdvert()
        {
            ShowRewardedAdvert(AdvertServedReason.ExtraLife, AddExtraLife, null, true);
            seenExtraLifeAdvert = true;
        }

        /// <summary>
        /// PauseGame calls this on the first pause and last unpause of a Started round, and
        /// PauseInactive for other states. Both default to HandlePause, so an override that skips
        /// base loses the time-scale change.
        /// </summary>
        protected virtual void PauseActive(bool pause)
        {
            HandlePause(pause);
        }

        protected virtual void PauseInactive(bool pause)
        {
            HandlePause(pause);
        }

        /// <summary>
        /// Stops or resumes scaled time. Timers based on unscaled or real time, like those in the
        /// coroutines here, keep running.
        /// </summary>
        protected virtual void HandlePause(bool pause)
        {
            Time.timeScale = pause ? 0.0f : 1.0f;
        }

        /// <summary>
        /// Non-banner requests only need adverts to be enabled. A banner request also needs banners
        /// enabled and at least one of the four banner placements visible.
        /// </summary>
        private bool CanRequestAdvert(AdType type)
        {
            return !AdsDisabledMode && (type != AdType.Banner || !AdsBannersDisabledMode) &&
                   (type != AdType.Banner || (LaunchBannerVisible || MenuBannerVisible || GameBannerVisible || ContinueBannerVisible));
        }

        /// <summary>
        /// Maps the UI stage to its configured position and tells AdvertManager only when it
        /// differs from the last position sent. An unknown stage throws.
        /// </summary>
        private void SetBannerPosition(BannerState state)
        {
            BannerPosition position;
            switch (state)
            {
                case BannerState.Launch:
                    position = LaunchBannerPosition;
                    break;
                case BannerState.Menu:
                    position = MenuBannerPosition;
                    break;
                case BannerState.Game:
                    position = GameBannerPosition;
                    break;
                case BannerState.Continue:
                    position = ContinueBannerPosition;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }

            if (position != currentBannerPosition)
            {
                AdvertManager.SetBannerPosition(position);
                currentBannerPosition = position;
            }
        }

        /// <summary>
        /// Broadcasts that an advert has loaded so open panels can react; the main menu uses it to
        /// refresh the extra-life button when a rewarded advert arrives.
        /// </summary>
        protected virtual void OnAdvertLoaded(AdType type)
        {
            Trigger(new NotificationAdvertLoaded(type));
        }

        /// <summary>
        /// The loaded and failed callbacks log analytics when the manager reports back. "Requested"
        /// is logged only if the manager accepted the request.
        /// </summary>
        private void RequestAdvert(AdType type)
        {
            if (CanRequestAdvert(type))
            {
                if (AdvertManager.RequestAdvert(type,
                    () =>
                    {
                        OnAdvertLoaded(type);
                        AnalyticsManager.LogAdvertLoaded(type);
                    },
                    (message) => AnalyticsManager.LogAdvertRequestFailed(type, message)))
                {
                    AnalyticsManager.LogAdvertRequested(type);
                }
            }
        }

        /// <summary>
        /// Interstitial and rewarded adverts are requested every time and the banner only when
        /// asked. This runs around each advert and stage change so the next advert is ready.
        /// </summary>
        private void RequestAdverts(bool requestBanner)
        {
            if (requestBanner)
            {
                RequestAdvert(AdType.Banner);
            }
            RequestAdvert(AdType.VideoReward);
            RequestAdvert(AdType.Interstitial);
        }

        /// <summary>
        /// Checks in priority order: no advert support, experiment switch-off, no-ads purchase,
        /// then nothing loaded. For example, with a no-ads purchase and no interstitial loaded the
        /// reason is Purchased. None is returned only when an advert is ready.
        /// </summary>
        private AdvertUnavailableReason GetAdvertUnavailableReason(AdType type, string placementTag = null)
        {
            if (!AdvertManager.Available)
            {
                return AdvertUnavailableReason.Unsupported;
            }
            if (AdsDisabledMode || type == AdType.Banner && AdsBannersDisabledMode)
            {
                return AdvertUnavailableReason.Experiment;
            }
            if (NoAdsMode)
            {
                return AdvertUnavailableReason.Purchased;
            }
            if (!AdvertManager.HasAdvert(type))
            {
                return AdvertUnavailableReason.Unavailable;
            }
            return AdvertUnavailableReason.None;
        }

        /// <summary>
        /// Policy only, without checking whether an advert is loaded. Rewarded videos are blocked
        /// only by AdsDisabledMode and still play after a no-ads purchase. Banners are blocked by
        /// the banner switch or the purchase. Interstitials and other types are blocked by the
        /// purchase.
        /// </summary>
        private bool CanShowAdvertType(AdType type)
        {
            switch (type)
            {
                case AdType.VideoReward:
                    return !AdsDisabledMode;
                case AdType.Banner:
                    return !AdsBannersDisabledMode && !NoAdsMode;
                default:
                    return !NoAdsMode;
            }
        }

        /// <summary>
        /// Outside the editor an advert must be loaded and allowed. In the editor, non-banner types
        /// only need the policy check, because DisplayEditorAdvert simulates them.
        /// </summary>
        private bool CanShowAdvert(AdType type)
        {
            if (Application.isEditor && type != AdType.Banner)
            {
                return CanShowAdvertType(type);
            }
            return AdvertManager.HasAdvert(type) && CanShowAdvertType(type);
        }

        /// <summary>
        /// ShowInterstitialAdvert calls this for both finished and cancelled interstitials.
        /// Overrides should call base, or the lifetime count stops changing.
        /// </summary>
        protected virtual void OnInterstitialWatched(AdvertServedReason reason)
        {
            TotalInterstitialWatched += 1;
        }

        /// <summary>
        /// Hook for an interstitial that was wanted or tried but not shown. It runs after a display
        /// failure and on every path of ShowCustomInterstitial, HandleStartGame and HandleStopGame
        /// that skips the advert.
        /// </summary>
        protected virtual void OnInterstitialFailed(AdvertServedReason reason)
        {
        }

        /// <summary>
        /// Counts rewarded adverts watched to the end; cancelled ones are not counted.
        /// </summary>
        protected virtual void OnRewardedWatched()
        {
            TotalRewardedWatched += 1;
        }

        /// <summary>
        /// Pauses the game and mutes audio for a full-screen advert. Each call is matched by
        /// OnVideoAdvertEnd so the pause counter returns to where it was.
        /// </summary>
        private void OnPlayVideoAdvert()
        {
            PauseGame(true);
            Muted = true;
        }

        private void OnVideoAdvertEnd()
        {
            PauseGame(false);
            Muted = false;
        }

        /// <summary>
        /// Starts by refreshing the interstitial and rewarded requests. If the advert cannot be
        /// shown, onFailed runs at once and nothing is paused. Otherwise non-banner adverts pause
        /// and mute the game, and every outcome goes through onServed. onServed logs the status,
        /// unpauses and only then runs the matching callback, so game code resumes with time and
        /// audio already restored.
        /// </summary>
        private void ShowAdvert(AdType type, AdvertServedReason reason, Action onFinished, Action onCancelled, Action onFailed)
        {
            RequestAdverts(false);
            if (CanShowAdvert(type))
            {
                if (type != AdType.Banner)
                {
                    OnPlayVideoAdvert();
                }
                Action<AdvertServedStatus, Action, string> onServed = (status, action, error) =>
                {
                    AnalyticsManager.LogAdvertServed(type, reason, status, AdvertUnavailableReason.None, error);
                    if (type != AdType.Banner)
                    {
                        OnVideoAdvertEnd();
                    }
                    action?.Invoke();
                };
                // In the editor, non-banner adverts are simulated by a timed busy panel, and both
                // outcomes report the Default status.
                if (Application.isEditor && type != AdType.Banner)
                {
                    StartCoroutine(DisplayEditorAdvert(type, () => onServed(AdvertServedStatus.Default, onFinished, null), () => onServed(AdvertServedStatus.Default, onCancelled, null)));
                    return;
                }
                // The display call takes finished, cancelled, failed and reward callbacks, with
                // the reason as placement text. "Started" is logged only when the manager accepted
                // the call.
                if (AdvertManager.DisplayAdvert(type,
                    () => onServed(AdvertServedStatus.Default, onFinished, null),
                    () => onServed(AdvertServedStatus.Cancelled, onCancelled, null),
                    (error) => onServed(AdvertServedStatus.Error, onFailed, error),
                    (reward, amount) => AnalyticsManager.LogAdvertRewardGiven(type, reward, amount), reason.ToString()))
                {
                    AnalyticsManager.LogAdvertStarted(type, reason);
                }
            }
            else
            {
                onFailed?.Invoke();
            }
        }

        /// <summary>
        /// Shows the busy panel with the advert type's name for MaximumAdvertWaitTime real seconds;
        /// holding Escape ends it early as a cancel. Unscaled time is used because the game sits at
        /// timeScale 0 while this runs.
        /// </summary>
        private IEnumerator DisplayEditorAdvert(AdType type, Action onWatched, Action onCancelled)
        {
            bool cancelled = false;
            busyPanel.Show(type.ToString());
            for (float timer = 0.0f; timer < MaximumAdvertWaitTime; timer += Time.unscaledDeltaTime)
            {
                if (Input.GetKey(KeyCode.Escape))
                {
                    cancelled = true;
                    break;
                }

                yield return null;
            }

            busyPanel.Visible = false;
            if (cancelled)
            {
                onCancelled?.Invoke();
            }
            else
            {
                onWatched?.Invoke();
            }
        }

        /// <summary>
        /// Real time since startup. It keeps counting while timeScale is 0, so pause, menu and
        /// advert timings are not affected by PauseGame.
        /// </summary>
        protected float SecondsSinceStartup => Time.realtimeSinceStartup;

        /// <summary>
        /// Finishing and cancelling are handled alike: both stamp InterstitialShownTime, reset
        /// GameCountSinceAdvert and count as watched before onFinished runs. A failure only calls
        /// onFinished and then OnInterstitialFailed, leaving the counters unchanged so the next
        /// chance can try again.
        /// </summary>
        private void ShowInterstitialAdvert(AdvertServedReason reason, Action onFinished)
        {
            Action callback = () =>
            {
                InterstitialShownTime = SecondsSinceStartup;
                GameCountSinceAdvert = 0;
                OnInterstitialWatched(reason);
                onFinished?.Invoke();
            };
            ShowAdvert(AdType.Interstitial, reason, callback, callback, () =>
            {
                onFinished?.Invoke();
                OnInterstitialFailed(reason);
            });
        }

        /// <summary>
        /// A finished advert stamps the time, resets the games-since-advert count and calls
        /// onFinished. A cancel stamps the time without resetting the count. Both then request
        /// adverts again. A display failure goes straight to onCancelledOrFailed without either
        /// step.
        /// </summary>
        private void ShowRewardedAdvert(AdvertServedReason reason, Action onFinished, Action onCancelledOrFailed, bool refill = false)
        {
            ShowAdvert(
                AdType.VideoReward,
                reason,
                () =>
                {
                    RewardedShownTime = SecondsSinceStartup;
                    GameCountSinceAdvert = 0;
                    OnRewardedWatched();
                    onFinished?.Invoke();
                    RequestAdverts(false);
                },
                () =>
                {
                    RewardedShownTime = SecondsSinceStartup;
                    onCancelledOrFailed?.Invoke();
                    RequestAdverts(false);
                },
                onCancelledOrFailed);
        }

        // Bonus overlay
        protected bool HasBonusUnlockContent()
        {
            if (Application.isEditor)
            {
                return true;
            }

            return CanShowAdvert(AdType.VideoReward);
        }

        /// <summary>
        /// The base only logs the offer; overrides should call base to keep the analytics.
        /// </summary>
        protected virtual void ShowBonusOffer(string placementTag)
        {
            AnalyticsManager.LogBonusOffered(placementTag);
        }

        /// <summary>
        /// Editor builds grant the bonus at once. On a device a rewarded advert must finish for
        /// onSuccess to run; a cancel or display failure calls onFail. Unlike ShowRewardedAdvert,
        /// this path neither stamps RewardedShownTime nor resets GameCountSinceAdvert.
        /// </summary>
        protected void BeginUnlockBonusProcess(Action onSuccess, Action onFail)
        {
            if (Application.isEditor)
            {
                onSuccess();
            }
            else
            {
                ShowAdvert(AdType.VideoReward, AdvertServedReason.Bonus,
                    () =>
                    {
                        AnalyticsManager.LogBonusAccepted("Bonus");
                        onSuccess?.Invoke();
                        RequestAdverts(false);
                    },
                    () =>
                    {
                        onFail?.Invoke();
                        RequestAdverts(false);
                    },
                    onFail);
            }
        }

        /// <summary>
        /// Needs the runtime setting and advert support. When false, OnLoadSceneAssets never loads
        /// the bonus panel.
        /// </summary>
        private bool AllowBonus => RuntimeConfiguration.gameSettings.allowBonus && AdvertManager.Available;

        /// <summary>
        /// Opens the bonus panel. Proceeding there plays a rewarded advert whose success logs
        /// acceptance and calls onSuccess; closing the panel, or a cancelled or failed advert,
        /// calls onFailure. Throws when AllowBonus is false, because bonusPanel would not have been
        /// loaded.
        /// </summary>
        protected void ShowBonus(Action onSuccess, Action onFailure, string bonusDescription)
        {
            if (!AllowBonus)
            {
                throw new InvalidOperationException("'Allow Bonus' must be set in the runtime configuration");
            }

            AnalyticsManager.LogBonusOffered(bonusDescription);
            bonusPanel.Show(() =>
            {
                AnalyticsManager.LogBonusAccepted(bonusDescription);
                onSuccess?.Invoke();
            }, onFailure, bonusDescription);
        }

        /// <summary>
        /// Assigns each stored setting back to itself so its setter applies it at startup: listener
        /// volume and music button for sound, the HapticFeedback flag for haptics. Nothing is
        /// rewritten, because each setter saves only on a change.
        /// </summary>
        protected override void OnInitialise()
        {
            base.OnInitialise();
            SoundEnabled = SoundEnabled;
            MusicEnabled = MusicEnabled;
            HapticEnabled = HapticEnabled;
        }

        /// <summary>
        /// Local notifications, invites and adverts are set up on the first activation only. The
        /// session-end handler is added on every activation and removed in OnDeactivate.
        /// </summary>
        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
            if (firstActivation)
            {
                InitialiseLocalNotifications();
                InitialiseInvites();
                InitialiseAdverts();
            }

            AnalyticsManager.sessionEndedEvent += OnSessionEnded;
        }

        /// <summary>
        /// GameCount and GameCountSinceAdvert are per-session, so a new analytics session restarts
        /// the advert and continue schedules that count games.
        /// </summary>
        private void OnSessionEnded()
        {
            GameCount = 0;
            GameCountSinceAdvert = 0;
        }

        protected override void OnDeactivate()
        {
            AnalyticsManager.sessionEndedEvent -= OnSessionEnded;

            base.OnDeactivate();
        }

        protected override void OnShutdown()
        {
            AdvertManager.UnregisterIdentifierReadyAction(OnAdvertIdentifierReady);

            base.OnShutdown();
        }

        /// <summary>
        /// FirstLaunch when no high score is stored or it is 0, otherwise Launch. RecordState
        /// compares with the high score captured at the start of the round: beating it gives
        /// NewRecord.
        /// </summary>
        private MenuState LaunchState => HighScore == 0 ? MenuState.FirstLaunch : MenuState.Launch;

        private MenuState RecordState => HighScore > PreviousHighScore ? MenuState.NewRecord : MenuState.NoRecord;

        /// <summary>
        /// Real time since Startup minus pauses longer than SleepThreshold. For example, Startup at
        /// 10 s, now 610 s and one 120 s pause give 480 s.
        /// </summary>
        private float SessionLength => (SecondsSinceStartup - sessionStartTime - sleepDuration);

        /// <summary>
        /// Entry point once loading is done. It starts the session clock and opens the main menu in
        /// its launch state; completionAction runs when the menu has loaded.
        /// </summary>
        public void Startup(Action completionAction)
        {
            sessionStartTime = SecondsSinceStartup;
            LoadMainMenu(LaunchState, false, completionAction);
        }

        /// <summary>
        /// Queues panel and game assets under the parent handle in this order: busy, tips, the
        /// derived game's assets, then the bonus panel only when bonuses are allowed.
        /// </summary>
        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
            base.OnLoadSceneAssets(parentHandle);

            LoadBusy(parentHandle);
            LoadTips(parentHandle);
            LoadAssets(parentHandle);
            if (AllowBonus)
            {
                LoadBonus(parentHandle);
            }
        }

        public override void OnAssetSceneLoaded(IScene scene, AssetManager.IHandle parentHandle)
        {
            base.OnAssetSceneLoaded(scene, parentHandle);
            LoadAssetsAfterScene(scene, parentHandle);
        }

        /// <summary>
        /// After loading, records whether the launch banner is hidden and starts
        /// WaitForLoadActions, which ends by calling SetupScene.
        /// </summary>
        public override void OnAssetLoadingComplete(IScene scene)
        {
            base.OnAssetLoadingComplete(scene);

            bannerAdvertHidden = !LaunchBannerVisible;
            UpdateNadsScore();

            StartCoroutine(WaitForLoadActions(scene));
        }

        private void OnAdvertIdentifierReady()
        {
            if (AdvertManager.IdentifierSupported)
            {
                var _ = AdvertManager.TrackingEnabled;
            }
        }

        /// <summary>
        /// Gives the advert system at most MaximumAdvertWaitTime seconds in total, shared between
        /// two waits. The first waits until it activates or fails; the second, after adverts are
        /// requested, waits until no requests are outstanding. For example, if activation takes 3 s
        /// the requests get the remaining 2 s. Without advert support both waits are skipped.
        /// </summary>
        private IEnumerator WaitForLoadActions(IScene scene)
        {
            float abortTime = SecondsSinceStartup + MaximumAdvertWaitTime;
            float alertTime = SecondsSinceStartup;

            if (AdvertManager.Available)
            {
                while (!AdvertManager.Activated && !AdvertManager.Failed && SecondsSinceStartup < abortTime)
                {
                    if (SecondsSinceStartup >= alertTime)
                    {
                        alertTime += 0.5f;
                    }

                    yield return null;
                }

                var __ = AdvertManager.Failed;

                RequestAdverts(LaunchBannerVisible);

                alertTime = SecondsSinceStartup;

                while (AdvertManager.RequestCount > 0 && SecondsSinceStartup < abortTime)
                {
                    if (SecondsSinceStartup >= alertTime)
                    {
                        alertTime += 0.5f;
                    }

                    yield return null;
                }

                var ___ = AdvertManager.RequestCount;
            }


            // Runs whether or not the waits ended by time-out, so a slow advert network delays the
            // scene by at most the wait time.
            TemplateInitialiser.UnloadLogoSplash();
            SetupScene(scene);
        }

        /// <summary>
        /// Moves the banner to its in-game placement, stamps the round start and sets Started
        /// before StartGame, so the derived game already sees the new state. The GameState setter
        /// throws if this runs while paused. The auto-start and restart flags are cleared last, so
        /// a later auto-restart waits for the next menu.
        /// </summary>
        private void ProcessStartGame(StartGameReason reason)
        {
            RequestAdverts(GameBannerVisible);
            HideBannerAdvert(!GameBannerVisible);
            SetBannerPosition(BannerState.Game);

            startGameTime = SecondsSinceStartup;
            GameState = State.Started;
            StartGame(reason);
            autoStarting = false;
            levelCompleted = false;
            restartGameReady = false;
        }

        /// <summary>
        /// Same as NextTurn with no callback, so the caller gets no signal when an interstitial
        /// ends.
        /// </summary>
        [Obsolete("Use NextTurn() instead of HasCompletedLevel and wait for the action before continuing")]
        public void HasCompletedLevel()
        {
            NextTurn(null);
        }

        /// <summary>
        /// Counts a turn as a game for the session and advert counters, refreshes adverts and may
        /// show an interstitial for NextTurn. onComplete runs after the advert, or at once if none
        /// is shown; StopGame throws until then.
        /// </summary>
        public void NextTurn(Action onComplete)
        {
            ++GameCount;
            ++GameCountSinceAdvert;
            RequestAdverts(false);
            ShowCustomInterstitial(AdvertServedReason.NextTurn, onComplete);
        }

        /// <summary>
        /// Same interstitial decision as NextTurn, but without changing the game counts.
        /// </summary>
        public void LifeLost(Action onComplete)
        {
            ShowCustomInterstitial(AdvertServedReason.LifeLost, onComplete);
        }

        /// <summary>
        /// Makes the same three checks ShowCustomInterstitial makes for RecoverLife, so the game
        /// can offer the action only when an interstitial would really be shown. An override of
        /// CanShowInterstitialBlocker can still put a screen in front of it.
        /// </summary>
        public bool RecoverLifeAvailable
        {
            get
            {
                const AdvertServedReason AdReason = AdvertServedReason.RecoverLife;
                return CanShowInterstitialForReason(AdReason) && IsInterstitialApplicable(AdReason) && CanShowAdvert(AdType.Interstitial);
            }
        }

        public void RecoverLife(Action onComplete)
        {
            ShowCustomInterstitial(AdvertServedReason.RecoverLife, onComplete);
        }

        /// <summary>
        /// Called before an interstitial is about the be shown instead of a func with a return value
        /// </summary>
        protected virtual bool CanShowInterstitialBlocker(AdvertServedReason reason, out string message)
        {
            // The default never blocks. An override that returns true gets a continue panel, with
            // blockerMessage as its "no thanks" text, shown before the interstitial.
            message = null;
            return false;
        }

        /// <summary>
        /// Shows an interstitial when the reason is allowed, the timing rules pass and one is
        /// loaded. With an active blocker, a continue panel with no button flags opens first and
        /// the interstitial follows when it is dismissed or its countdown ends. Every path that
        /// shows nothing calls onComplete and then OnInterstitialFailed.
        /// </summary>
        private void ShowCustomInterstitial(AdvertServedReason reason, Action onComplete)
        {
            if (CanShowInterstitialForReason(reason) && IsInterstitialApplicable(reason))
            {
                if (CanShowAdvert(AdType.Interstitial))
                {
                    Action showInterstitialAction = () => 
                    {
                        // Set before the advert and cleared before onComplete runs; StopGame
                        // refuses to run while it is set.
                        customAdvertShowing = true;
                        ShowInterstitialAdvert(reason, () =>
                        {
                            customAdvertShowing = false;
                            onComplete?.Invoke();
                        });
                    };
                    if (CanShowInterstitialBlocker(reason, out var blockerMessage))
                    {
                        AnalyticsManager.LogInterstitialBlocker(true);
                        LoadContinue(MenuState.None, 0, canceled: () =>
                        {
                            AnalyticsManager.LogInterstitialBlocker(false);
                            showInterstitialAction();
                        }, bypassText: blockerMessage);
                    }
                    else
                    {
                        showInterstitialAction();
                    }
                }
                else
                {
                    // Logs the wanted interstitial together with the reason from
                    // GetAdvertUnavailableReason for why it could not be shown.
                    AnalyticsManager.LogAdvertServed(AdType.Interstitial, reason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial));
                    onComplete?.Invoke();
                    OnInterstitialFailed(reason);
                }
            }
            else
            {
                onComplete?.Invoke();
                OnInterstitialFailed(reason);
            }
        }

        /// <summary>
        /// Id of the single selected environment product. It is null when there is no environment
        /// class, when the class allows several selections, or when nothing is selected. It is sent
        /// with start and completion analytics.
        /// </summary>
        private string SelectedEnvironmentId
        {
            get
            {
                if (StoreManager.HasProductsOfClass(TemplateStoreManager.ProductClass.Environment) && StoreManager.GetProductClassSelectMode(TemplateStoreManager.ProductClass.Environment) == TemplateStoreManager.SelectMode.Single)
                {
                    var product = StoreManager.GetSelectedProduct(TemplateStoreManager.ProductClass.Environment);
                    if (product != null)
                    {
                        return product.Id;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// -1 tells analytics that the store is unavailable.
        /// </summary>
        private int Currency => StoreManager.Available ? StoreManager.Currency : -1;

        /// <summary>
        /// Starts a round according to its reason. A continuation logs the claimed continue and
        /// starts at once. Any other start counts the game, stamps the first game of the session,
        /// logs analytics and records PreviousHighScore, then decides whether an interstitial, with
        /// an optional blocker, comes before ProcessStartGame.
        /// </summary>
        protected void HandleStartGame(StartGameReason reason)
        {
            if (reason != StartGameReason.Continuation)
            {
                // Time spent on the menu since it last loaded or the app last resumed.
                var gameLength = SecondsSinceStartup - enterMenuTime;
                // Post-increment, so this branch runs for the first game of the session, as
                // GameCount goes from 0 to 1. It starts both the block-time clock and the
                // advert-interval clock.
                if (GameCount++ == 0)
                {
                    GameStartTime = InterstitialShownTime = SecondsSinceStartup;
                }
                GameCountSinceAdvert++;
                AnalyticsManager.LogProgressionStartGame();
                AnalyticsManager.LogStartMinigame(gameLength, SelectedEnvironmentId);
                UpdateNadsScore();
                // Recorded before play so RecordState can tell whether this round beat the earlier
                // best.
                PreviousHighScore = HighScore;

                const AdvertServedReason AdReason = AdvertServedReason.StartGame;
                if (!DisplayRequest() && InterstialBeforeGame && CanShowInterstitialForReason(AdReason) && IsInterstitialApplicable(AdReason))
                {
                    if (CanShowAdvert(AdType.Interstitial))
                    {
                        if (CanShowInterstitialBlocker(AdReason, out var blockerMessage))
                        {
                            AnalyticsManager.LogInterstitialBlocker(true);
                            LoadContinue(MenuState.None, 0, canceled: () =>
                            {
                                AnalyticsManager.LogInterstitialBlocker(false);
                                ShowInterstitialAdvert(AdReason, () => ProcessStartGame(reason));
                            }, bypassText: blockerMessage);
                        }
                        else
                        {
                            ShowInterstitialAdvert(AdReason, () => ProcessStartGame(reason));
                        }
                    }
                    else
                    {
                        AnalyticsManager.LogAdvertServed(AdType.Interstitial, AdReason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial));
                        ProcessStartGame(reason);
                        OnInterstitialFailed(AdReason);
                    }
                }
                else
                {
                    ProcessStartGame(reason);
                    OnInterstitialFailed(AdReason);
                }
            }
            else
            {
                AnalyticsManager.LogContinue(TemplateAnalyticsManager.ContinueState.Claimed, continueReason);
                ProcessStartGame(reason);
            }
        }

        /// <summary>
        /// autoStarting makes overlapping auto-start and auto-restart requests start only one
        /// round. The menu is closed, then the round starts as LevelComplete after a completed
        /// level and as NewGame otherwise.
        /// </summary>
        private void HandleAutoStart()
        {
            if (!autoStarting)
            {
                autoStarting = true;
                CloseMainMenu(false);
                HandleStartGame(levelCompleted ? StartGameReason.LevelComplete : StartGameReason.NewGame);
            }
        }

        /// <summary>
        /// True only when auto-start is configured, no auto-start is pending and no round is in
        /// progress.
        /// </summary>
        public bool CanAutoStartGame => RuntimeConfiguration.gameSettings.autoStartGame && !waitingForAutoStart && GameState == State.Reset;

        /// <summary>
        /// Throws unless the state is Reset and no auto-start is pending; with auto-start disabled
        /// it does nothing. The start is deferred while an inactive pause is held, for example
        /// while the settings or the store are open.
        /// </summary>
        public void AutoStartGame()
        {
            if (GameState != State.Reset)
            {
                throw new InvalidOperationException("AutoStartGame cannot be called while the game is in state: " + GameState);
            }

            if (waitingForAutoStart)
            {
                throw new InvalidOperationException("Already waiting for auto-start");
            }

            if (RuntimeConfiguration.gameSettings.autoStartGame)
            {
                StartCoroutine(WaitForAutoStart());
            }
        }

        /// <summary>
        /// The flag stays set while waiting, so CanAutoStartGame is false and a second
        /// AutoStartGame throws. The round starts on the first frame with no inactive pause.
        /// </summary>
        private IEnumerator WaitForAutoStart()
        {
            waitingForAutoStart = true;
            while (PausedInactive)
            {
                yield return null;
            }

            waitingForAutoStart = false;
            HandleAutoStart();
        }

        /// <summary>
        /// ProcessStopGame passes this to LoadMainMenu, so it runs once the menu after a round has
        /// loaded. An instant restart requested earlier starts here. Overrides must call base, or
        /// auto-restarts keep waiting.
        /// </summary>
        protected virtual void OnRestartGameReady()
        {
            restartGameReady = true;
            if (instantAutoRestart)
            {
                HandleInstantAutoRestartGame();
            }
        }

        /// <summary>
        /// Auto-restart is possible when it is configured or the level was completed, and not while
        /// an auto-start is pending.
        /// </summary>
        public bool CanAutoRestartGame => (RuntimeConfiguration.gameSettings.autoRestartGame || levelCompleted) && !waitingForAutoStart;

        private void HandleInstantAutoRestartGame()
        {
            waitingForAutoRestart = false;
            instantAutoRestart = false;
            HandleAutoStart();
        }

        /// <summary>
        /// A delay at or below Mathf.Epsilon asks for an instant restart. It starts now if the menu
        /// is ready, or later from OnRestartGameReady. Longer delays start WaitForAutoRestart only
        /// when auto-restart is configured or the level was completed. Calling again while a
        /// restart is pending throws.
        /// </summary>
        public void AutoRestartGame(float delay = 2)
        {
            if (waitingForAutoRestart)
            {
                throw new InvalidOperationException("Already waiting for auto-restart");
            }

            waitingForAutoRestart = true;
            instantAutoRestart = delay <= Mathf.Epsilon;
            if (instantAutoRestart)
            {
                if (restartGameReady) 
                {
                    HandleInstantAutoRestartGame();
                }
            }
            else if (RuntimeConfiguration.gameSettings.autoRestartGame || levelCompleted)
            {
                StartCoroutine(WaitForAutoRestart(delay));
            }
        }

        /// <summary>
        /// The deadline is taken at the call, so menu loading time counts toward the delay. With a
        /// 2 s delay and a 0.5 s menu load, the round starts 2 s after the call, or later if an
        /// inactive pause is held.
        /// </summary>
        private IEnumerator WaitForAutoRestart(float delay)
        {
            var restartTime = SecondsSinceStartup + delay;
            while (!restartGameReady)
            {
                yield return null;
            }

            while (SecondsSinceStartup < restartTime || PausedInactive)
            {
                yield return null;
            }

            waitingForAutoRestart = false;
            HandleAutoStart();
        }

        /// <summary>
        /// Reference-counted pause. GameState at the time of the call chooses the counter: Started
        /// rounds use activePauseCount and every other state uses inactivePauseCount. Only the
        /// first pause and the last unpause reach PauseActive or PauseInactive. For example, an
        /// advert shown while the settings are open needs both unpauses before play resumes.
        /// </summary>
        private void PauseGame(bool pause)
        {
            if (GameState == State.Started)
            {
                if (pause && activePauseCount++ == 0)
                {
                    PauseActive(true);
                }
                else if (!pause && --activePauseCount == 0)
                {
                    PauseActive(false);
                }
            }
            else if (pause)
            {
                if (inactivePauseCount++ == 0)
                {
                    PauseInactive(true);
                }
            }
            else if (--inactivePauseCount == 0)
            {
                PauseInactive(false);
            }
        }

        /// <summary>
        /// On suspend: logs the time spent on the menu when in Reset, saves PlayerPrefs and pauses.
        /// On resume: restarts the menu timer, counts the pause as sleep if it lasted more than
        /// SleepThreshold, and unpauses.
        /// </summary>
        protected override void OnPause(bool paused)
        {
            base.OnPause(paused);
            NotificationsOnApplicationPause(paused);

            if (paused)
            {
                if (GameState == State.Reset)
                {
                    var menuTime = SecondsSinceStartup - enterMenuTime;
                    AnalyticsManager.LogPaused(menuTime);
                }
                else
                {
                    AnalyticsManager.LogPaused();
                }
                PlayerPrefs.Save();
                PauseGame(true);
                pausedTime = SecondsSinceStartup;
            }
            else
            {
                enterMenuTime = SecondsSinceStartup;
                var waitDuration = SecondsSinceStartup - pausedTime;
                if (waitDuration > SleepThreshold)
                {
                    sleepDuration += waitDuration;
                }

                PauseGame(false);
            }
        }

        /// <summary>
        /// A continue is offered when the limit is not reached (0 means unlimited), a way to
        /// continue exists (the Share flag or a rewarded advert that can be shown), the score rules
        /// pass and the derived game allows it. With MaximumContinueCount 1, a second failure in
        /// the same round gets no offer.
        /// </summary>
        private bool ContinueGameAvailable
        {
            get
            {
                var continueCountOk = MaximumContinueCount == 0 || ContinueCount < MaximumContinueCount;
                var skipPossible = (ContinueButtonsState & ContinueButton.Share) == ContinueButton.Share || CanShowAdvert(AdType.VideoReward);
                return skipPossible && continueCountOk && ContinueGameConditionsMet && ContinueGameAllowed;
            }
        }

        private bool InterstialBeforeGame => InterstitialDisplayPlacement == InterstitialPlacement.BeforeGame
                                             || InterstitialDisplayPlacement == InterstitialPlacement.BeforeAndAfterGame;

        private bool InterstialAfterGame => InterstitialDisplayPlacement == InterstitialPlacement.AfterGame
                                             || InterstitialDisplayPlacement == InterstitialPlacement.BeforeAndAfterGame;

        /// <summary>
        /// Per-reason hook for derived games; the base allows every reason.
        /// </summary>
        protected virtual bool CanShowInterstitialForReason(AdvertServedReason reason)
        {
            return true;
        }

        /// <summary>
        /// Requires the advert manager not to have capped interstitials for this reason, and then
        /// the shared timing rules to pass.
        /// </summary>
        protected virtual bool IsInterstitialApplicable(AdvertServedReason reason)
        {
            return !AdvertManager.AdvertCapped(AdType.Interstitial, reason.ToString(), null) && InterstitialApplicable;
        }

        protected virtual bool InterstitialApplicable
        {
            get
            {
                //Initial - 0 treats it like it doesn't matter (use advert count setting), so set it a large number here if you want games to start before advert.
                var initialGameCount = ExperimentManager.InitialAdvertAfterGameCount.Value;
                // Until an interstitial has ever been watched, a positive initial count replaces
                // the usual one. For example, with initial 5 and usual 3, the first interstitial
                // needs 5 games since the last advert and later ones need 3.
                var afterGameCount = initialGameCount > 0 && TotalInterstitialWatched == 0 ? initialGameCount : ExperimentManager.AdvertAfterGameCount.Value;
                var advertInterval = (float) ExperimentManager.AdvertInterval.Value;
                var adBlockTime = (float) ExperimentManager.AdvertBlockTime.Value;
                var firstSessionBlockTime = (float) ExperimentManager.FirstSessionAdvertBlockTime.Value;
                var adTime = SecondsSinceStartup - AdvertShownTime;
                var gameTime = SecondsSinceStartup - GameStartTime;
                // In the first session the longer of the two block times applies.
                var blockTime = AnalyticsManager.FirstSession ? Mathf.Max(adBlockTime, firstSessionBlockTime) : adBlockTime;
                // No interstitial is shown within the block time after GameStartTime; values below
                // 1 switch the block off. After that, one is due when either the interval since
                // the last advert has passed or enough games were played since it. For example,
                // with block 60, interval 90 and count 3: at 50 s nothing is shown; at 120 s with
                // the last advert 100 s ago one is shown; with the last advert 40 s ago, only
                // after 3 games.
                return (blockTime < 1 || gameTime > blockTime) &&
                       ((advertInterval >= 1 && adTime > advertInterval) ||
                           (afterGameCount > 0 && GameCountSinceAdvert >= afterGameCount));
            }
        }

        /// <summary>
        /// Records why the continue was offered, for analytics. StopGame calls this only when
        /// ContinueGameAvailable is true, which needs one of the two conditions, so on that path
        /// the exception is never reached.
        /// </summary>
        private void StoreContinueReason()
        {
            var isRegularIntervalReached = ContinueGameRegularInterval;
            var isScoreValid = ContinueGameScoreValid;
            if (isRegularIntervalReached)
            {
                continueReason = isScoreValid ? TemplateAnalyticsManager.ContinueReason.IntervalAndScore : TemplateAnalyticsManager.ContinueReason.Interval;
            }
            else if (isScoreValid)
            {
                continueReason = TemplateAnalyticsManager.ContinueReason.Score;
            }
            else
            {
                throw new InvalidOperationException("There was no reason for the continue");
            }
        }

        /// <summary>
        /// Same schedule as ExtraLifeAvailable but counted on GameCount itself, the rounds already
        /// started this session. With initial 2 and interval 3 it is true at 2, 5, 8 and so on;
        /// with initial 0 and interval 3 at 3, 6, 9.
        /// </summary>
        private bool ContinueGameRegularInterval
        {
            get
            {
                var initialGameCount = ExperimentManager.InitialRewardAfterGameCount.Value;
                var rewardCountInterval = ExperimentManager.RewardAfterGameCount.Value;
                if (initialGameCount > 0)
                {
                    if (GameCount >= initialGameCount)
                    {
                        if (rewardCountInterval > 0)
                        {
                            return (GameCount - initialGameCount) % rewardCountInterval == 0;
                        }
                        return GameCount == initialGameCount;
                    }
                }
                else if (rewardCountInterval > 0)
                {
                    return GameCount % rewardCountInterval == 0;
                }
                return false;
            }
        }

        private bool ContinueGameScoreValid
        {
            get
            {
                // Whole-number percentage of the earlier best, 0 when there is no earlier best.
                // For example, Score 45 and PreviousHighScore 60 give 75, which passes a 50 to 100
                // range. A high bound of 0 means no upper limit.
                var scorePercentage = PreviousHighScore == 0 ? 0 : Score * 100 / PreviousHighScore;
                var scorePercentageLow = ExperimentManager.RewardScorePercentageLow.Value;
                var scorePercentageHigh = ExperimentManager.RewardScorePercentageHigh.Value;
                return scorePercentage >= scorePercentageLow && (scorePercentageHigh == 0 || scorePercentage <= scorePercentageHigh);
            }
        }

        private bool ContinueGameConditionsMet
        {
            get
            {
                var scoreMinimum = ExperimentManager.RewardScoreMinimum.Value;
                // The score must also reach the minimum. For example, a minimum of 10 blocks every
                // continue below a score of 10, even on an interval game.
                return Score >= scoreMinimum && (ContinueGameRegularInterval || ContinueGameScoreValid);
            }
        }

        /// <summary>
        /// The default offers only the rewarded Continue button. StopGame also removes Skip and
        /// Continue when no rewarded advert can be shown.
        /// </summary>
        protected virtual ContinueButton ContinueButtonsState => ContinueButton.Continue;

        protected virtual void ContinueShare()
        {
        }

        /// <summary>
        /// Shows the busy panel while the purchase runs. Success closes the continue panel, counts
        /// a continue and restarts the round with Skip. Failure clears busy and leaves the panel
        /// open. If the purchase cannot start, busy is cleared at once.
        /// </summary>
        private void HandleContinueGameSkipIap(string reasonDescription)
        {
            Busy = true;
            if (!IapManager.PurchaseContinueSkipAndConfirm((id) =>
            {
                CloseContinue();
                Busy = false;
                ContinueCount++;
                HandleStartGame(StartGameReason.Skip);
            }, (product, failureReason) =>
            {
                Busy = false;
            }))
            {
                Busy = false;
            }
        }

        private void HandleContinueGameSkip(string reasonDescription)
        {
            HandleContinueGameAdvert(reasonDescription, StartGameReason.Skip, AdvertServedReason.Skip);
        }

        /// <summary>
        /// Used by the Continue button and, with the Skip values, by the Skip button. A finished
        /// rewarded advert counts a continue and restarts the round. A cancel or failure ends the
        /// round as Failed through HandleStopGame, under the after-game interstitial rules.
        /// </summary>
        private void HandleContinueGameAdvert(string reasonDescription, StartGameReason startGameReason = StartGameReason.Continuation, AdvertServedReason adReason = AdvertServedReason.Continue)
        {
            ShowRewardedAdvert(adReason, () =>
            {
                ContinueCount++;
                HandleStartGame(startGameReason);
            }, () => HandleStopGame(StopGameReason.Failed, reasonDescription), false);
        }

        /// <summary>
        /// Ends the round, possibly behind an interstitial, using the same reason, timing and
        /// blocker checks as the other paths. fromContinue skips the blocker because the player has
        /// just dismissed the continue panel. ProcessStopGame runs after the advert, or at once
        /// when none is shown.
        /// </summary>
        private void HandleStopGame(StopGameReason reason, string reasonDescription, bool fromContinue = false)
        {
            const AdvertServedReason AdServedReason = AdvertServedReason.StopGame;
            if (InterstialAfterGame && CanShowInterstitialForReason(AdServedReason) && IsInterstitialApplicable(AdServedReason))
            {
                if (CanShowAdvert(AdType.Interstitial))
                {
                    if (!fromContinue && CanShowInterstitialBlocker(AdServedReason, out var blockerMessage))
                    {
                        AnalyticsManager.LogInterstitialBlocker(true);
                        LoadContinue(MenuState.None, 0, canceled: () =>
                        {
                            AnalyticsManager.LogInterstitialBlocker(false);
                            ShowInterstitialAdvert(AdServedReason, () => ProcessStopGame(reason, reasonDescription));
                        }, bypassText: blockerMessage);
                    }
                    else
                    {
                        ShowInterstitialAdvert(AdServedReason, () => ProcessStopGame(reason, reasonDescription));
                    }
                }
                else
                {
                    AnalyticsManager.LogAdvertServed(AdType.Interstitial, AdServedReason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial));
                    ProcessStopGame(reason, reasonDescription);
                    OnInterstitialFailed(AdServedReason);
                }
            }
            else
            {
                ProcessStopGame(reason, reasonDescription);
                OnInterstitialFailed(AdServedReason);
            }
        }

        /// <summary>
        /// Moves the banner to the menu and logs completion with the summed game duration. It then
        /// resets the score, the continue count and the state to Reset before loading the menu,
        /// whose start button needs Reset. RecordState is read while HighScore and
        /// PreviousHighScore still differ. TotalGamesPlayed is raised last, so
        /// EvaluateDisplayRequest sees the count without this round.
        /// </summary>
        private void ProcessStopGame(StopGameReason reason, string reasonDescription)
        {
            HideBannerAdvert(!MenuBannerVisible);
            SetBannerPosition(BannerState.Menu);
            RequestAdverts(MenuBannerVisible);

            AnalyticsManager.LogProgressionStopGame(reason == StopGameReason.LevelComplete, Score);
            var dictionary= new Dictionary<string, object>();
            GameCompleteAnalyticsEvent?.Invoke(dictionary);
            AnalyticsManager.LogMinigameCompleted(Score, Level, gameDuration, SelectedEnvironmentId, Currency, reason, reasonDescription, dictionary);
            gameDuration = 0;

            // PreviousScore keeps the finished score for the menu. Setting Score to 0 leaves the
            // stored high score unchanged.
            PreviousScore = Score;
            Score = 0;
            ContinueCount = 0;
            GameState = State.Reset;
            seenExtraLifeAdvert = false;

            // In promo video mode a failed round stops in Failed without a menu; the Continue
            // debug option then loads it.
            if (DebugVideoModeValue == DebugVideoMode.Active && reason == StopGameReason.Failed)
            {
                DebugVideoModeValue = DebugVideoMode.Failed;
            }
            else
            {
                var menuState = levelCompleted ? MenuState.LevelComplete : RecordState;
                LoadMainMenu(menuState, false, OnRestartGameReady);
                EvaluateDisplayRequest(menuState);
            }

            ResetGame();

            TotalGamesPlayed++;
        }

        private void UpdateNadsScore()
        {
        }

        protected virtual bool LeaderboardVisible => false;

        protected virtual void DisplayLeaderboard()
        {
        }

        /// <summary>
        /// Valid only in Started, with no custom interstitial pending. It adds this stretch of play
        /// to gameDuration, so 30 s of play, a continue and 20 s more report 50 s. A failed round
        /// that qualifies goes to the continue panel; every other stop goes to HandleStopGame.
        /// </summary>
        public virtual void StopGame(StopGameReason reason, string reasonDescription = null)
        {
            if (GameState != State.Started)
            {
                throw new InvalidOperationException("Game cannot be stopped in the: " + GameState + ": state");
            }
            if (customAdvertShowing)
            {
                throw new InvalidOperationException("NextTurn() has been called and has not yet complete. Wait until it is complete before calling StopGame()");
            }

            gameDuration += SecondsSinceStartup - startGameTime;
            PlayerPrefs.Save();

            // Stopped is set before the continue panel opens, because its actions check for it.
            // The GameState setter throws if the game is paused here.
            GameState = State.Stopped;
            levelCompleted = reason == StopGameReason.LevelComplete;

            if (reason == StopGameReason.Failed && ContinueGameAvailable)
            {
                HideBannerAdvert(!ContinueBannerVisible);
                SetBannerPosition(BannerState.Continue);

                StoreContinueReason();
                var buttonsState = ContinueButtonsState;
                if (!CanShowAdvert(AdType.VideoReward))
                {
                    // Without a rewarded advert, only the other flags, such as Share or SkipIap,
                    // can remain.
                    buttonsState &= ~(ContinueButton.Skip | ContinueButton.Continue);
                }
                // On load the offer is logged. Continue plays the rewarded advert, Skip picks the
                // advert or the purchase path, and "no thanks" or the countdown running out ends
                // the round without a blocker.
                LoadContinue(RecordState, buttonsState, () =>
                {
                    continueOfferTime = SecondsSinceStartup;
                    AnalyticsManager.LogContinue(TemplateAnalyticsManager.ContinueState.Offered, continueReason);
                },
                () =>
                {
                    if (GameState != State.Stopped)
                    {
                        throw new InvalidOperationException("Game cannot be started from the: " + GameState + ": state");
                    }

                    HandleContinueGameAdvert(reasonDescription);
                },
                skipType =>
                {
                    if (GameState != State.Stopped)
                    {
                        throw new InvalidOperationException("Game cannot be started from the: " + GameState + ": state");
                    }

                    switch (skipType)
                    {
                        case SkipType.Default:
                            HandleContinueGameSkip(reasonDescription);
                            break;
                        case SkipType.Iap:
                            HandleContinueGameSkipIap(reasonDescription);
                            break;
                    }
                },
                () => HandleStopGame(StopGameReason.Failed, reasonDescription, true));
                return;
            }

            HandleStopGame(reason, reasonDescription);
        }

        private int currentScore = 0;

        /// <summary>
        /// Setting the score raises the stored high score when none is stored yet or the new score
        /// beats it. HighScore is written without an explicit Save; the PlayerPrefs.Save in
        /// StopGame, OnPause or any saved setting writes it to disk.
        /// </summary>
        public int Score
        {
            get { return currentScore; }
            set
            {
                currentScore = value;

                if (!PlayerPrefs.HasKey(GameManagerHighScoreKey) || currentScore > PlayerPrefs.GetInt(GameManagerHighScoreKey))
                {
                    HighScore = currentScore;
                }
            }
        }

        /// <summary>
        /// 0 when never stored. The setter does not call Save, so the same save points as HighScore
        /// apply.
        /// </summary>
        [Option("Gameplay/Level", OptionFlag.None)]
        public int Level
        {
            get {
                if (!PlayerPrefs.HasKey(GameManagerLevelKey)) return 0;
                return PlayerPrefs.GetInt(GameManagerLevelKey); }
            set { PlayerPrefs.SetInt(GameManagerLevelKey, value); }
        }

        public int HighScore
        {
            get
            {
                if (!PlayerPrefs.HasKey(GameManagerHighScoreKey)) return 0;
                return PlayerPrefs.GetInt(GameManagerHighScoreKey);
            }
            private set { PlayerPrefs.SetInt(GameManagerHighScoreKey, value); }
        }

        public int PreviousScore { get; private set; }

        /// <summary>
        /// Set at each start that is not a continuation and compared with HighScore by RecordState.
        /// </summary>
        public int PreviousHighScore { get; private set; }

        public int StreakDays => 0;

        private BonusPanel bonusPanel;

        private bool IsTouchOverBonus(Vector2 position) => bonusPanel != null && bonusPanel.IsTouchOver(position);

        /// <summary>
        /// Loads asynchronously; bonusPanel stays null until the completion action runs.
        /// </summary>
        private void LoadBonus(AssetManager.IHandle parentHandle)
        {
            DefaultAsynchronousOperation<BonusPanel> operation = new DefaultAsynchronousOperation<BonusPanel>();
            operation.completionAction += (panel) => bonusPanel = panel;
            UiManager.Load("uiscene_bonus", this, operation, parentHandle, () => { }, false);
        }

        /// <summary>
        /// Overlay that offers a bonus for a rewarded advert. Show stores the callbacks for the
        /// current offer and animates the panel in. The buttons wired once in Setup read those
        /// callbacks when pressed.
        /// </summary>
        private class BonusPanel : TemplateUiManager.Panel
        {
            private readonly UiDataPanelBonus PanelData;

            private Action successAction, failureAction;
            private string placement;

            public BonusPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelBonus>();
            }

            public override void OnClose(bool recycle)
            {
            }

            public override void Setup(bool recycled, TemplateGameManager gameManager)
            {
                if (!recycled)
                {
                    // The panel starts hidden, and hides again whenever the backward animation
                    // returns to its start, which happens after either button.
                    PanelData.rootCanvas.disabled.Value = true;
                    PanelData.bonusAnimate.reachedStartOfPlaybackEvent += () => { PanelData.rootCanvas.disabled.Value = true; };
                    PanelData.closeButton.pressedAction += () =>
                    {
                        PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
                        failureAction?.Invoke();
                    };
                    PanelData.proceedButton.pressedAction += () =>
                    {
                        PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
                        // A finished advert calls successAction; a cancel or failure calls
                        // failureAction.
                        gameManager.ShowRewardedAdvert(AdvertServedReason.Bonus, successAction, failureAction, true);
                    };
                }
            }

            public void Show(Action onSuccess, Action onFailure, string placement)
            {
                PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                PanelData.rootCanvas.disabled.Value = false;
                successAction = onSuccess;
                failureAction = onFailure;
                this.placement = placement;
            }
        }

        /// <summary>
        /// Mirrors the busy panel's visibility and requires LoadBusy to have completed.
        /// </summary>
        public bool Busy
        {
            get { return busyPanel.Visible; }
            set { busyPanel.Visible = value; }
        }

        private BusyPanel busyPanel;

        private void LoadBusy(AssetManager.IHandle parentHandle)
        {
            DefaultAsynchronousOperation<BusyPanel> operation = new DefaultAsynchronousOperation<BusyPanel>();
            operation.completionAction += (panel) => busyPanel = panel;
            UiManager.Load("uiscene_busy", this, operation, parentHandle, () => { }, false);
        }

        /// <summary>
        /// Full-screen busy indicator; hiding it also clears its message.
        /// </summary>
        private class BusyPanel : TemplateUiManager.Panel
        {
            private readonly UiDataPanelBusy PanelData;

            private bool disabled;

            public BusyPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelBusy>();
            }

            public override void OnClose(bool recycle)
            {
            }

            public override void Setup(bool recycled, TemplateGameManager gameManager)
            {
                Visible = false;
            }

            public void Show(string message)
            {
                Visible = true;
                PanelData.messageText.text.Value = message;
            }

            public bool Visible
            {
                get { return !disabled; }
                set
                {
                    disabled = !value;
                    PanelData.rootCanvas.disabled.Value = disabled;
                    if (!value)
                    {
                        PanelData.messageText.text.Unset();
                    }
                }
            }
        }

        private ContinuePanel continuePanel;

        /// <summary>
        /// Does nothing when no panel is open. Clearing the field makes IsTouchOverContinue return
        /// false.
        /// </summary>
        private void CloseContinue()
        {
            if (continuePanel != null)
            {
                UiManager.Close(continuePanel);
                continuePanel = null;
            }
        }

        /// <summary>
        /// Needs a loaded continue panel; continuePanel is null before LoadContinue completes and
        /// after CloseContinue.
        /// </summary>
        protected void HideContinue(bool hide = true)
        {
            continuePanel.SceneSetActive(!hide);
        }

        private bool IsTouchOverContinue(Vector2 position) => continuePanel != null && continuePanel.IsTouchOver(position);

        /// <summary>
        /// Loads the continue panel with its data. The operation sets continuePanel when the panel
        /// is ready, and completionAction runs once loading is done. It serves both the real
        /// continue offer and, with MenuState.None and no button flags, the interstitial blocker.
        /// </summary>
        private void LoadContinue(MenuState state, ContinueButton buttonsState, Action completionAction = null, Action continueAction = null, Action<SkipType> skipAction = null, Action canceled = null, string bypassText = null)
        {
            DefaultAsynchronousOperation<ContinuePanel> operation = new DefaultAsynchronousOperation<ContinuePanel>((panel) => continuePanel = panel);
            var panelData = new ContinuePanelData(state, buttonsState, continueAction, skipAction, canceled, bypassText);
            UiManager.Load("uiscene_continue", this, panelData, operation, null, () => completionAction?.Invoke(), false);
        }

        /// <summary>
        /// Fixed inputs for one showing of the continue panel. Bypass is the "no thanks" action and
        /// BypassText its optional label.
        /// </summary>
        private class ContinuePanelData : TemplateUiManager.IPanelData
        {
            public readonly MenuState State;
            public readonly ContinueButton ButtonsState;
            public readonly Action Continue;
            public readonly Action<SkipType> Skip;
            public readonly Action Bypass;
            public readonly string BypassText;

            public ContinuePanelData(MenuState menuState, ContinueButton buttonsState, Action continueAction, Action<SkipType> skipAction, Action bypassAction, string bypassText)
            {
                State = menuState;
                ButtonsState = buttonsState;
                Continue = continueAction;
                Skip = skipAction;
                Bypass = bypassAction;
                BypassText = bypassText;
            }
        }

        /// <summary>
        /// Continue offer screen. Setup subscribes the buttons and starts the countdown and
        /// reject-delay coroutines on the game manager; OnClose undoes both, so a recycled panel
        /// carries no handlers from an earlier showing.
        /// </summary>
        private class ContinuePanel : TemplateUiManager.Panel<ContinuePanelData>
        {
            private readonly UiDataPanelContinue PanelData;

            private ContinuePanelData ContinueData;
            private TemplateGameManager gameManager;
            private Coroutine countdownCoroutine;
            private Coroutine enableRejectCoroutine;

            public ContinuePanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelContinue>();
            }

            /// <summary>
            /// Continue, Skip and Bypass close the panel before running their action, so the action
            /// is free to open another panel.
            /// </summary>
            private void Continue()
            {
                gameManager.CloseContinue();
                ContinueData.Continue();
            }

            private void Skip()
            {
                gameManager.CloseContinue();
                ContinueData.Skip(SkipType.Default);
            }

            private void SkipIap()
            {
                // don't close the skip UI yet, we need it open to mask the activity while we are purchasing
                ContinueData.Skip(SkipType.Iap);
            }

            private void Bypass()
            {
                gameManager.CloseContinue();
                ContinueData.Bypass();
            }

            /// <summary>
            /// Leaves the panel open and hands over to the derived game's ContinueShare.
            /// </summary>
            private void Share()
            {
                gameManager.ContinueShare();
            }

            /// <summary>
            /// Removes exactly the handlers Setup added and stops any running coroutine, so the
            /// next showing starts fresh.
            /// </summary>
            public override void OnClose(bool recycle)
            {
                PanelData.continueButton.pressedAction -= Continue;
                PanelData.skipButton.pressedAction -= Skip;
                PanelData.skipButtonIAP.pressedAction -= SkipIap;
                PanelData.noThanksButton.pressedAction -= Bypass;
                PanelData.shareButton.pressedAction -= Share;
                if (countdownCoroutine != null)
                {
                    gameManager.StopCoroutine(countdownCoroutine);
                    countdownCoroutine = null;
                }
                if (enableRejectCoroutine != null)
                {
                    gameManager.StopCoroutine(enableRejectCoroutine);
                    enableRejectCoroutine = null;
                }
            }

            /// <summary>
            /// Replaces the button flags with the requested ones and shows BypassText on the "no
            /// thanks" button when given. Score, high score, menu state, score visibility and
            /// layout are then taken from the game manager.
            /// </summary>
            public override void Setup(bool recycled, TemplateGameManager ownerGameManager, ContinuePanelData data)
            {
                var menuState = data.State;
                PanelData.continueState.ClearState();
                PanelData.continueState.SetState(data.ButtonsState);

                ContinueData = data;
                gameManager = ownerGameManager;
                if (string.IsNullOrEmpty(data.BypassText))
                {
                    PanelData.noThanksText.text.Unset();
                }
                else
                {
                    PanelData.noThanksText.text.Value = data.BypassText;
                }

                // Button pressed callbacks
                PanelData.continueButton.pressedAction += Continue;
                PanelData.skipButton.pressedAction += Skip;
                PanelData.skipButtonIAP.pressedAction += SkipIap;
                PanelData.noThanksButton.pressedAction += Bypass;
                PanelData.shareButton.pressedAction += Share;

                PanelData.score.SetNumber(ownerGameManager.Score);
                PanelData.highScore.SetNumber(ownerGameManager.HighScore);

                PanelData.menuSelector.CurrentState = menuState;
                PanelData.scoreSelector.CurrentBooleanState = !gameManager.RuntimeConfiguration.gameSettings.disableScoreDisplay;
                PanelData.layoutSelector.CurrentState = ownerGameManager.ContinueUiLayout;

                // The price text is filled only when continue skip purchases are supported.
                var iapManager = gameManager.IapManager;
                if (iapManager.ContinueSkipSupported)
                {
                    PanelData.skipPrice.text.Value = iapManager.ContinueSkipPrice;
                }

                // Values at or below Mathf.Epsilon turn off the countdown or the reject delay.
                var countdownDuration = gameManager.ContinueCountdownDuration;
                var rejectDelay = gameManager.ContinueRejectDelay;
                if (countdownDuration > Mathf.Epsilon)
                {
                    countdownCoroutine = gameManager.StartCoroutine(Countdown(countdownDuration));
                }
                if (rejectDelay > Mathf.Epsilon)
                {
                    enableRejectCoroutine = gameManager.StartCoroutine(EnableReject(rejectDelay));
                }
            }

            /// <summary>
            /// Counts down in real seconds, so it keeps running while the game is paused; the
            /// do-while shows the full duration on the first frame. For a 5 s duration the progress
            /// starts at 1.0 and reaches 0.5 at 2.5 s. When it reaches 0 it acts as "no thanks".
            /// </summary>
            private IEnumerator Countdown(float duration)
            {
                var timer = duration;
                do
                {
                    PanelData.countdownText.SetNumber(timer);
                    PanelData.countdownProgress.Progress = timer / duration;
                    timer -= Time.unscaledDeltaTime;
                    yield return null;
                } while (timer > 0.0f);
                Bypass();
                countdownCoroutine = null;
            }

            /// <summary>
            /// Hides the "no thanks" option for the first delay seconds of real time.
            /// </summary>
            private IEnumerator EnableReject(float delay)
            {
                PanelData.noThanksSelector.CurrentBooleanState = false;
                yield return new WaitForSecondsRealtime(delay);
                PanelData.noThanksSelector.CurrentBooleanState = true;
                enableRejectCoroutine = null;
            }
        }

        /// <summary>
        /// Menu state chosen by the caller, passed to the main menu each time it loads.
        /// </summary>
        public class MainMenuPanelData : TemplateUiManager.IPanelData
        {
            public readonly MenuState State;

            public MainMenuPanelData(MenuState menuState)
            {
                State = menuState;
            }
        }

        /// <summary>
        /// Main menu overlay. One-time wiring of buttons, listeners, store and settings happens on
        /// first setup. Values such as scores, toggles, logo, banner and start button are refreshed
        /// on every showing, recycled or not.
        /// </summary>
        protected class MainMenuPanel : TemplateUiManager.Panel<MainMenuPanelData>
        {
            public new readonly IScene Scene;
            public readonly UiDataPanelMainMenu PanelData;

            /// <summary>
            /// Panel keys follow the same pattern, e.g. "GameManager_MainMenuPanel_GameCount".
            /// </summary>
            private const string MainMenuPanelKey = "MainMenuPanel";
            private const string GameCountKey = "GameCount";
            private const string PromotionCountKey = "PromoCount";
            private const string MainMenuPanelGameCountKey = GameManagerKey + "_" + MainMenuPanelKey + "_" + GameCountKey;
            private const string MainMenuPanelPromotionCountKey = GameManagerKey + "_" + MainMenuPanelKey + "_" + PromotionCountKey;

            private bool storeAvailable;

            public MenuState MenuState { get; private set; }

            private int GameCount
            {
                get { return PlayerPrefs.GetInt(MainMenuPanelGameCountKey, 0); }
                set { PlayerPrefs.SetInt(MainMenuPanelGameCountKey, value); }
            }

            private int PromotionCount
            {
                get { return PlayerPrefs.GetInt(MainMenuPanelPromotionCountKey, 0); }
                set { PlayerPrefs.SetInt(MainMenuPanelPromotionCountKey, value); }
            }

            public MainMenuPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                Scene = uiScene;
                PanelData = GetPanelData<UiDataPanelMainMenu>();
            }

            /// <summary>
            /// For the combined store button, sums the affordable products over the combined
            /// classes. A positive count shows a badge with that number and bounces if allowed;
            /// otherwise both are cleared. Returns false when the combined button is hidden or
            /// nothing is affordable.
            /// </summary>
            private bool BounceAndBadgeCombined(TemplateStoreManager storeManager, UiDataStorageNodeBounce bounce, UiDataStorageNodeSelectorToggle badgeSelector, UiDataStorageNodeNumberText badgeText, bool bounceAllowed)
            {
                if (storeManager.ShowCombined)
                {
                    var count = 0;
                    storeManager.ForEachCombined(productClass => count += storeManager.GetAffordableProductCount(productClass));
                    if (count > 0)
                    {
                        bounce.animation.Value = bounceAllowed ? UiDataStorageNodeBounce.Animation.Forward : UiDataStorageNodeBounce.Animation.None;
                        badgeSelector.CurrentBooleanState = true;
                        badgeText.SetNumber(count);
                        return true;
                    }
                    bounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    badgeSelector.CurrentBooleanState = false;
                }
                return false;
            }

            /// <summary>
            /// Same as BounceAndBadgeCombined, for one product class.
            /// </summary>
            private bool BounceAndBadgeProductClass(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass, UiDataStorageNodeBounce bounce, UiDataStorageNodeSelectorToggle badgeSelector, UiDataStorageNodeNumberText badgeText, bool bounceAllowed)
            {
                if (storeManager.ShowProductClass(productClass))
                {
                    var count = storeManager.GetAffordableProductCount(productClass);
                    if (count > 0)
                    {
                        bounce.animation.Value = bounceAllowed ? UiDataStorageNodeBounce.Animation.Forward : UiDataStorageNodeBounce.Animation.None;
                        badgeSelector.CurrentBooleanState = true;
                        badgeText.SetNumber(count);
                        return true;
                    }
                    bounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    badgeSelector.CurrentBooleanState = false;
                }
                return false;
            }

            private void StopBounce()
            {
                if (storeAvailable)
                {
                    PanelData.storeCombinedBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storeBasicBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storePremiumBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storeEnvironmentBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                }
            }

            /// <summary>
            /// Badges every store button that has affordable items but lets only the first one
            /// bounce, in the order Environment, Special, Premium, Basic, Combined. For example, if
            /// Premium and Basic both have affordable items, Premium bounces and Basic only shows
            /// its badge.
            /// </summary>
            private bool BounceAndBadge(TemplateStoreManager storeManager)
            {
                var bounceActive = false;
                bounceActive |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Environment, PanelData.storeEnvironmentBounce, PanelData.storeEnvironmentButtonBadgeSelector, PanelData.storeEnvironmentBadgeText, !bounceActive);
                bounceActive |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Special, PanelData.storeSpecialBounce, PanelData.storeSpecialButtonBadgeSelector, PanelData.storeSpecialBadgeText, !bounceActive);
                bounceActive |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Premium, PanelData.storePremiumBounce, PanelData.storePremiumButtonBadgeSelector, PanelData.storePremiumBadgeText, !bounceActive);
                bounceActive |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Basic, PanelData.storeBasicBounce, PanelData.storeBasicButtonBadgeSelector, PanelData.storeBasicBadgeText, !bounceActive);
                bounceActive |= BounceAndBadgeCombined(storeManager, PanelData.storeCombinedBounce, PanelData.storeCombinedButtonBadgeSelector, PanelData.storeCombinedBadgeText, !bounceActive);
                return bounceActive;
            }

            private void OnCurrencyChange(TemplateStoreManager.CurrencyChangeNotification notification)
            {
                BounceAndBadge(notification.Manager);
            }

            /// <summary>
            /// Adds a store button to the navigation mask when its class is shown, and makes it
            /// open the store on that class. The subtitle backing image is hidden when the subtitle
            /// is empty. Handlers are added on every call, so this runs only on the panel's first
            /// setup.
            /// </summary>
            private bool EnableProductClass(
                TemplateGameManager gameManager, TemplateStoreManager.ProductClass productClass,
                UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId buttonId, UiDataStorageNodeButton button,
                UiDataStorageNodeText text, UiDataStorageNodeImage textBackingImage)
            {
                var storeManager = gameManager.StoreManager;
                if (storeManager.ShowProductClass(productClass))
                {
                    PanelData.navigationButtonMask.SetState(buttonId);
                    button.pressedAction += () => gameManager.LoadStore(productClass);
                    var subtitle = storeManager.GetProductClassMenuSubtitle(productClass);
                    text.text.Value = subtitle;
                    textBackingImage.disabled.Value = string.IsNullOrEmpty(subtitle);
                    return true;
                }
                return false;
            }

            private bool EnableCombined(TemplateGameManager gameManager, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId buttonId, UiDataStorageNodeButton button, UiDataStorageNodeText text, UiDataStorageNodeImage textBackingImage)
            {
                var storeManager = gameManager.StoreManager;
                if (storeManager.ShowCombined)
                {
                    PanelData.navigationButtonMask.SetState(buttonId);
                    button.pressedAction += () => gameManager.LoadStore(storeManager.CombinedProductClass);
                    var subtitle = storeManager.CombinedMenuSubtitle;
                    text.text.Value = subtitle;
                    textBackingImage.disabled.Value = string.IsNullOrEmpty(subtitle);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Enables each store button the store manager shows. It returns true when any was
            /// enabled, which marks the store as available for this panel.
            /// </summary>
            private bool SetStoreAvailability(TemplateGameManager gameManager)
            {
                var enabled = false;
                enabled |= EnableCombined(gameManager, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreCombined, PanelData.storeCombinedButton, PanelData.storeCombinedText, PanelData.storeCombinedTextBackingImage);
                enabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Basic, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreBasic, PanelData.storeBasicButton, PanelData.storeBasicText, PanelData.storeBasicTextBackingImage);
                enabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Premium, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StorePremium, PanelData.storePremiumButton, PanelData.storePremiumText, PanelData.storePremiumTextBackingImage);
                enabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Special, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreSpecial, PanelData.storeSpecialButton, PanelData.storeSpecialText, PanelData.storeSpecialTextBackingImage);
                enabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Environment, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreEnvironment, PanelData.storeEnvironmentButton, PanelData.storeEnvironmentText, PanelData.storeEnvironmentTextBackingImage);
                return enabled;
            }

            private void SetupIap(TemplateGameManager gameManager)
            {
            }

            /// <summary>
            /// Listeners that only the first Setup adds are stopped only when the panel is not
            /// being recycled. The currency listener is added on every Setup and so is stopped
            /// every time. Bounces stop, and open settings are shut so their pause is released.
            /// </summary>
            public override void OnClose(bool recycle)
            {
                if (!recycle)
                {
                    StopListener<NotificationSingleTouchAndLift>(this);
                    StopListener<NotificationAdvertLoaded>(this);
                    StopListener<NotificationStoreChange>(this);
                }
                StopListener<TemplateStoreManager.CurrencyChangeNotification>(this);
                StopBounce();
                ShutdownSettings();
            }

            /// <summary>
            /// When the settings are open, jumps their animation to its start, the event whose
            /// handler in SetupSettings unpauses the game and closes the selector.
            /// </summary>
            private void ShutdownSettings()
            {
                if (PanelData.settingsMenuSelector.CurrentBooleanState)
                {
                    PanelData.settingsMenuAnimate.ReachedStartOfPlayback();
                }
            }

            /// <summary>
            /// Sets the settings button and the sound, music, haptic and name rows according to the
            /// runtime settings and device support. It then wires their toggles to the persisted
            /// game-manager properties.
            /// </summary>
            private void SetupSettings(TemplateGameManager gameManager)
            {
                if (gameManager.RuntimeConfiguration.gameSettings.showSettings)
                {
                    PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Settings);
                }

                // Pairs with ShowSettings: opening pauses the game, and the close animation
                // reaching its start unpauses it.
                PanelData.settingsMenuAnimate.reachedStartOfPlaybackEvent += () =>
                {
                    gameManager.PauseGame(false);
                    PanelData.settingsMenuSelector.CurrentBooleanState = false;
                };
                PanelData.settingsButton.pressedAction += () => ShowSettings(gameManager);
                PanelData.settingsCloseButton.pressedUpAction += () => ShowSettings(gameManager, false);

                if (gameManager.RuntimeConfiguration.gameSettings.enableSound)
                {
                    PanelData.settingsAvailability.SetState(SettingsAvailability.Sound);
                }

                if (gameManager.RuntimeConfiguration.gameSettings.enableMusic)
                {
                    PanelData.settingsAvailability.SetState(SettingsAvailability.Music);
                }

                if (HapticFeedback.Available)
                {
                    PanelData.settingsAvailability.SetState(SettingsAvailability.Haptic);
                }

                if (gameManager.RuntimeConfiguration.gameSettings.showPlayerName)
                {
                    PanelData.settingsAvailability.SetState(SettingsAvailability.Name);
                }

                PanelData.soundButton.pressedAction += () =>
                {
                    // Sound toggles, and the music indicator follows, showing on only while both
                    // music and sound are on.
                    PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled = !gameManager.SoundEnabled;
                    PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
                };

                PanelData.musicButton.pressedAction += () =>
                {
                    gameManager.MusicEnabled = !gameManager.MusicEnabled;
                    PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
                };

                PanelData.hapticButton.pressedAction += () =>
                {
                    PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled = !gameManager.HapticEnabled;
                };
                PanelData.nameButton.pressedAction += () =>
                {
                    // The keyboard callback stores the name, then shows the stored value, which
                    // MaximumPlayerNameLength may have shortened.
                    gameManager.KeyboardManager.OpenKeyboard(gameManager.PlayerName, (name) => { gameManager.PlayerName = name; PanelData.nameText.text.Value = gameManager.PlayerName; });
                };
            }

            /// <summary>
            /// Opening is ignored when the settings are already open, so repeated presses pause
            /// only once. Closing only starts the backward animation, and the unpause waits for it
            /// to finish.
            /// </summary>
            private void ShowSettings(TemplateGameManager gameManager, bool show = true)
            {
                if (show)
                {
                    if (!PanelData.settingsMenuSelector.CurrentBooleanState)
                    {
                        gameManager.PauseGame(true);
                        PanelData.settingsMenuSelector.CurrentBooleanState = true;
                        PanelData.settingsMenuAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                    }
                }
                else
                {
                    PanelData.settingsMenuAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
                }
            }

            /// <summary>
            /// Stores the menu state, does the one-time wiring on first setup, then refreshes
            /// everything shown from the game manager's current values.
            /// </summary>
            public override void Setup(bool recycled, TemplateGameManager gameManager, MainMenuPanelData data)
            {
                MenuState = data.State;
                if (!recycled)
                {
                    // Closes the menu and starts a NewGame; the game must be in Reset.
                    PanelData.startButton.pressedAction += () =>
                    {
                        gameManager.CloseMainMenu(false);
                        if (gameManager.GameState != State.Reset)
                        {
                            throw new InvalidOperationException("Game cannot be started from the: " + gameManager.GameState + ": state");
                        }
                        gameManager.HandleStartGame(StartGameReason.NewGame);
                    };
                    PanelData.extraLifeButton.pressedAction += () =>
                    {
                        gameManager.ShowExtraLifeAdvert();
                        PanelData.extraLifeSelector.CurrentBooleanState = false;
                    };
                    // Re-checks the extra-life offer whenever a rewarded advert finishes loading.
                    Listen<NotificationAdvertLoaded>(this, (notification) =>
                    {
                        if (notification.AdvertType == AdType.VideoReward)
                        {
                            PanelData.extraLifeSelector.CurrentBooleanState = gameManager.ExtraLifeAvailable;
                        }
                    });
                    SetupIap(gameManager);
                    // storeAvailable is decided once, on first setup. Without any store button the
                    // currency display is hidden.
                    if (SetStoreAvailability(gameManager))
                    {
                        storeAvailable = true;
                    }
                    else
                    {
                        PanelData.currencySelector.CurrentBooleanState = false;
                    }
                    // Keeps the currency figure current after store changes, such as closing a
                    // store that was modified.
                    Listen<NotificationStoreChange>(this, (notification) =>
                    {
                        PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                    });
                    PanelData.leaderboardButton.pressedAction += () => gameManager.DisplayLeaderboard();

                    SetupSettings(gameManager);

                    if (gameManager.LeaderboardVisible)
                    {
                        PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Leaderboards);
                    }
                }

                // Refreshed on every showing, recycled or not.
                PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled;
                PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled;
                PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled;
                PanelData.nameText.text.Value = gameManager.PlayerName;
                PanelData.settingsMenuSelector.CurrentBooleanState = false;

                BounceAndBadge(gameManager.StoreManager);
                if (storeAvailable)
                {
                    Listen<TemplateStoreManager.CurrencyChangeNotification>(this, OnCurrencyChange);
                    EnableRewardButton(gameManager, recycled);
                }

                // Logo
                if (gameManager.RuntimeConfiguration.gameSettings.neverDisplayLogo
                    || (PanelData.logo.sprite.Assigned && PanelData.logo.sprite.Value == null))
                {
                    EnableLogo(false);
                }
                // Disable the initial logo after first play
                else if (gameManager.RuntimeConfiguration.gameSettings.disableLogoAfterPlay)
                {
                    if (MenuState != MenuState.FirstLaunch && MenuState != MenuState.Launch)
                    {
                        EnableLogo(false);
                    }
                }
                else
                {
                    // Otherwise the logo shows on every menu except the level-complete one.
                    EnableLogo(MenuState != MenuState.LevelComplete);
                }

                EnableMusicButton(gameManager.SoundEnabled);
                PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
                PanelData.streakSelector.CurrentState = UiDataStorageNodeSelectorToggle.State.Off;
                PanelData.scoreSelector.CurrentBooleanState = !gameManager.RuntimeConfiguration.gameSettings.disableScoreDisplay;
                if (storeAvailable)
                {
                    PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                }
                PanelData.highScore.SetNumber(gameManager.HighScore);
                PanelData.previousScore.SetNumber(gameManager.PreviousScore);
                PanelData.stateSelector.CurrentState = MenuState;
                PanelData.bannerSelector.CurrentState = gameManager.RuntimeConfiguration.menuBannerSetting;
                PanelData.extraLifeSelector.CurrentBooleanState = gameManager.ExtraLifeAvailable;
                // In landscape the banner selector is forced to Default, whatever the menu setting
                // is.
                if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
                    Screen.orientation == ScreenOrientation.LandscapeRight)
                {
                    PanelData.bannerSelector.CurrentState = RuntimeConfiguration.BannerSetting.Default;
                }

                // Hidden after a completed level. Otherwise it is hidden on the launch menus when
                // auto-start is on, and on the menus after a round when auto-restart is on. For
                // example, with only auto-restart on it shows at launch and is hidden after each
                // round.
                var startButtonSelector = PanelData.startButtonSelector;
                if (MenuState == MenuState.LevelComplete)
                {
                    startButtonSelector.CurrentBooleanState = false;
                }
                else
                {
                    var gameSettings = gameManager.RuntimeConfiguration.gameSettings;
                    startButtonSelector.CurrentBooleanState = (!gameSettings.autoStartGame ||
                        (MenuState != MenuState.FirstLaunch && MenuState != MenuState.Launch)) &&
                                                              (!gameSettings.autoRestartGame ||
                                                              MenuState == MenuState.FirstLaunch ||
                                                              MenuState == MenuState.Launch);
                }
            }

            /// <summary>
            /// Adds the reward button when a rewarded advert can be shown now, labelled with the
            /// reward amount. Its handler is added once. Pressing it removes the button from the
            /// mask, and a finished advert awards the currency and updates the balance.
            /// </summary>
            private void EnableRewardButton(TemplateGameManager gameManager, bool recycled)
            {
                var storeManager = gameManager.StoreManager;
                if (gameManager.CanShowAdvert(AdType.VideoReward))
                {
                    PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Reward);
                    PanelData.rewardAmountText.SetNumber(storeManager.RewardCurrency);
                }
                if (!recycled)
                {
                    PanelData.rewardButton.pressedAction += () =>
                    {
                        PanelData.navigationButtonMask.UnsetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Reward);
                        gameManager.ShowRewardedAdvert(AdvertServedReason.Store, () =>
                        {
                            storeManager.AwardCurrency(storeManager.RewardCurrency);
                            PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                        }, null, true);
                    };
                }
            }

            public void EnableLogo(bool enable)
            {
                PanelData.logo.disabled.Value = !enable;
            }

            public void EnableMusicButton(bool enable)
            {
                PanelData.musicButton.pressEnabled.Value = enable;
            }

            public bool Disabled
            {
                get { return PanelData.rootCanvas.disabled.Value; }
                set { PanelData.rootCanvas.disabled.Value = value; }
            }
        }

        protected MainMenuPanel mainMenuPanel;

        /// <summary>
        /// Returns the state of the closed menu so a submenu such as the store can reopen it; null
        /// when no menu was open. With submenu set it also pauses, and LoadMainMenu with submenu
        /// set unpauses once the menu is back.
        /// </summary>
        private MenuState? CloseMainMenu(bool submenu)
        {
            MenuState? menuState = null;
            if (mainMenuPanel != null)
            {
                menuState = mainMenuPanel.MenuState;
                UiManager.Close(mainMenuPanel);
                mainMenuPanel = null;
                if (submenu)
                {
                    PauseGame(true);
                }
            }
            return menuState;
        }

        private bool IsTouchOverMainMenu(Vector2 position) => mainMenuPanel != null && mainMenuPanel.IsTouchOver(position);

        protected virtual void OnMainMenuLoad()
        {
        }

        /// <summary>
        /// mainMenuPanel is assigned when the panel is ready. Loading then resets the menu timer
        /// and runs OnMainMenuLoad and completionAction; with submenu set it also ends the pause
        /// taken by CloseMainMenu.
        /// </summary>
        private void LoadMainMenu(MenuState state, bool submenu, Action completionAction = null)
        {
            var operation = new DefaultAsynchronousOperation<MainMenuPanel>((panel) => mainMenuPanel = panel);
            UiManager.Load("uiscene_main_menu", this, new MainMenuPanelData(state), operation, null,
                () =>
                {
                    enterMenuTime = SecondsSinceStartup;
                    OnMainMenuLoad();
                    completionAction?.Invoke();
                    if (submenu)
                    {
                        PauseGame(false);
                    }
                }, false);
        }

        private const string ReviewLastSeenDayKey = "ReviewLastSeenDay";
        private const string NotificationsLastSeenDayKey = "NotificationsLastSeenDay";

        private const string GameManagerReviewLastSeenDayKey = GameManagerKey + "_" + ReviewLastSeenDayKey;
        private const string GameManagerNotificationsLastSeenDayKey = GameManagerKey + "_" + NotificationsLastSeenDayKey;

        /// <summary>
        /// Pending prompts set by EvaluateDisplayRequest after a good round. DisplayRequest
        /// consumes them, and NotificationsOnApplicationPause reads the notification flag.
        /// </summary>
        private bool shouldDisplayReview;
        private bool shouldDisplayNotifications;

        private int ReviewLastSeenDay
        {
            get { return PlayerPrefs.GetInt(GameManagerReviewLastSeenDayKey, 0); }
            set
            {
                PlayerPrefs.SetInt(GameManagerReviewLastSeenDayKey, value);
                PlayerPrefs.Save();
            }
        }

        private int NotificationsLastSeenDay
        {
            get { return PlayerPrefs.GetInt(GameManagerNotificationsLastSeenDayKey, 0); }
            set
            {
                PlayerPrefs.SetInt(GameManagerNotificationsLastSeenDayKey, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Whole days since the Unix epoch, computed from the local clock value. The cast truncates
        /// the seconds before the integer division by 86400. Used to allow each prompt once per
        /// day.
        /// </summary>
        private int RequestDay => (int)DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds / (60 * 60 * 24);

        private bool ReviewSeenToday => ReviewLastSeenDay == RequestDay;

        private bool NotificationsSeenToday => NotificationsLastSeenDay == RequestDay;

        private int AppReviewMinimumGamePlays => ExperimentManager.AppReviewMinimumGamePlays.Value;
        private int AppReviewMinimumHighScore => ExperimentManager.AppReviewMinimumHighScore.Value;
        private int AppReviewMinimumLevel => ExperimentManager.AppReviewMinimumLevel.Value;

        private int NotificationsMinimumGamePlays => ExperimentManager.NotificationsMinimumGamePlays.Value;
        private int NotificationsMinimumHighScore => ExperimentManager.NotificationsMinimumHighScore.Value;
        private int NotificationsMinimumLevel => ExperimentManager.NotificationsMinimumLevel.Value;

        private bool ReviewDisabled => RuntimeConfiguration.gameSettings.disableReview;
        private bool NotificationsDisabled => RuntimeConfiguration.gameSettings.disableNotifications;

        /// <summary>
        /// After a new record or a completed level, marks each prompt as pending when it is
        /// enabled, has not been seen today, and the lifetime plays, high score and level reach its
        /// experiment minimums.
        /// </summary>
        private void EvaluateDisplayRequest(MenuState menuState)
        {
            if (menuState == MenuState.NewRecord || menuState == MenuState.LevelComplete)
            {
                if (!ReviewDisabled && !ReviewSeenToday &&
                    TotalGamesPlayed >= AppReviewMinimumGamePlays &&
                    HighScore >= AppReviewMinimumHighScore &&
                    Level >= AppReviewMinimumLevel)
                {
                    shouldDisplayReview = true;
                }

                if (!NotificationsDisabled && !NotificationsSeenToday &&
                    TotalGamesPlayed >= NotificationsMinimumGamePlays &&
                    HighScore >= NotificationsMinimumHighScore &&
                    Level >= NotificationsMinimumLevel)
                {
                    shouldDisplayNotifications = true;
                }
            }
        }

        /// <summary>
        /// Consumes one pending request per call, the review request before notifications, and
        /// records today as the day it was seen.
        /// </summary>
        private bool DisplayRequest()
        {
            if (shouldDisplayReview)
            {
                ReviewLastSeenDay = RequestDay;
                shouldDisplayReview = false;
            }
            else if (shouldDisplayNotifications)
            {
                NotificationsLastSeenDay = RequestDay;
                shouldDisplayNotifications = false;
            }

            return true;
        }

        #region NotificationsOnApplicationPause

        private LocalNotificationManager LocalNotificationManager => TemplateInitialiser.LocalNotificationManager;

        /// <summary>
        /// Registers for local notifications the first time the event fires, then removes itself.
        /// </summary>
        private void OnClosedNadsFirstTime()
        {
            LocalNotificationManager.RegisterForNotifications();
            OnClosedNadsPromotion -= OnClosedNadsFirstTime;
        }

        /// <summary>
        /// Only iOS players who have already finished a round get the one-time registration hook.
        /// </summary>
        private void InitialiseLocalNotifications()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && !FirstPlay)
            {
                OnClosedNadsPromotion += OnClosedNadsFirstTime;
            }
        }
        
        /// <summary>
        /// When the app is suspended with notifications pending, schedules local notifications;
        /// when it resumes, cancels all of them. Each experiment variable's x is the delay in
        /// minutes and y the chance in percent. For example, (120, 25) schedules a notification for
        /// two hours later in about a quarter of suspensions.
        /// </summary>
        private void NotificationsOnApplicationPause(bool pause)
        {
            if (pause)
            {
                if (shouldDisplayNotifications)
                {
                    const int totalSize = 10;
                    int[] indexes = new int[totalSize];

                    //Populates list with ordinal values
                    for (int i = 0; i < totalSize; i++)
                    {
                        indexes[i] = i + 1;
                    }
                    
                    //Shuffles values around so we don't have the same notification each time
                    for (int i = 0; i < totalSize; i++)
                    {
                        int randomPosition = Random.Range(0, (totalSize) - 1);
                        int copy = indexes[i];
                        indexes[i] = indexes[randomPosition];
                        indexes[randomPosition] = copy;
                    }

                    var loopIndex = 0;
                    foreach (var notificationInfoVariable in ExperimentManager.AllNotificationInfoVariables)
                    {
                        // Each variable takes its message number from the shuffled list, so the
                        // order of messages varies between suspensions.
                        var index = indexes[loopIndex];
                        var delayMinutes = Mathf.RoundToInt(notificationInfoVariable.Value.x);
                        var percentageChance = notificationInfoVariable.Value.y;
                        if (percentageChance > 0 && Random.Range(0, 100) < percentageChance)
                        {

                            var notificationIndexStr = "notification_";
                            // Pads the number to two digits: 3 becomes "notification_03", while 10
                            // stays "notification_10".
                            if (index < totalSize)
                            {
                                notificationIndexStr += "0";
                            }

                            notificationIndexStr += index;
                            var appName = Application.productName;

                            // The identifier is the variable's position in the list, and the body
                            // is the localised text for the key.
                            var notification = new LocalNotification(
                                fireTime: TimeSpan.FromMinutes(delayMinutes),
                                identifier: loopIndex,
                                title: appName,
                                text: DataManager.ConvertLocalisationText(LocalisationHelper.FormatLocalisationKey("notification", notificationIndexStr)));

                            LocalNotificationManager.ScheduleNotification(notification);
                        }

                        loopIndex++;
                    }
                }
            }
            else
            {
                // Resuming cancels every pending notification, whether or not any were scheduled.
                LocalNotificationManager.CancelAllNotifications();
            }
        }

        #endregion

        #region StoreView

        /// <summary>
        /// Purchase button labels: BUY NOW for classes with per-product prices, UNLOCK RANDOM for
        /// classes bought at one class price.
        /// </summary>
        private const string UnlockRandomKey = "UNLOCK RANDOM";
        private const string BuyNowKey = "BUY NOW";

        private StorePanel storePanel;

        /// <summary>
        /// Plays the close animation, then broadcasts a store change if anything changed, closes
        /// the panel and reopens the menu in its earlier state, which ends the submenu pause taken
        /// by LoadStore. Without a saved menu state no menu is reopened.
        /// </summary>
        private void CloseStore()
        {
            if (storePanel != null)
            {
                storePanel.Close(() =>
                {
                    var menuState = storePanel.menuState;
                    if (storePanel.Changed)
                    {
                        Trigger(new NotificationStoreChange());
                    }
                    UiManager.Close(storePanel);
                    storePanel = null;
                    if (menuState != null)
                    {
                        LoadMainMenu(menuState.Value, true);
                    }
                });
            }
        }

        /// <summary>
        /// When the panel is ready, closes the main menu as a submenu (which pauses) and keeps its
        /// state, attaches closedAction for one call, and hides the banner. Analytics and
        /// completionAction run after loading.
        /// </summary>
        public void LoadStore(TemplateStoreManager.ProductClass productClass, Action completionAction = null, Action closedAction = null)
        {
            var operation = new DefaultAsynchronousOperation<StorePanel>((panel) =>
            {
                storePanel = panel;
                storePanel.menuState = CloseMainMenu(true);
                if (closedAction != null)
                {
                    Action closedEvent = null;
                    closedEvent = () =>
                    {
                        closedAction();
                        storePanel.closedEvent -= closedEvent;
                    };
                    storePanel.closedEvent += closedEvent;
                }
                HideBannerAdvert();
            });
            UiManager.Load("uiscene_store", this, new StorePanelData(productClass, StoreManager.ProductMap), operation, null,
                () =>
                {
                    AnalyticsManager.LogStoreOpened(productClass);
                    completionAction?.Invoke();
                }, false);
        }

        /// <summary>
        /// Class to open first, plus the store's product lists per class, from which the pages are
        /// built.
        /// </summary>
        private class StorePanelData : TemplateUiManager.IPanelData
        {
            public readonly TemplateStoreManager.ProductClass InitialProductClass;
            public readonly Dictionary<TemplateStoreManager.ProductClass, List<TemplateStoreManager.Product>> ProductMap;

            public StorePanelData(TemplateStoreManager.ProductClass productClass, Dictionary<TemplateStoreManager.ProductClass, List<TemplateStoreManager.Product>> storeProductMap)
            {
                InitialProductClass = productClass;
                ProductMap = storeProductMap;
            }
        }

        /// <summary>
        /// Paged store. Pages are built once per panel from the product map, and each page belongs
        /// to one product class. Selecting, buying and paging update the product cells; modified
        /// tells CloseStore whether to broadcast a store change.
        /// </summary>
        private class StorePanel : TemplateUiManager.Panel<StorePanelData>
        {
            private class ProductCell
            {
                public readonly UiDataStorageNodeSelectorStoreProductState StateSelector;
                public readonly UiDataStorageNodeTransform Transform;
                public readonly UiDataStorageNodeImage Image;

                public ProductCell(UiDataStorageNodeSelectorStoreProductState productStateSelector,
                    UiDataStorageNodeTransform productTransform, UiDataStorageNodeImage productImage)
                {
                    StateSelector = productStateSelector;
                    Transform = productTransform;
                    Image = productImage;
                }
            }

            private readonly UiDataPanelStore PanelData;

            /// <summary>
            /// gridList holds one cloned grid per page, pageClassMap maps each page to its class,
            /// pageProductMap maps each page to its products, and productCellMap maps each product
            /// to its UI cell.
            /// </summary>
            private List<UiDataStorageNodeList> gridList;
            private Dictionary<TemplateStoreManager.Product, ProductCell> productCellMap;
            private Dictionary<int, TemplateStoreManager.ProductClass> pageClassMap;
            private Dictionary<int, List<TemplateStoreManager.Product>> pageProductMap;

            /// <summary>
            /// purchaseProductList holds the unpurchased products of the current page and is
            /// rebuilt by RefreshPage. purchaseProduct is the product picked for a per-product
            /// purchase and is cleared on page change.
            /// </summary>
            private List<TemplateStoreManager.Product> purchaseProductList;
            private TemplateStoreManager.Product purchaseProduct;

            private bool modified;

            /// <summary>
            /// Stops the back button and the drag gesture from closing the panel twice; Setup
            /// clears it.
            /// </summary>
            private bool backingOut;

            /// <summary>
            /// Menu state to restore on close, set by LoadStore.
            /// </summary>
            public MenuState? menuState;

            public event Action closedEvent;

            public StorePanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelStore>();
                productCellMap = new Dictionary<TemplateStoreManager.Product, ProductCell>();
                pageClassMap = new Dictionary<int, TemplateStoreManager.ProductClass>();
                pageProductMap = new Dictionary<int, List<TemplateStoreManager.Product>>();
                gridList = new List<UiDataStorageNodeList>();
            }

            public bool Changed => modified;

            private int CurrentPage => PanelData.productsPageSnap.FirstInstancePage;

            /// <summary>
            /// Throws KeyNotFoundException if the page snap reports a page that was not built.
            /// </summary>
            private TemplateStoreManager.ProductClass CurrentProductClass => pageClassMap[CurrentPage];

            /// <summary>
            /// Rebuilds the purchasable list for the current page and updates the purchase button,
            /// the affordable badge and the per-product select prompt. PageChanged adds the
            /// class-wide cost and titles.
            /// </summary>
            private void RefreshPage(TemplateStoreManager storeManager)
            {
                purchaseProductList = pageProductMap[CurrentPage].Where(item => !item.Purchased).ToList();
                var productClass = CurrentProductClass;
                EnablePurchaseButton(IsPurchaseAvailable(storeManager), storeManager.ProductClassHasIndividualCost(productClass));
                var individualCost = storeManager.ProductClassHasIndividualCost(productClass);
                var affordable = storeManager.GetAffordableProductCount(productClass);
                PanelData.purchaseBadgeSelector.CurrentBooleanState = affordable > 0;
                PanelData.purchaseBadgeText.SetNumber(affordable);
                PanelData.productSelectSelector.CurrentBooleanState = individualCost;
                PanelData.productSelectText.text.Value = "SELECT " + storeManager.GetProductClassTitle(productClass);
            }

            private void PageChanged(TemplateStoreManager storeManager)
            {
                RefreshPage(storeManager);
                var productClass = CurrentProductClass;
                var individualCost = storeManager.ProductClassHasIndividualCost(productClass);
                PanelData.costSelector.CurrentBooleanState = !individualCost;
                PanelData.cost.SetNumber(storeManager.GetProductClassCost(productClass));
                PanelData.pageTitle.text.Value = storeManager.GetProductClassTitle(productClass);
                PanelData.pageSubtitle.text.Value = storeManager.GetProductClassSubtitle(productClass);
            }

            /// <summary>
            /// Per-product classes need a picked, affordable product. Class-priced classes need the
            /// class cost to be affordable and at least one unpurchased product on the page.
            /// </summary>
            private bool IsPurchaseAvailable(TemplateStoreManager storeManager)
            {
                var productClass = CurrentProductClass;
                if (storeManager.ProductClassHasIndividualCost(productClass))
                {
                    return purchaseProduct != null && purchaseProduct.Affordable;
                }
                return storeManager.IsProductClassAffordable(productClass) && purchaseProductList.Count > 0;
            }

            /// <summary>
            /// Page to open for a class: its first page that still has an unpurchased product, or,
            /// when every page is fully bought, the last of its pages visited. Returns 0 when the
            /// class has no page.
            /// </summary>
            private int ProductClassPage(TemplateStoreManager.ProductClass productClass)
            {
                var result = 0;
                foreach (var page in pageClassMap.Keys)
                {
                    if (pageClassMap[page] == productClass)
                    {
                        result = page;
                        var linePageUnpurchased = false;
                        foreach (var product in pageProductMap[page])
                        {
                            if (!product.Purchased)
                            {
                                linePageUnpurchased = true;
                                break;
                            }
                        }
                        if (linePageUnpurchased)
                        {
                            break;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Fires closedEvent, through which LoadStore's one-shot closedAction runs.
            /// </summary>
            public override void OnClose(bool recycle)
            {
                closedEvent?.Invoke();
            }

            /// <summary>
            /// Bounce and press state follow enable. The label depends on individualCost, which
            /// defaults to false and so shows UNLOCK RANDOM.
            /// </summary>
            private void EnablePurchaseButton(bool enable, bool individualCost = false)
            {
                PanelData.purchaseBounce.animation.Value = enable ? UiDataStorageNodeBounce.Animation.Forward : UiDataStorageNodeBounce.Animation.None;
                PanelData.purchaseButton.pressEnabled.Value = enable;
                PanelData.purchaseText.text.Value = individualCost ? BuyNowKey : UnlockRandomKey;
            }

            /// <summary>
            /// A first setup builds the pages and wires every handler. Recycled panels keep both
            /// and only move to the requested class's page; if they are already on it, PageChanged
            /// is run directly, because no page-change event would fire.
            /// </summary>
            public override void Setup(bool recycled, TemplateGameManager gameManager, StorePanelData data)
            {
                modified = false;
                backingOut = false;

                var storeManager = gameManager.StoreManager;
                if (!recycled)
                {
                    // Dynamic (ish) content
                    var page = 0;
                    // Every ProductClass value needs an entry in the product map, even an empty
                    // one, or the lookup throws. Classes with no products get no page.
                    foreach (TemplateStoreManager.ProductClass productClass in Enum.GetValues(typeof(TemplateStoreManager.ProductClass)))
                    {
                        var list = data.ProductMap[productClass];
                        if (list.Count > 0)
                        {
                            var count = 0;

                            // Initial page
                            TemplateStoreManager.PageMode pageMode = storeManager.GetProductClassPageMode(productClass);
                            UiDataStorageNodeList list1;
                            int maxProducts;
                            switch (pageMode)
                            {
                                case TemplateStoreManager.PageMode.Nine:
                                    list1 = PanelData.pageListX9;
                                    maxProducts = 9;
                                    break;
                                case TemplateStoreManager.PageMode.Four:
                                    list1 = PanelData.pageListX4;
                                    maxProducts = 4;
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(nameof(pageMode));
                            }

                            // Clones the grid for the class's first page; another grid is cloned
                            // each time a page fills. For example, 11 products in Four mode fill
                            // pages of 4, 4 and 3, three pages in all.
                            gridList.Add(Manager.CloneListElement<UiDataStorageNodeList>(this, list1));
                            pageClassMap.Add(page, productClass);

                            // Products
                            foreach (var product in list)
                            {
                                // New page
                                if (count == maxProducts)
                                {
                                    page++;
                                    count = 0;
                                    gridList.Add(Manager.CloneListElement<UiDataStorageNodeList>(this, list1));
                                    pageClassMap.Add(page, productClass);
                                }

                                AddProduct(storeManager, page, product);
                                count++;
                            }

                            page++;
                        }
                    }

                    // Back button
                    PanelData.backButton.pressedAction += () => BackOut(gameManager);

                    // Purchase button
                    EnablePurchaseButton(false);

                    // Reward
                    PanelData.reward.SetNumber(storeManager.RewardCurrency);

                    // Paging
                    PanelData.productsPageSnap.targetPage.Value = ProductClassPage(data.InitialProductClass);
                    // The first PageChanged runs when the page snap registers, and later ones on
                    // each page change.
                    PanelData.productsPageSnap.instanceRegistered += _ => PageChanged(storeManager);
                    var previousPage = 0;
                    // Clears the selection and refreshes the page being left so its highlight is
                    // removed, then records the new page as the previous one.
                    PanelData.productsPageSnap.instancePageChanged += _ =>
                    {
                        purchaseProduct = null;
                        RefreshProductState(storeManager, pageClassMap[previousPage]);
                        previousPage = CurrentPage;
                        PageChanged(storeManager);
                        HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Medium);
                    };

                    // Releasing a drag past the left edge of the first page leaves the store.
                    PanelData.productsPageSnap.instanceDraggedOverLimit += (indentifier, limit, held) =>
                    {
                        if (limit.x < 0.0f && !held)
                        {
                            BackOut(gameManager);
                        }
                    };

                    // Purchase Effect
                    PanelData.purchaseEffectBounce.finishedAction += () =>
                    {
                        PanelData.purchaseEffectTransform.UnfollowOtherElement();
                        PanelData.purchaseEffectBounce.animation.Unset();
                    };

                    // Purchase
                    PanelData.purchaseButton.pressedAction += () =>
                    {
                        // Input stays blocked and the button disabled until purchaseAction
                        // finishes, which covers the random selection animation.
                        EnablePurchaseButton(false);
                        var inputBlocker = Manager.BlockInput();
                        Action<TemplateStoreManager.Product> purchaseAction = product =>
                        {
                            // purchaseAction buys the product, marks it selected and refreshes its
                            // cell and the page. It then animates the currency from the shown
                            // value to the new balance and places the effect over the cell, before
                            // unblocking input and optionally showing the purchase effect.
                            product.Purchase();
                            var productCell = productCellMap[product];
                            var stateSelector = productCell.StateSelector;
                            var image = productCell.Image;
                            stateSelector.CurrentState = GetProductState(storeManager, product);
                            image.sprite.Value = GetProductIcon(product);
                            SetProductMaterial(image, product);
                            product.Selected = true;
                            RefreshProductState(storeManager);
                            RefreshPage(storeManager);
                            PanelData.currency.SetCountValues(PanelData.currency.RawCurrentValue, storeManager.Currency);
                            PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Start;
                            PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Heavy);
                            if (PanelData.purchaseEffectBounceAnimation.Assigned)
                            {
                                var transform = productCell.Transform;
                                var _ = transform.FirstInstanceRectangle;
                                PanelData.purchaseEffectTransform.FollowOtherElement(transform, UiDataStorageNodeTransform.FollowMode.Rectangle);
                                PanelData.purchaseEffectBounce.animation.Value = PanelData.purchaseEffectBounceAnimation.AssignedValue;
                            }

                            inputBlocker.Dispose();
                            if (storeManager.ShowPurchaseEffect(product.Class))
                            {
                                ShowPurchaseEffect(storeManager, product);
                            }

                            modified = true;
                        };
                        // Per-product classes buy the highlighted product. Other classes let
                        // ChooseProduct pick one of the page's unpurchased products at random.
                        if (storeManager.ProductClassHasIndividualCost(CurrentProductClass))
                        {
                            var product = purchaseProduct;
                            purchaseProduct = null;
                            PanelData.productSelectSelector.CurrentBooleanState = true;
                            purchaseAction(product);
                        }
                        else
                        {
                            Manager.StartCoroutine(ChooseProduct(storeManager, CurrentProductClass, purchaseAction));
                        }
                    };

                    // Rewarded advert
                    PanelData.rewardButton.pressedAction += () =>
                    {
                        // A finished advert awards the currency and disables the button; a cancel
                        // disables it as well, so the button works once per showing.
                        gameManager.ShowRewardedAdvert(AdvertServedReason.Store, () =>
                        {
                            storeManager.AwardCurrency(storeManager.RewardCurrency);
                            PanelData.rewardButton.pressEnabled.Value = false;
                            PanelData.currency.SetCountValues(PanelData.currency.RawCurrentValue, storeManager.Currency);
                            PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Start;
                            PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                            EnablePurchaseButton(IsPurchaseAvailable(storeManager), storeManager.ProductClassHasIndividualCost(CurrentProductClass));
                            modified = true;
                        }, () => PanelData.rewardButton.pressEnabled.Value = false, true);
                    };
                }
                else
                {
                    var prodclass = data.InitialProductClass;
                    var page = ProductClassPage(prodclass);
                    if (page != PanelData.productsPageSnap.FirstInstancePage)
                    {
                        PanelData.productsPageSnap.targetPage.Value = page;
                    }
                    else
                    {
                        PageChanged(storeManager);
                    }
                }

                // Refreshed on every showing: reward availability, the reward button, and the
                // currency, shown without a count animation because start and end values are
                // equal.
                PanelData.rewardAvailableSelector.CurrentBooleanState = gameManager.CanShowAdvert(AdType.VideoReward);
                PanelData.rewardButton.pressEnabled.Value = true;

                PanelData.currency.SetCountValues(storeManager.Currency, storeManager.Currency);
                PanelData.purchaseEffectSelector.CurrentBooleanState = false;
                Action endOfPlayback = null;
                // Input is blocked until the opening animation reaches its end; the handler
                // removes itself so it runs once.
                var rootInputBlocker = Manager.BlockInput();
                endOfPlayback = () =>
                {
                    rootInputBlocker.Dispose();
                    PanelData.rootAnimate.reachedEndOfPlaybackEvent -= endOfPlayback;
                };
                PanelData.rootAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                PanelData.rootAnimate.reachedEndOfPlaybackEvent += endOfPlayback;
            }

            /// <summary>
            /// Restores the menu banner visibility before closing, since LoadStore hid the banner.
            /// </summary>
            private void BackOut(TemplateGameManager gameManager)
            {
                if (!backingOut)
                {
                    gameManager.HideBannerAdvert(!gameManager.MenuBannerVisible);
                    gameManager.CloseStore();
                    backingOut = true;
                }
            }

            /// <summary>
            /// Blocks input while the panel animates backwards. When it reaches its start, the
            /// block is released and completionAction runs once.
            /// </summary>
            public void Close(Action completionAction)
            {
                Action startOfPlayback = null;
                var rootInputBlocker = Manager.BlockInput();
                startOfPlayback = () =>
                {
                    rootInputBlocker.Dispose();
                    PanelData.rootAnimate.reachedStartOfPlaybackEvent -= startOfPlayback;
                    completionAction?.Invoke();
                };
                PanelData.rootAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
                PanelData.rootAnimate.reachedStartOfPlaybackEvent += startOfPlayback;
            }

            /// <summary>
            /// Runs a three-step sequence with handlers that remove themselves. The effect animates
            /// in; at its end the effect prefab is shown and the button is armed; pressing the
            /// button plays the animation backwards, and at its start the effect hides and the
            /// prefab is unset.
            /// </summary>
            private void ShowPurchaseEffect(TemplateStoreManager storeManager, TemplateStoreManager.Product product)
            {
                PanelData.purchaseEffectSelector.CurrentBooleanState = true;
                PanelData.purchaseEffectAnimation.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                PanelData.purchaseEffectImage.sprite.Value = product.Icon;
                PanelData.puchaseEffectProductText.text.Value = product.Name;
                Action animationEnd = null;
                Action animationStart = null;
                animationEnd = () =>
                {
                    Action buttonPressed = null;
                    buttonPressed = () =>
                    {
                        PanelData.purchaseEffectAnimation.AnimateState = UiDataStorageNodeAnimate.State.Backward;
                        PanelData.purchaseEffectAnimation.reachedStartOfPlaybackEvent += animationStart;
                        PanelData.purchaseEffectButton.pressedAction -= buttonPressed;
                    };
                    PanelData.purchaseEffectButton.pressedAction += buttonPressed;
                    PanelData.purchaseEffectPrefab.prefab.Value = storeManager.GetPurchaseEffectObject(product.Class);
                    PanelData.purchaseEffectAnimation.reachedEndOfPlaybackEvent -= animationEnd;
                };
                animationStart = () =>
                {
                    PanelData.purchaseEffectSelector.CurrentBooleanState = false;
                    PanelData.purchaseEffectAnimation.reachedStartOfPlaybackEvent -= animationStart;
                    PanelData.purchaseEffectPrefab.prefab.Unset();
                };
                PanelData.purchaseEffectAnimation.reachedEndOfPlaybackEvent += animationEnd;
            }

            /// <summary>
            /// Roulette over purchaseProductList, which must not be empty. It starts on a random
            /// product; with more than one product it hops for 4 real seconds. Each hop moves 1 to
            /// listCount-1 places, so the highlight always changes, and the time between hops grows
            /// by 0.075 s per second, from 0.075 s to about 0.375 s. After a 1 s pause it buys the
            /// last highlighted product.
            /// </summary>
            private IEnumerator ChooseProduct(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass, Action<TemplateStoreManager.Product> onComplete)
            {
                var listCount = purchaseProductList.Count;
                var currentIndex = Random.Range(0, listCount);
                var timer = 0.0f;
                var cycleTimer = 0f;
                var cycleDuration = 0.075f;
                productCellMap[purchaseProductList[currentIndex]].StateSelector.CurrentState = StoreProductState.Highlighted;
                if (listCount > 1)
                {
                    do
                    {
                        cycleTimer += Time.unscaledDeltaTime;
                        if (cycleTimer > cycleDuration)
                        {
                            productCellMap[purchaseProductList[currentIndex]].StateSelector.CurrentState = StoreProductState.Unpurchased;
                            currentIndex += Random.Range(1, listCount);
                            currentIndex %= listCount;
                            productCellMap[purchaseProductList[currentIndex]].StateSelector.CurrentState = StoreProductState.Highlighted;
                            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Light);
                            cycleTimer -= cycleDuration;
                        }

                        cycleDuration += 0.075f * Time.unscaledDeltaTime;
                        timer += Time.unscaledDeltaTime;
                        yield return null;
                    } while (timer < 4.0f);
                }

                yield return new WaitForSecondsRealtime(1.0f);
                onComplete(purchaseProductList[currentIndex]);
            }

            /// <summary>
            /// Shows the preview icon while the product is unpurchased and has one, otherwise the
            /// real icon.
            /// </summary>
            private Sprite GetProductIcon(TemplateStoreManager.Product product)
            {
                return product.Purchased || product.PreviewIcon == null ? product.Icon : product.PreviewIcon;
            }

            /// <summary>
            /// Unpurchased products without a preview use the configured unpurchased material, when
            /// one is assigned.
            /// </summary>
            private void SetProductMaterial(UiDataStorageNodeImage image, TemplateStoreManager.Product product)
            {
                if (!product.Purchased && product.PreviewIcon == null && PanelData.unpurchasedProductMaterial.Assigned)
                {
                    image.material.Value = PanelData.unpurchasedProductMaterial.AssignedValue;
                }
                else
                {
                    image.material.Unset();
                }
            }

            /// <summary>
            /// Purchased products show Selected or Purchased, the per-product pick shows
            /// Highlighted, and everything else shows Unpurchased.
            /// </summary>
            private StoreProductState GetProductState(TemplateStoreManager storeManager, TemplateStoreManager.Product product)
            {
                if (product.Purchased)
                {
                    return product.Selected ? StoreProductState.Selected : StoreProductState.Purchased;
                }
                if (storeManager.ProductClassHasIndividualCost(product.Class) && product == purchaseProduct)
                {
                    return StoreProductState.Highlighted;
                }
                return StoreProductState.Unpurchased;
            }

            private void RefreshProductState(TemplateStoreManager storeManager)
            {
                RefreshProductState(storeManager, CurrentProductClass);
            }

            /// <summary>
            /// Updates every cell of the class across all of its pages.
            /// </summary>
            private void RefreshProductState(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass)
            {
                foreach (var product in storeManager.ProductMap[productClass])
                {
                    var productCell = productCellMap[product];
                    productCell.StateSelector.CurrentState = GetProductState(storeManager, product);
                }
            }

            /// <summary>
            /// Clones a cell into the page's grid and fills it in. Per-product classes show the
            /// price after the currency symbol placeholder, with the name as header; other classes
            /// show only the name. Adding the same product twice throws, because productCellMap.Add
            /// rejects duplicate keys.
            /// </summary>
            private void AddProduct(TemplateStoreManager storeManager, int page, TemplateStoreManager.Product product)
            {
                var prototype = gridList[page];
                var cell = Manager.CloneListElement<UiDataStorageNodeCell>(this, prototype);
                var image = cell.FindNode<UiDataStorageNodeImage>(PanelData.productIcon);
                var footerText = cell.FindNode<UiDataStorageNodeText>(PanelData.productFooter);
                var headerText = cell.FindNode<UiDataStorageNodeText>(PanelData.productHeader);
                var headerSelector = cell.FindNode<UiDataStorageNodeSelectorToggle>(PanelData.productHeaderSelector);
                var stateSelector = cell.FindNode<UiDataStorageNodeSelectorStoreProductState>(PanelData.productState);
                var button = cell.FindNode<UiDataStorageNodeButton>(PanelData.productButton);
                var transform = cell.FindNode<UiDataStorageNodeTransform>(PanelData.productTransform);

                if (storeManager.ProductClassHasIndividualCost(product.Class))
                {
                    footerText.text.Value = "{currency_symbol}" + product.IndividualCost;
                    headerText.text.Value = product.Name;
                    headerSelector.CurrentBooleanState = true;
                }
                else
                {
                    footerText.text.Value = product.Name;
                    headerSelector.CurrentBooleanState = false;
                }
                image.sprite.Value = GetProductIcon(product);
                SetProductMaterial(image, product);
                stateSelector.CurrentState = GetProductState(storeManager, product);

                // Pressing a purchased product selects it, and pressing an unpurchased per-product
                // item makes it the purchase target. Already selected products and unpurchased
                // items of class-priced classes do nothing.
                button.pressedAction += () =>
                {
                    if (!product.Selected)
                    {
                        if (product.Purchased)
                        {
                            product.Selected = true;
                            RefreshProductState(storeManager);
                            modified = true;
                        }
                        else if (storeManager.ProductClassHasIndividualCost(product.Class))
                        {
                            purchaseProduct = product;
                            RefreshProductState(storeManager);
                            EnablePurchaseButton(IsPurchaseAvailable(storeManager), true);
                            PanelData.productSelectSelector.CurrentBooleanState = false;
                        }
                    }
                };

                productCellMap.Add(product, new ProductCell(stateSelector, transform, image));
                if (!pageProductMap.ContainsKey(page))
                {
                    pageProductMap.Add(page, new List<TemplateStoreManager.Product>());
                }
                pageProductMap[page].Add(product);
            }
        }

        #endregion

        #region TipsView

        private TipsPanel tipsPanel;

        /// <summary>
        /// Loads asynchronously; tipsPanel stays null until the completion action runs.
        /// </summary>
        private void LoadTips(AssetManager.IHandle parentHandle)
        {
            DefaultAsynchronousOperation<TipsPanel> operation = new DefaultAsynchronousOperation<TipsPanel>();
            operation.completionAction += (panel) => tipsPanel = panel;
            UiManager.Load("uiscene_tips", this, operation, parentHandle, () => { }, false);
        }

        /// <summary>
        /// Needs tipsPanel to be loaded; the strings are localisation keys for three title and
        /// description pairs.
        /// </summary>
        private void ShowStreakTips()
        {
            var tips = new List<Tip>();
            tips.Add(new Tip("loc_template_tip_title_0", "loc_template_tip_description_0"));
            tips.Add(new Tip("loc_template_tip_title_1", "loc_template_tip_description_1"));
            tips.Add(new Tip("loc_template_tip_title_2", "loc_template_tip_description_2"));
            tipsPanel.SetTipList(tips);
        }

        private class Tip
        {
            public readonly string Title;
            public readonly string Body;

            public Tip(string titleText, string bodyText)
            {
                Title = titleText;
                Body = bodyText;
            }
        }

        /// <summary>
        /// Paged tips overlay. SetTipList shows the first tip, each tap advances one tip, and a tap
        /// on the last tip clears the list and hides the panel.
        /// </summary>
        private class TipsPanel : TemplateUiManager.Panel
        {
            private readonly UiDataPanelTips PanelData;

            private List<Tip> list;
            private bool disabled;

            private int tipIndex;

            private int Count => list.Count;

            /// <summary>
            /// Setting the index also updates the 1-based page number, the title, the body and
            /// whether the title shows; the value must lie within the list.
            /// </summary>
            private int Index
            {
                get => tipIndex;
                set
                {
                    tipIndex = value;
                    var tip = list[tipIndex];
                    PanelData.pageNumber.SetNumber(tipIndex + 1);
                    PanelData.titleText.text.Value = tip.Title;
                    PanelData.titleSelector.CurrentBooleanState = !string.IsNullOrEmpty(tip.Title);
                    PanelData.bodyText.text.Value = tip.Body;
                }
            }

            public TipsPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelTips>();
            }

            public bool Enabled
            {
                set
                {
                    PanelData.rootCanvas.disabled.Value = !value;
                    PanelData.rootCanvasGroup.interactable.Value = value;
                }
            }

            public override void OnClose(bool recycle)
            {
            }

            public override void Setup(bool recycled, TemplateGameManager gameManager)
            {
                Enabled = false;
                PanelData.tapButton.pressedAction += () =>
                {
                    if (Index < Count - 1)
                    {
                        Index++;
                    }
                    else
                    {
                        ClearTipList();
                    }
                };
            }

            public void ClearTipList()
            {
                list = null;
                Enabled = false;
            }

            /// <summary>
            /// Rejects null or empty lists; the page counter shows only when there is more than one
            /// tip.
            /// </summary>
            public void SetTipList(List<Tip> tipList)
            {
                if (tipList == null || tipList.Count == 0)
                {
                    throw new ArgumentException("Invalid tip list");
                }

                list = tipList;
                Index = 0;
                PanelData.pageCount.SetNumber(list.Count);
                PanelData.pageSelector.CurrentBooleanState = list.Count > 1;
                Enabled = true;
            }
        }

        #endregion

        /// <summary>
        /// Stages with their own banner setting; SetBannerPosition maps each one to a position.
        /// </summary>
        private enum BannerState
        {
            Launch,
            Menu,
            Game,
            Continue
        }

        /// <summary>
        /// None is used for the interstitial blocker, which is not a menu.
        /// </summary>
        public enum MenuState
        {
            FirstLaunch,
            Launch,
            NewRecord,
            NoRecord,
            LevelComplete,
            None
        }

        /// <summary>
        /// Bit flags combined into the continue panel's button state; StopGame clears Skip and
        /// Continue when no rewarded advert can be shown.
        /// </summary>
        [Flags]
        public enum ContinueButton
        {
            Skip = 1 << 0,
            Continue = 1 << 1,
            Share = 1 << 2,
            SkipIap = 1 << 3,
            ContinueTop = 1 << 4,
        }

        /// <summary>
        /// Bits that SetupSettings sets in the settings availability selector.
        /// </summary>
        [Flags]
        public enum SettingsAvailability
        {
            Sound = 1 << 0,
            Haptic = 1 << 1,
            Name = 1 << 2,
            Restore = 1 << 3,
            Music = 1 << 4,
            Gdpr = 1 << 5
        }

        /// <summary>
        /// Promo video mode: Active while recording, Failed after a failed round until the Continue
        /// option is used.
        /// </summary>
        public enum DebugVideoMode
        {
            Inactive,
            Active,
            Failed
        }

        public enum InterstitialPlacement
        {
            BeforeGame,
            AfterGame,
            BeforeAndAfterGame
        }

        /// <summary>
        /// Reason passed to StartGame. Continuation skips the game counting and interstitial logic
        /// in HandleStartGame.
        /// </summary>
        public enum StartGameReason
        {
            NewGame,
            Continuation,
            Skip,
            LevelComplete
        }

        public enum SkipType
        {
            Default,
            Iap
        }

        public enum ContinueLayout
        {
            Layout01,
            Layout02
        }

        public enum StopGameReason
        {
            Failed,
            LevelComplete
        }

        /// <summary>
        /// Round lifecycle: Reset between rounds, Started during play, Stopped while the continue
        /// decision is pending.
        /// </summary>
        protected enum State
        {
            Reset,
            Started,
            Stopped
        }

        public enum StoreProductState
        {
            Unpurchased,
            Highlighted,
            Purchased,
            Selected
        }
    }
}
