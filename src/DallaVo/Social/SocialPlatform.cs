using System;
using UnityEngine.SocialPlatforms;

namespace DallaVo.Social
{
    /// <summary>
    /// A sign-in and leaderboard service. The SocialManager makes one of each concrete subclass
    /// through its public parameterless constructor, which runs InitialiseSocialPlatform.
    /// </summary>
    public abstract class SocialPlatform
    {
        protected SocialPlatform()
        {
            InitialiseSocialPlatform();
        }

        /// <summary>
        /// The signed-in (or not yet signed-in) user of this platform, set by the subclass.
        /// </summary>
        public IDallaVoLocalUser LocalUser { get; protected set; }

        /// <summary>
        /// Whether the platform has leaderboards, as every SocialScorePlatform does.
        /// </summary>
        public bool HasScoreImplementation
        {
            get { return this is SocialScorePlatform; }
        }

        protected abstract void InitialiseSocialPlatform();

        public abstract void Authenticate(IDallaVoLocalUser user, Action<bool> callback);

        public abstract IAchievement CreateAchievement();

        public abstract ILeaderboard CreateLeaderboard();

        public abstract bool GetLoading(ILeaderboard board);

        public abstract void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);

        public abstract void LoadAchievements(Action<IAchievement[]> callback);

        public abstract void LoadFriends(IDallaVoLocalUser user, Action<bool> callback);

        public abstract void LoadScores(ILeaderboard board, Action<bool> callback);

        public abstract void LoadScores(string leaderboardID, Action<IScore[]> callback);

        public abstract void LoadUsers(string[] userIDs, Action<IDallaVoUserProfile[]> callback);

        public abstract void ReportProgress(string achievementID, double progress, Action<bool> callback);

        public abstract void ReportScore(long score, string board, Action<bool> callback);

        public abstract void ShowAchievementsUI();

        public abstract void ShowLeaderboardUI();
    }
}
