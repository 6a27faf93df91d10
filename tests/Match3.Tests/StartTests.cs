using System.IO;
using Match3.Player;
using ValviNia.Rooms;
using ValviNia.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashesAndPreloaderLeadToTheMenuRoom()
        {
            Host.Reset(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Scenes.Register();
            SceneManager.LoadScene(0);
            Host.Frame();
            var loaded = false;
            ProjectContext.Instance.Container.Resolve<AppLoaded>().Listen(() => loaded = true);

            Host.Wait(15);

            Assert.True(loaded);
            Assert.Equal("Menu", RoomManager.Current);
        }
    }
}
