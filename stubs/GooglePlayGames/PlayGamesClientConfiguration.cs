// Stand-in for the Google Play Games plugin's (0.9.x) BasicApi: client configuration and leaderboard query types, plain.
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    public struct PlayGamesClientConfiguration
    {
        public InvitationReceivedDelegate InvitationDelegate { get; private set; }

        public class Builder
        {
            private InvitationReceivedDelegate invitationDelegate;

            public Builder WithInvitationDelegate(InvitationReceivedDelegate invitationDelegate)
            {
                this.invitationDelegate = invitationDelegate;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                // Without WithInvitationDelegate, InvitationDelegate is null in this stub, whereas
                // the plugin's Builder starts from an empty delegate.
                return new PlayGamesClientConfiguration { InvitationDelegate = invitationDelegate };
            }
        }
    }

    public enum LeaderboardStart
    {
        TopScores,
        PlayerCentered
    }

    public enum LeaderboardCollection
    {
        Public,
        Social
    }

    public enum LeaderboardTimeSpan
    {
        Daily,
        Weekly,
        AllTime
    }

    public class LeaderboardScoreData
    {
        public bool Valid { get; private set; }
        public IScore[] Scores { get; private set; }

        public LeaderboardScoreData(bool valid, IScore[] scores)
        {
            Valid = valid;
            Scores = scores;
        }
    }
}
