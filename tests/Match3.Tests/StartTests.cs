using ValviNia.Rooms;
using ValviNia.Signals;
using UnityEngine;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    public class StartTests
    {
        [Fact]
        public void SplashesAndPreloaderLeadToTheMenuRoom()
        {
            Game.Launch();
            var loaded = false;
            ProjectContext.Instance.Container.Resolve<AppLoaded>().Listen(() => loaded = true);

            Host.Wait(15);

            Assert.True(loaded);
            Assert.Equal("Menu", RoomManager.Current);
        }
    }
}
