// Stands in for the Google Play Games plugin's GooglePlayGames.BasicApi types that the game and its GPGS classes use.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Unlike the plugin, saved games here work without this call.
            /// </summary>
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
        Weekly = 2
    }

    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1
    }

    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public class LeaderboardScoreData
    {
        public string Id { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }

    public class Achievement
    {
        public bool IsUnlocked { get; internal set; }
    }
}
