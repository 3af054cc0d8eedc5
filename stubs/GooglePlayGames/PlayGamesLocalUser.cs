// Stand-in for the Google Play Games plugin's (0.9.x) user profiles and scores, plain: the local player is "local-player" named "Player" once signed in; every profile has a small avatar.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesUserProfile : IUserProfile
    {
        private readonly string userId;
        private readonly string displayName;
        private Texture2D avatar;

        public PlayGamesUserProfile(string userId, string displayName)
        {
            this.userId = userId;
            this.displayName = displayName;
        }

        public virtual string id
        {
            get { return userId; }
        }

        public virtual string userName
        {
            get { return displayName; }
        }

        public virtual Texture2D image
        {
            // In this stub the first read makes a blank 96×96 texture named by the user id and
            // keeps it, while the plugin's profile loads the avatar from its URL in the background
            // and gives null until the load finishes.
            get { return avatar ?? (avatar = new Texture2D(96, 96) { name = userId }); }
        }
    }

    /// <summary>Id, name and avatar are there only while signed in (empty and null before).</summary>
    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        public const string LocalPlayerId = "local-player";
        public const string LocalPlayerName = "Player";

        public PlayGamesLocalUser() : base(LocalPlayerId, LocalPlayerName)
        {
        }

        public bool authenticated { get; internal set; }

        public override string id
        {
            get { return authenticated ? base.id : string.Empty; }
        }

        public override string userName
        {
            get { return authenticated ? base.userName : string.Empty; }
        }

        public override Texture2D image
        {
            get { return authenticated ? base.image : null; }
        }

        public void Authenticate(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback);
        }
    }

    public class PlayGamesScore : IScore
    {
        public string leaderboardID { get; private set; }
        public string userID { get; private set; }
        public long value { get; private set; }
        public int rank { get; private set; }

        public PlayGamesScore(string leaderboardID, string userID, long value, int rank)
        {
            this.leaderboardID = leaderboardID;
            this.userID = userID;
            this.value = value;
            this.rank = rank;
        }
    }
}
