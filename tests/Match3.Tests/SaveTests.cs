/*
 * Checks that the encrypted data holders from a container built by ValviNia.Data.Installer keep
 * their values across a simulated restart, and that a date survives the JSON writer and reader to
 * the tick. The first test resets the host on a temp folder and clears the crypted prefs. It then
 * sets one field in each of six holders, writes them and runs the host long enough to flush.
 * Finally it resets the host on the same folder, rereads the prefs and checks that a fresh
 * container sees every value. Start builds a fresh container for each simulated launch.
 */
using System;
using System.IO;
using Mitaro.Obscuring;
using UnityEngine;
using ValviNia.Data;
using ValviNia.Data.JSON;
using ValviNia.GPGS;
using ValviNia.Tutorials;
using Xunit;
using Zenject;

namespace Match3.Tests
{
    public class SaveTests
    {
        [Fact]
        public void ProgressFlushedBySaverComesBackOnTheNextStart()
        {
            // A random folder under temp keeps each run's prefs file apart from other runs.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Host.Reset(folder);
            CryptedPrefs.DeleteAll();
            Services.Initialize();
            var container = Start();
            container.Inject(new GameObject("Data").AddComponent<Data>());
            var currency = container.Resolve<CryptedDataHolder<CurrencyData>>();
            var boosters = container.Resolve<CryptedDataHolder<BoostersData>>();
            var lives = container.Resolve<CryptedDataHolder<LivesData>>();
            var progress = container.Resolve<CryptedDataHolder<ProgressData>>();
            var tutorials = container.Resolve<CryptedDataHolder<TutorialsData>>();
            var settings = container.Resolve<CryptedDataHolder<SettingsData>>();
            currency.Data.Coins = 1234;
            boosters.Data.Pin = 7;
            lives.Data.Lives = 2;
            progress.Data.Points = 4321;
            tutorials.Data.StepsPassed.Add(typeof(FirstStep));
            settings.Data.Music = false;
            // Write is called on every holder, and the 2.1 second wait lets the host run past the
            // flush before the reset drops the in-memory state.
            foreach (var holder in new ICryptedDataHolder[] { currency, boosters, lives, progress, tutorials, settings })
                holder.Write();
            Host.Wait(2.1f);

            // A new start: the prefs file is loaded again and the table is read from its key.
            Host.Reset(folder);
            CryptedPrefs.Read();
            container = Start();

            // The stored string must not contain a field name, so the saved data does not sit in
            // the prefs as plain JSON.
            Assert.DoesNotContain("_coins", PlayerPrefs.GetString("a===@c34"));
            Assert.Equal(1234, container.Resolve<CryptedDataHolder<CurrencyData>>().Data.Coins);
            Assert.Equal(7, container.Resolve<CryptedDataHolder<BoostersData>>().Data.Pin);
            Assert.Equal(2, container.Resolve<CryptedDataHolder<LivesData>>().Data.Lives);
            Assert.Equal(4321, container.Resolve<CryptedDataHolder<ProgressData>>().Data.Points);
            // StepsPassed holds types and is compared as a sequence, so both order and count must
            // match.
            Assert.Equal(new[] { typeof(FirstStep) }, container.Resolve<CryptedDataHolder<TutorialsData>>().Data.StepsPassed);
            Assert.False(container.Resolve<CryptedDataHolder<SettingsData>>().Data.Music);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DatesComeBackToTheTickFromTheirJson()
        {
            // The added ticks give a sub-second part, 1234567 ticks being 0.1234567 s, so any
            // serialization that keeps only whole seconds fails the check.
            var lives = new LivesData { Timer = new DateTime(2026, 12, 13, 9, 41, 7).AddTicks(1234567) };

            var livesBack = new LivesData();
            // The writer serializes lives to a string, JSON parses it, and the reader fills the
            // fresh instance, so both Timer values must come out equal.
            new DataReader<LivesData>(livesBack).ReadFromJson(new JSON(new DataWriter<LivesData>(lives).GetSerializedJson()));

            Assert.Equal(lives.Timer, livesBack.Timer);
        }

        /// <summary>
        /// Each call makes a new container, so a second call has nothing cached from the first and
        /// must load from the prefs.
        /// </summary>
        private static DiContainer Start()
        {
            var container = new DiContainer(null);
            ValviNia.Data.Installer.Install(container);
            return container;
        }
    }
}
