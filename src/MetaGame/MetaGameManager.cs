/*
 * Runs the meta-game loop around each mini-game, keeping the run's score, start time, pending
 * reward and level-up flag in fields between calls. OnInitialise must run first, since it
 * initialises the tuning and builds the ProfileManager that every mini-game method reads or
 * writes. StartMiniGame resets the run and snapshots upgrade levels, and EndMiniGame updates the
 * profile and turns the score into a pending coin reward. Collect pays that reward, CoinsCollected
 * raises OnLevelUp while a level-up is pending, and LevelUpPanelDismissed clears the flag. Adverts
 * are requested once the advert manager activates, at each mini-game start and after a level-up
 * panel closes.
 */
using System;
using DallaVo.Utilities.Adverts;
using Template;
using UnityEngine;

namespace MetaGame
{
    /// <summary>
    /// Drives the incremental meta-game: owns the tuning and the profile, turns a finished mini-game's
    /// score into a coin reward that the collect dialog pays (doubled after a rewarded advert) and
    /// levels the player up against the target score.
    /// </summary>
    public sealed class MetaGameManager : BaseTemplateGameManager, IMetaGameManager
    {
        #region SerializeFields
        /// <summary>
        /// Initialised with the execution manager in OnInitialise before the ProfileManager is
        /// built from it, so the profile never reads uninitialised tuning.
        /// </summary>
        [SerializeField]
        private Tuning tuning = new Tuning();

        public string rewardedCoinMultiplierPlacementKey = "coin_multiplier";
        #endregion SerializeFields

        #region Private
        private int currentScore;
        /// <summary>
        /// Read from realtimeSinceStartup, which ignores Time.timeScale, so the play time logged in
        /// EndMiniGame counts pauses and slow motion as real seconds.
        /// </summary>
        private float miniGameStartTime;
        private long pendingReward;
        /// <summary>
        /// Set by EndMiniGame when CheckLevelUp succeeds and cleared only in LevelUpPanelDismissed,
        /// so every CoinsCollected call before that raises OnLevelUp again.
        /// </summary>
        private bool levelUpPending;
        #endregion Private

        #region Public Properties
        /// <summary>
        /// The cast throws InvalidCastException unless this manager is acquired by an
        /// IncrementalGameTemplateInitialiser.
        /// </summary>
        public new IncrementalGameTemplateInitialiser Initialiser => (IncrementalGameTemplateInitialiser)base.Initialiser;

        public Tuning Tuning => tuning;

        public ProfileManager ProfileManager { get; private set; }

        /// <summary>
        /// The placement of the next advert.
        /// </summary>
        public string PlacementTag { get; private set; }

        /// <summary>
        /// The reward of the last mini-game, paid by Collect.
        /// </summary>
        public long PendingReward => pendingReward;

        /// <summary>
        /// Raised once the coins of a mini-game that levelled the player up are collected.
        /// </summary>
        public event Action<LevelUpInfo> OnLevelUp;
        #endregion Public Properties

        #region Inherit
        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Tuning first: the ProfileManager constructor receives it and needs it ready.
            tuning.Initialise(Initialiser.ExecutionManager);
            ProfileManager = new ProfileManager(tuning);
        }

