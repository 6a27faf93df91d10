/*
 * Launches the game and runs fifteen seconds of frames while console output is captured. It then
 * checks that the app-loaded signal fired, the menu room is current, the preloader is hidden, the
 * main theme played and analytics event 1.2 was sent. Last, it checks that the loading indicator's
 * gradient offset no longer changes.
 */
using System;
using System.IO;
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
            // The listener is attached before any frame runs, so it cannot miss the signal.
            ProjectContext.Instance.Container.Resolve<AppLoaded>().Listen(() => loaded = true);
            using var analytics = new Analytics();
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);

            try
            {
                Host.Wait(15);
            }
            finally
            {
                // The console is restored in finally even if the wait throws, so later tests print
                // normally.
                Console.SetOut(console);
            }

            Assert.True(loaded);
            Assert.Equal("Menu", RoomManager.Current);
            Assert.False(Host.Find("ProjectContext/Preloader").activeSelf);
            Assert.Contains("audio: MainTheme", output.ToString());
            Assert.True(analytics.Sent("1.2"));

            // The loading indicator, hidden once the menu is in, animates no more.
            var flare = Host.Find("LoadingIndicator/flare").GetComponent<UnityEngine.UI.Image>().material;
            var offset = flare.GetTextureOffset("_GradientTex");
            Host.Wait(3);
            Assert.Equal(offset, flare.GetTextureOffset("_GradientTex"));
        }
    }
}
