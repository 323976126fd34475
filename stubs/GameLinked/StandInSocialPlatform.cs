// Stands in for a sign-in and leaderboard service (such as Google Play Games or Game Center) behind the
// game's SocialScorePlatform: nobody signs in (Authenticate answers false, the local user has no
// friends); scores reported here are kept in memory per board, and a board's local user score is the
// highest one reported. Compiled with the game assembly, where SocialManager finds its platforms.
using System;
using System.Collections.Generic;
using DallaVo.Social;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class StandInSocialPlatform : SocialScorePlatform
{
    protected override void InitialiseSocialPlatform()
    {
        base.InitialiseSocialPlatform();
        LocalUser = new StandInLocalUser(this, (ILocalUser)UnityDerivedSocialPlatform.localUser);
    }

    protected override ISocialPlatform GetInstanceOfUnityDerivedSocialPlatform() { return new Platform(); }

    protected override void CastLoadedUsers(IUserProfile[] loadedUsers, Action<IDallaVoUserProfile[]> callback)
    {
        callback(Array.ConvertAll(loadedUsers, u => (IDallaVoUserProfile)new StandInUserProfile(this, u)));
    }

    public class StandInUserProfile : DallaVoScorePlatformUserProfile
    {
        public StandInUserProfile(SocialPlatform platform, IUserProfile profile) : base(platform, profile) { }
        public override void Invite() { }
    }

    public class StandInLocalUser : DallaVoScorePlatformLocalUser
    {
        public StandInLocalUser(SocialPlatform platform, ILocalUser user) : base(platform, user, user) { }
        public override void Invite() { }
        protected override IDallaVoUserProfile[] CastAndGetFriends(IUserProfile[] profiles)
        {
            return Array.ConvertAll(profiles, p => (IDallaVoUserProfile)new StandInUserProfile(socialPlatform, p));
        }
    }

    /// <summary>A reported score.</summary>
    public class Score : IScore
    {
        public long value;
    }

    class User : ILocalUser
    {
        public string userName { get { return "Player"; } }
        public string id { get { return "0"; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback(false); }
        public void LoadFriends(Action<bool> callback) { callback(false); }
    }

    class Board : ILeaderboard
    {
        public Platform platform;
        public string id { get; set; }
        public IScore localUserScore { get; private set; }
        public void LoadScores(Action<bool> callback)
        {
            localUserScore = platform.Best(id);
            callback(localUserScore != null);
        }
    }

    class Platform : ISocialPlatform
    {
        readonly Dictionary<string, List<Score>> scores = new Dictionary<string, List<Score>>();
        readonly User user = new User();

        public Score Best(string board)
        {
            Score best = null;
            if (scores.TryGetValue(board ?? "", out var list))
                foreach (var s in list) if (best == null || s.value > best.value) best = s;
            return best;
        }

        public ILocalUser localUser { get { return user; } }
        public void Authenticate(ILocalUser u, Action<bool> callback) { callback(false); }
        /// <summary>
        /// No achievement object is made here, so callers get null, unlike Unity's own social
        /// platforms, which return a new achievement.
        /// </summary>
        public IAchievement CreateAchievement() { return null; }
        public ILeaderboard CreateLeaderboard() { return new Board { platform = this }; }
        public bool GetLoading(ILeaderboard board) { return false; }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback(new IAchievementDescription[0]); }
        public void LoadAchievements(Action<IAchievement[]> callback) { callback(new IAchievement[0]); }
        public void LoadFriends(ILocalUser u, Action<bool> callback) { callback(false); }
        public void LoadScores(ILeaderboard board, Action<bool> callback) { board.LoadScores(callback); }
        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            callback(scores.TryGetValue(leaderboardID ?? "", out var list) ? list.ToArray() : new IScore[0]);
        }
        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            // Only the one local user, whose id is "0", can be found; any other id asked for is
            // left out of the answer.
            callback(Array.FindAll(new IUserProfile[] { user }, u => Array.IndexOf(userIDs, u.id) >= 0));
        }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback(false); }
        /// <summary>
        /// The score is kept whether or not anyone is signed in, and the callback always answers
        /// true, whereas real leaderboard services need an authenticated user.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!scores.TryGetValue(board ?? "", out var list)) scores[board ?? ""] = list = new List<Score>();
            list.Add(new Score { value = score });
            callback(true);
        }
        /// <summary>
        /// Nothing opens here, where a real platform shows its achievements or leaderboard screen.
        /// </summary>
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
