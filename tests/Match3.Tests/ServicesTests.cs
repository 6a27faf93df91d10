using System.IO;
using Match3.Player;
using Mitaro.Obscuring;
using UnityEngine;
using UnityEngine.SceneManagement;
using ValviNia;
using Xunit;

namespace Match3.Tests
{
    public class ServicesTests
    {
        const string SaveKey = "a===@c34";

        [Fact]
        public void EarningsAreFlushedEncryptedMirroredToTheCloudAndComeBackOnANewInstall()
        {
            Game.Start();
            var cloud = Path.Combine(Game.Folder, "gpgs-save-save");
            Resource.AddModel(Resource.Type.Coins, 100);
            Host.Wait(2);
            var saved = PlayerPrefs.GetString(SaveKey);
            Assert.Equal(saved, File.ReadAllText(cloud));
            Resource.AddModel(Resource.Type.Pin, 4);
            Host.Pause();
            Assert.NotEqual(saved, PlayerPrefs.GetString(SaveKey));
            Assert.DoesNotContain("oins", PlayerPrefs.GetString(SaveKey));

            Game.Restart();
            Assert.Equal(600, Resource.Get(Resource.Type.Coins));

            // A new install: the prefs are gone, the signed-in player's cloud copy is not.
            File.Delete(Path.Combine(Game.Folder, "PlayerPrefs.txt"));
            Host.Reset(Game.Folder);
            CryptedPrefs.DeleteAll();
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.Wait(15);
            Assert.Equal(600, Resource.Get(Resource.Type.Coins));
        }
    }
}
