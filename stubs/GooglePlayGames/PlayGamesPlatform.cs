// Stands in for the Google Play Games plugin's PlayGamesPlatform: sign-in succeeds as one local player;
// reported scores and achievements are kept in files in Application.persistentDataPath and scores come back
// ranked; saved games are files there; the Show*UI calls print.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private const string LocalUserId = "local";
        private const string LocalUserName = "Player";

        private bool _authenticated;

        static PlayGamesPlatform()
        {
            Host.Resetting += () => Instance = null;
        }

        public static PlayGamesPlatform Instance { get; private set; }

        public static bool DebugLogEnabled { get; set; }

        public ISavedGameClient SavedGame { get; } = new SavedGameClient();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate() => Instance ?? (Instance = new PlayGamesPlatform());

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in always succeeds at once here; the plugin's sign-in runs asynchronously and
            // can fail.
            _authenticated = true;
            callback(true);
        }

        public bool IsAuthenticated() => _authenticated;

        public string GetUserId() => LocalUserId;

        public void LoadUsers(string[] userIds, Action<IUserProfile[]> callback)
        {
            callback(userIds.Select(id => (IUserProfile) new PlayGamesUserProfile(id, id == LocalUserId ? LocalUserName : id)).ToArray());
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            Debug.Log("GPGS achievements unlocked: " + string.Join(", ", Unlocked()));
            callback?.Invoke(UIStatus.Valid);
        }

        public void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span, Action<UIStatus> callback)
        {
            Debug.Log("GPGS leaderboard " + leaderboardId + ": " + string.Join(", ", Ranked(leaderboardId).Select(x => x.rank + ". " + x.value)));
            callback?.Invoke(UIStatus.Valid);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            // Every report adds a row, so one player can hold several ranks; Play Games keeps only
            // a player's best score per leaderboard.
            File.AppendAllText(DataFile("scores"), board + "\t" + LocalUserId + "\t" + score + "\n");
            callback?.Invoke(true);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // Time span and collection are ignored; every stored score counts.
            var ranked = Ranked(leaderboardId);
            var player = ranked.FirstOrDefault(x => x.userID == LocalUserId);
            var from = start == LeaderboardStart.PlayerCentered && player != null ? Math.Max(0, player.rank - 1 - rowCount / 2) : 0;
            callback(new LeaderboardScoreData
            {
                Id = leaderboardId,
                PlayerScore = player,
                Scores = ranked.Skip(from).Take(rowCount).ToArray<IScore>()
            });
        }

        /// <summary>A progress of 100 or more unlocks the achievement.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (progress >= 100 && !Unlocked().Contains(achievementID))
                File.AppendAllText(DataFile("achievements"), achievementID + "\n");
            callback?.Invoke(true);
        }

        public Achievement GetAchievement(string achievementId) =>
            new Achievement {IsUnlocked = Unlocked().Contains(achievementId)};

        internal static string DataFile(string name)
        {
            var path = Path.Combine(Application.persistentDataPath, "gpgs-" + name);
            if (!File.Exists(path))
                File.WriteAllText(path, "");
            return path;
        }

        private static List<PlayGamesScore> Ranked(string leaderboardId) =>
            File.ReadAllLines(DataFile("scores")).Select(x => x.Split('\t')).Where(x => x[0] == leaderboardId)
                .OrderByDescending(x => long.Parse(x[2]))
                .Select((x, i) => new PlayGamesScore(x[1], long.Parse(x[2]), i + 1)).ToList();

        private static string[] Unlocked() => File.ReadAllLines(DataFile("achievements"));
    }

    internal class PlayGamesUserProfile : IUserProfile
    {
        public PlayGamesUserProfile(string id, string userName)
        {
            this.id = id;
            this.userName = userName;
        }

        public string id { get; }
        public string userName { get; }
    }

    internal class PlayGamesScore : IScore
    {
        public PlayGamesScore(string userID, long value, int rank)
        {
            this.userID = userID;
            this.value = value;
            this.rank = rank;
        }

        public string userID { get; }
        public long value { get; }
        public int rank { get; }
    }
}
