// Stands in for the Google Play Games plugin's saved games (GooglePlayGames.BasicApi.SavedGame): each saved game
// is a file in Application.persistentDataPath, with its played time beside it.
using System;
using System.IO;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success = 1,
        BadInputError = -4
    }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal TimeSpan? PlayedTime;

        public class Builder
        {
            private SavedGameMetadataUpdate _update;

            public Builder WithUpdatedPlayedTime(TimeSpan playedTime)
            {
                _update.PlayedTime = playedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build() => _update;
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);

        void Delete(ISavedGameMetadata metadata);
    }

    internal class SavedGameClient : ISavedGameClient
    {
        private class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public TimeSpan TotalTimePlayed { get; set; }
        }

        /// <summary>
        /// Opening always succeeds and ignores the source and strategy; the plugin's call runs
        /// asynchronously and can fail.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            var ticks = File.ReadAllText(PlayGamesPlatform.DataFile("save-" + filename + ".time"));
            completedCallback(SavedGameRequestStatus.Success, new Metadata
            {
                IsOpen = true,
                Filename = filename,
                TotalTimePlayed = ticks == "" ? TimeSpan.Zero : TimeSpan.FromTicks(long.Parse(ticks))
            });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!metadata.IsOpen)
            {
                callback(SavedGameRequestStatus.BadInputError, metadata);
                return;
            }
            var played = updateForMetadata.PlayedTime ?? metadata.TotalTimePlayed;
            File.WriteAllBytes(PlayGamesPlatform.DataFile("save-" + metadata.Filename), updatedBinaryData);
            File.WriteAllText(PlayGamesPlatform.DataFile("save-" + metadata.Filename + ".time"), played.Ticks.ToString());
            callback(SavedGameRequestStatus.Success, new Metadata {Filename = metadata.Filename, TotalTimePlayed = played});
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!metadata.IsOpen)
                completedCallback(SavedGameRequestStatus.BadInputError, null);
            else
                completedCallback(SavedGameRequestStatus.Success, File.ReadAllBytes(PlayGamesPlatform.DataFile("save-" + metadata.Filename)));
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            File.Delete(PlayGamesPlatform.DataFile("save-" + metadata.Filename));
            File.Delete(PlayGamesPlatform.DataFile("save-" + metadata.Filename + ".time"));
        }
    }
}
