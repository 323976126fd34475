// Stands in for the UnityEngine.SocialPlatforms interfaces that the game's social layer wraps (platform,
// local user, user profile, leaderboard, score, achievement) and UserState. Sign-in services are not
// rebuilt: these are contracts only, implemented by whatever platform the game is given.
using System;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Offline = 3 }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IScore { }

    public interface IAchievement { }

    public interface IAchievementDescription { }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        IAchievement CreateAchievement();
        ILeaderboard CreateLeaderboard();
        bool GetLoading(ILeaderboard board);
        void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
        void LoadAchievements(Action<IAchievement[]> callback);
        void LoadFriends(ILocalUser user, Action<bool> callback);
        void LoadScores(ILeaderboard board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
