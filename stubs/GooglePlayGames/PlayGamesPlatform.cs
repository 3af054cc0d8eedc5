// Stand-in for the Google Play Games plugin's (0.9.x) PlayGamesPlatform, plain: sign-in succeeds as a local player; achievements and leaderboard scores are kept in memory; RealTime is a loopback room.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;

        /// <summary>Stand-in extra: achievement id to the best progress reported (0..100).</summary>
        public readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        /// <summary>Stand-in extra: leaderboard id to user id to the best score reported.</summary>
        public readonly Dictionary<string, Dictionary<string, long>> leaderboardScores = new Dictionary<string, Dictionary<string, long>>();
        /// <summary>Stand-in extra: the UIs shown, oldest first ("achievements", "leaderboards", "leaderboard &lt;id&gt;").</summary>
        public readonly List<string> shownUIs = new List<string>();

        public static bool DebugLogEnabled
        {
            get { return Logger.DebugLogEnabled; }
            set { Logger.DebugLogEnabled = value; }
        }

        /// <summary>Made with the default configuration when used before InitializeInstance.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
                }
                return instance;
            }
        }

        public PlayGamesLocalUser localUser { get; private set; }

        public LoopbackRealTimeClient RealTime { get; private set; }

        ILocalUser ISocialPlatform.localUser
        {
            get { return localUser; }
        }

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            localUser = new PlayGamesLocalUser();
            RealTime = new LoopbackRealTimeClient(PlayGamesLocalUser.LocalPlayerId, PlayGamesLocalUser.LocalPlayerName, configuration.InvitationDelegate);
        }

        /// <summary>A new platform with this configuration (its invitation delegate goes to RealTime).</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>Stand-in extra: whether the player accepts the sign-in (a test sets false: the player cancels it and it fails).</summary>
        public static bool playerSignsIn = true;

        public void Authenticate(Action<bool> callback)
        {
            localUser.authenticated = playerSignsIn;
            Logger.d(playerSignsIn ? "signed in as " + localUser.id : "sign-in cancelled");
            callback(playerSignsIn);
        }

        public bool IsAuthenticated()
        {
            return localUser.authenticated;
        }

        public void SignOut()
        {
            localUser.authenticated = false;
            Logger.d("signed out");
        }

        public string GetUserId()
        {
            return localUser.id;
        }

        public string GetUserDisplayName()
        {
            return localUser.userName;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (IsAuthenticated())
            {
                double old;
                achievementProgress.TryGetValue(achievementID, out old);
                achievementProgress[achievementID] = Math.Max(old, progress);
            }
            callback(IsAuthenticated());
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (IsAuthenticated())
            {
                Dictionary<string, long> scores;
                if (!leaderboardScores.TryGetValue(board, out scores))
                {
                    scores = new Dictionary<string, long>();
                    leaderboardScores[board] = scores;
                }
                long old;
                scores[localUser.id] = scores.TryGetValue(localUser.id, out old) ? Math.Max(old, score) : score;
            }
            callback(IsAuthenticated());
        }

        /// <summary>The kept scores, best first with ranks from 1; PlayerCentered puts the player in the middle of the rows.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            List<KeyValuePair<string, long>> rows = new List<KeyValuePair<string, long>>();
            Dictionary<string, long> scores;
            if (leaderboardScores.TryGetValue(leaderboardId, out scores))
            {
                rows.AddRange(scores);
            }
            rows.Sort((a, b) => b.Value.CompareTo(a.Value));
            int first = 0;
            if (start == LeaderboardStart.PlayerCentered)
            {
                first = Math.Max(0, Math.Min(rows.FindIndex(r => r.Key == localUser.id) - rowCount / 2, rows.Count - rowCount));
            }
            List<IScore> result = new List<IScore>();
            for (int i = first; i < rows.Count && i < first + rowCount; i++)
            {
                result.Add(new PlayGamesScore(leaderboardId, rows[i].Key, rows[i].Value, i + 1));
            }
            callback(new LeaderboardScoreData(IsAuthenticated(), result.ToArray()));
        }

        /// <summary>The local player's profile for its id; any other id is a player named by its id.</summary>
        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            List<IUserProfile> profiles = new List<IUserProfile>();
            foreach (string id in userIds)
            {
                profiles.Add(id == localUser.id ? localUser : new PlayGamesUserProfile(id, id));
            }
            callback(profiles.ToArray());
        }

        public void ShowAchievementsUI()
        {
            shownUIs.Add("achievements");
        }

        public void ShowLeaderboardUI()
        {
            shownUIs.Add("leaderboards");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            shownUIs.Add("leaderboard " + leaderboardId);
        }
    }
}
