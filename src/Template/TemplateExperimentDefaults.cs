/*
 * Serializable bundle of default tuning values for adverts, rewards, continues, app review and
 * notification thresholds, extra lives, game multipliers and game limits. It also holds a continue
 * layout and nested game-specific defaults. It holds data only. Fields without an initializer
 * start at zero, false or null.
 */
using Game;
using UnityEngine;

namespace Template
{
    [System.Serializable]
    public class TemplateExperimentDefaults
    {
        /// <summary>
        /// This has no initializer, so it starts at 0, while the low percentage starts at 25.
        /// </summary>
        public int rewardScorePercentageHigh;

        public int rewardScorePercentageLow = 25;
        
        public int rewardScoreMinimum = 1;

        public int initialAdvertAfterGameCount = 5;
        
        public int advertAfterGameCount = 5;
        
        public int initialRewardAfterGameCount = 3;
        
        public int rewardAfterGameCount = 3;
        
        /// <summary>
        /// The double fields below without initializers start at 0.
        /// </summary>
        public double advertInterval;

        public double continueCountdownDuration;
        
        public double continueRejectDelay;

        public int appReviewMinimumGamePlays = 20;
        
        public int appReviewMinimumHighScore;
        
        public int appReviewMinimumLevel;
        
        public int notificationMinimumGamePlays = 1;
        
        public int notificationMinimumHighScore;
        
        public int notificationMinimumLevel;
        
        public int initialExtraLifeAtGameCount;
        
        public int extraLifeAtGameCount;

        /// <summary>
        /// The multipliers and the limits further down default to 1 rather than 0.
        /// </summary>
        public double gameMultiplier1 = 1;
        
        public double gameMultiplier2 = 1;
        
        public double gameMultiplier3 = 1;

        public double advertBlockTime;

        public double firstSessionAdvertBlockTime;

        public int gameLimit1 = 1;
        
        public int gameLimit2 = 1;
        
        public int gameLimit3 = 1;
        
        /// <summary>
        /// Both advert switches start enabled.
        /// </summary>
        public bool adsEnabled = true;
        
        public bool adsBannersEnabled = true;

        public TemplateGameManager.ContinueLayout continueLayout;

        public Game.GameExperimentDefaults gameDefaults;
    }
}
