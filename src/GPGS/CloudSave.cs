/*
 * Wraps the Play Games saved-game API around a single named file. Each call first opens that file
 * with automatic conflict resolution, then commits, reads or deletes through the opened metadata.
 * Save reports false and Load reports null data whenever a step fails. Delete reports nothing.
 * Data travels as the UTF-8 bytes of the given string.
 */
using System;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace ValviNia.GPGS
{
    /// <summary>
    /// One saved game on the game services holding the encrypted prefs and the play time.
    /// </summary>
    public static class CloudSave
    {
        private const string FILE_NAME = "save";

        public static void Save(double playTime, string data, Action<bool> callback)
        {
            Open((status, game) =>
            {
                // A failed open skips the commit and reports false.
                if (status != SavedGameRequestStatus.Success)
                {
                    callback(false);
                    return;
                }

                var update = new SavedGameMetadataUpdate.Builder()
                    .WithUpdatedPlayedTime(TimeSpan.FromSeconds(playTime))
                    .Build();
                // The played time written here is what UseLongestPlaytime compares when Open
                // settles a conflict.
                PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, update, Encoding.UTF8.GetBytes(data),
                    (commitStatus, committed) => callback(commitStatus == SavedGameRequestStatus.Success));
            });
        }

        /// <summary>
        /// The callback gets the saved play time in seconds and the data, or null data when nothing
        /// could be read.
        /// </summary>
        public static void Load(Action<double, string> callback)
        {
            Open((status, game) =>
            {
                if (status != SavedGameRequestStatus.Success)
                {
                    callback(0, null);
                    return;
                }

                // The play time comes from the opened metadata even if the read fails; only the
                // data becomes null then.
                PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, (readStatus, bytes) =>
                    callback(game.TotalTimePlayed.TotalSeconds,
                        readStatus == SavedGameRequestStatus.Success ? Encoding.UTF8.GetString(bytes) : null));
            });
        }

        public static void Delete()
        {
            Open((status, game) =>
            {
                if (status == SavedGameRequestStatus.Success)
                    PlayGamesPlatform.Instance.SavedGame.Delete(game);
            });
        }

        private static void Open(Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // ReadCacheOrNetwork may serve a cached copy. On a conflict, UseLongestPlaytime keeps
            // the copy whose played time, set by Save from playTime, is larger.
            PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(FILE_NAME,
                DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, callback);
        }
    }
}