        /// <summary>
        /// Activates the adverts once; after the player's consent answer they are requested.
        /// </summary>
        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);

            // Only on the first activation. RequestAllAds is the completion callback, and consent
            // is requested only when a platform is available.
            if (firstActivation && InitialiseAdvertManager(RequestAllAds))
            {
                AdvertManager.RequestConsent();
            }
        }

        public override void OnApplicationQuit()
        {
            // ProfileManager stays null until OnInitialise, so the null check skips saving when
            // quitting before that.
            ProfileManager?.OnApplicationQuit();
            base.OnApplicationQuit();
        }
        #endregion Inherit

        #region IMetaGameManager
        public UpgradeLevels StartMiniGame(float shotRatingNormalised)
        {
            currentScore = 0;
            // Clearing here drops any reward the previous run left uncollected.
            pendingReward = 0;
            miniGameStartTime = Time.realtimeSinceStartup;
            RequestAllAds();
            // A copy of the profile's upgrade levels as they stand now; later purchases do not
            // change it.
            return new UpgradeLevels(ProfileManager);
        }

        public void UpdateCurrentScore(int score)
        {
            currentScore = score;
        }

        public void CollectMiniGameCurrency(long value, CurrencyId currency)
        {
            ProfileManager.AddCurrency(currency, value);
        }

        public void EndMiniGame(int finalScore, int localMultiplier = 1, params LogParameter[] parameters)
        {
            currentScore = finalScore;
            ProfileManager.TotalPlays += 1;
            if (finalScore > ProfileManager.BestScore)
            {
                ProfileManager.BestScore = finalScore;
            }

            // A LevelCurrencyBonus of 25 gives a factor of 1.25.
            float currencyBonus = 1f + ProfileManager.LevelCurrencyBonus / 100f;
            // Truncated to long before the local multiplier is applied. For example, score 201,
            // rate 0.5 and factor 1.25 give 125.625, which becomes 125, and a local multiplier of
            // 2 makes 250.
            pendingReward = (long)(finalScore * tuning[Key.ScoreBaseConversionRate] * currencyBonus) * localMultiplier;

            // Logged before the level check, so it reports the level the run was played at.
            AnalyticsManager.LogIncrementalGameCompleted(GetPlayerLevel(), finalScore, GetHighScore(), Time.realtimeSinceStartup - miniGameStartTime, pendingReward, parameters);

            if (ProfileManager.CheckLevelUp(finalScore))
            {
                levelUpPending = true;
                AnalyticsManager.LogIncrementalLevelUp(GetPlayerLevel());
            }
        }

        public string GetRatingString(float rating)
        {
            // A rating of 0.456 gives "46%". Values outside 0 to 1 are clamped first, so 1.7 shows
            // "100%".
            return Mathf.RoundToInt(Mathf.Clamp01(rating) * 100f) + "%";
        }

        public int GetHighScore() => ProfileManager.BestScore;

        public int GetPlayerLevel() => ProfileManager.CurrentLevel;

        public int GetTotalPlays() => ProfileManager.TotalPlays;

        public float GetTargetScore() => ProfileManager.TargetScore;
        #endregion IMetaGameManager

        #region Collect
        /// <summary>
        /// Pays the pending reward, multiplied by the tuning's reward multiplier after a rewarded advert.
        /// </summary>
        public void Collect(bool rewardMultiplied)
        {
            // A pending reward of 250 with a multiplier of 2 pays 500, and fractional results are
            // truncated. The reset below makes a second Collect pay nothing.
            long reward = rewardMultiplied ? (long)(pendingReward * tuning[Key.CurrencyRewardMultiplier]) : pendingReward;
            ProfileManager.AddCurrency(CurrencyId.Coins, reward);
            pendingReward = 0;
        }

        public void CoinsCollected()
        {
            if (levelUpPending)
            {
                int level = ProfileManager.CurrentLevel;
                // Level and bonuses are read from the profile when the event is raised, so they
                // already include the level-up.
                OnLevelUp?.Invoke(new LevelUpInfo
                {
                    level = level,
                    upgrade0PercentIncrement = (int)tuning[Key.LevelUpUpgrade0PercentIncrement],
                    currencyPercentIncrement = (int)tuning[Key.LevelUpCurrencyPercentIncrement],
                    currentUpgrade0Bonus = ProfileManager.LevelUpgradeBonus,
                    currentCurrencyBonus = ProfileManager.LevelCurrencyBonus,
                });
            }
        }

        public void LevelUpPanelDismissed()
        {
            levelUpPending = false;
            RequestAllAds();
        }
        #endregion Collect

        #region Adverts
        public void placementTagForAd(string placement)
        {
            PlacementTag = placement;
        }

        public void RequestAllAds()
        {
            foreach (AdType adType in new[] { AdType.Interstitial, AdType.VideoReward })
            {
                // The lambdas capture the foreach variable, which C# creates anew on each pass, so
                // each callback logs its own advert type. A request counts as logged only when
                // RequestAdvert returns true.
                if (!AdsDisabledMode && AdvertManager.RequestAdvert(adType, () => AnalyticsManager.LogAdvertLoaded(adType), message => AnalyticsManager.LogAdvertRequestFailed(adType, message)))
                {
                    AnalyticsManager.LogAdvertRequested(adType);
                }
            }
        }
        #endregion Adverts
    }
}
