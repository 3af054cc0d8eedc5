// Stand-in for UnityEngine.SocialPlatforms' interfaces (Unity engine): the members a social platform
// (the Google Play Games stand-in) implements for the game.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }

        string userName { get; }

        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; }

        long value { get; }

        string userID { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);
    }
}
