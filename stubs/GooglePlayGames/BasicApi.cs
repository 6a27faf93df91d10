// Stands in for the Google Play Games plugin's GooglePlayGames.BasicApi types that the game and its GPGS classes use.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;

            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }

    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3
    }

    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public class LeaderboardScoreData
    {
        public string Id { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }

    public class Achievement
    {
        public string Id { get; internal set; }
        public bool IsUnlocked { get; internal set; }
        public int CurrentSteps { get; internal set; }
    }
}
