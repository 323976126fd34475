/*
 * Social platform that forwards achievements, leaderboards, scores, users and UI calls to a Unity
 * ISocialPlatform supplied by the subclass. InitialiseSocialPlatform has to run first, because
 * every forwarding member reads the wrapped platform it sets. Loaded users are converted through
 * the subclass's CastLoadedUsers, and QueryPlayerHighScore builds a leaderboard to read the local
 * user's score.
 */
using System;
using UnityEngine.SocialPlatforms;

namespace DallaVo.Social
{
    public abstract class SocialScorePlatform : SocialPlatform
    {
        private ISocialPlatform unityDerivedSocialPlatform;
        
        public ISocialPlatform UnityDerivedSocialPlatform
        {
            get
            {
                return unityDerivedSocialPlatform;
            }
        }
        
        protected abstract ISocialPlatform GetInstanceOfUnityDerivedSocialPlatform();
        /// <summary>
        /// Receives the raw users and the caller's callback, and is responsible for invoking that
        /// callback with the converted profiles.
        /// </summary>
        protected abstract void CastLoadedUsers(IUserProfile[] loadedUsers, Action<IDallaVoUserProfile[]> callback);
        
        protected override void InitialiseSocialPlatform()
        {
            unityDerivedSocialPlatform = GetInstanceOfUnityDerivedSocialPlatform();
        }

        public override void Authenticate(IDallaVoLocalUser user, Action<bool> callback)
        {
            // Throws InvalidCastException for a user that is not a DallaVoScorePlatformLocalUser;
            // the wrapped Unity local user is the one authenticated.
            DallaVoScorePlatformLocalUser dallaVoScorePlatformLocalUser = (DallaVoScorePlatformLocalUser)user;
            UnityDerivedSocialPlatform.Authenticate(dallaVoScorePlatformLocalUser.UnityDerivedLocalUser, callback);
        }

        public override IAchievement CreateAchievement()
        {
            return UnityDerivedSocialPlatform.CreateAchievement();
        }

        public override ILeaderboard CreateLeaderboard()
        {
            return UnityDerivedSocialPlatform.CreateLeaderboard();
        }

        public override bool GetLoading(ILeaderboard board)
        {
            return UnityDerivedSocialPlatform.GetLoading(board);
        }

        public override void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
        {
            UnityDerivedSocialPlatform.LoadAchievementDescriptions(callback);
        }

        public override void LoadAchievements(Action<IAchievement[]> callback)
        {
            UnityDerivedSocialPlatform.LoadAchievements(callback);
        }

        public override void LoadFriends(IDallaVoLocalUser user, Action<bool> callback)
        {
            // Friends are loaded for the wrapped platform's own localUser, whatever user is
            // passed.
            UnityDerivedSocialPlatform.LoadFriends(unityDerivedSocialPlatform.localUser, callback);
        }

        public override void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            UnityDerivedSocialPlatform.LoadScores(board, callback);
        }

        public override void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            UnityDerivedSocialPlatform.LoadScores(leaderboardID, callback);
        }

        public override void LoadUsers(string[] userIDs, Action<IDallaVoUserProfile[]> callback)
        {
            // The raw profiles from the wrapped platform are handed to CastLoadedUsers together
            // with the caller's callback.
            Action<IUserProfile[]> castCallback = (unityDerivedUserProfiles) =>
            {
                CastLoadedUsers(unityDerivedUserProfiles, callback);
            };
            
            UnityDerivedSocialPlatform.LoadUsers(userIDs, castCallback);
        }

        public override void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            UnityDerivedSocialPlatform.ReportProgress(achievementID, progress, callback);
        }

        public override void ReportScore(long score, string board, Action<bool> callback)
        {
            UnityDerivedSocialPlatform.ReportScore(score, board, callback);
        }

        public override void ShowAchievementsUI()
        {
            UnityDerivedSocialPlatform.ShowAchievementsUI();
        }

        public override void ShowLeaderboardUI()
        {
            UnityDerivedSocialPlatform.ShowLeaderboardUI();
        }
        
        /// <summary>
        /// Creates a new leaderboard for the given board id and loads its scores; on success it
        /// passes the leaderboard's local user score to onGetScore, and on failure it calls
        /// onFailed only when one was given.
        /// </summary>
        public void QueryPlayerHighScore(string board, Action<IScore> onGetScore, Action onFailed = null)
        {
            ILeaderboard leaderboard = CreateLeaderboard();
            leaderboard.id = board;
            // The closure captures the leaderboard so the score can be read once loading ends.
            Action<bool> handleCallback = (success) =>
            {
                if (success)
                {
                    onGetScore(leaderboard.localUserScore);
                }
                else if (onFailed != null)
                {
                    onFailed();
                }
            };
            leaderboard.LoadScores(handleCallback);
        }
    }
}
