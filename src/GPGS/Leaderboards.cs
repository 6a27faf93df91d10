/*
 * Maps game modes to leaderboard ids and loads public weekly score rows. Its Watcher reports the
 * score of each finished game while the player is signed in. After a successful report, Watcher
 * loads the single player-centred row, and a rank of 1 raises BecameLeader with that id. Watcher
 * subscribes to GameOver in Initialize and unsubscribes in Dispose, so both calls are needed.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using ValviNia.Game;
using ValviNia.Game.Counters;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.GPGS
{
    /// <summary>
    /// A leaderboard per game mode on the game services.
    /// </summary>
    public static class Leaderboards
    {
        public enum Type
        {
            Classic,
            TimeTrial
        }

        /// <summary>
        /// Raised with the leaderboard id when a reported score puts the player first.
        /// </summary>
        public static event Action<string> BecameLeader;

        /// <summary>
        /// Any value outside the two members gives an empty string.
        /// </summary>
        public static string Convert(Type type)
        {
            switch (type)
            {
                case Type.Classic:
                    return "LEADERBOARD_ID_CLASSIC";
                case Type.TimeTrial:
                    return "LEADERBOARD_ID_TIME_TRIAL";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Always reads the public collection over the weekly span, so ranks are weekly ranks.
        /// </summary>
        public static void GetRows(string id, LeaderboardStart start, int rowCount, Action<LeaderboardScoreData> callback)
        {
            PlayGamesPlatform.Instance.LoadScores(id, start, rowCount, LeaderboardCollection.Public,
                LeaderboardTimeSpan.Weekly, callback);
        }

        /// <summary>
        /// Reports the score of each finished game to the leaderboard of its mode.
        /// </summary>
        public class Watcher : IInitializable, IDisposable
        {
            private readonly GameOver _gameOver;
            private readonly ScoresCounter _scores;

            public Watcher(GameOver gameOver, ScoresCounter scores)
            {
                _gameOver = gameOver;
                _scores = scores;
            }

            public void Initialize()
            {
                _gameOver.Listen(OnGameOver);
            }

            public void Dispose()
            {
                _gameOver.Unlisten(OnGameOver);
            }

            private void OnGameOver()
            {
                if (!Services.Auth)
                    return;

                // Every mode other than Classic reports to the time-trial board.
                var id = Convert(GameParameters.Mode == GameMode.Classic ? Type.Classic : Type.TimeTrial);
                // The score amount is cast to long; a failed report ends the chain with no further
                // call.
                PlayGamesPlatform.Instance.ReportScore((long) _scores.Amount, id, success =>
                {
                    if (!success)
                        return;

                    // PlayerCentered with one row fetches just the player's own entry, whose rank
                    // shows whether they lead.
                    GetRows(id, LeaderboardStart.PlayerCentered, 1, data =>
                    {
                        // Null data, a missing player score or no subscriber leads to nothing
                        // being raised.
                        if (data != null && data.PlayerScore != null && data.PlayerScore.rank == 1 && BecameLeader != null)
                            BecameLeader(id);
                    });
                });
            }
        }
    }
}
