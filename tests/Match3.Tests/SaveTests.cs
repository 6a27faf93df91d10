using System;
using Mitaro.Obscuring;
using ValviNia.Data;
using ValviNia.Data.JSON;
using Xunit;

namespace Match3.Tests
{
    public class SaveTests
    {
        [Fact]
        public void DatesAndTypesComeBackExactlyFromTheirJson()
        {
            var lives = new LivesData { Timer = new DateTime(2026, 12, 13, 9, 41, 7).AddTicks(1234567) };
            var tutorials = new TutorialsData();
            tutorials.StepsPassed.Add(typeof(MiscData));

            var livesBack = new LivesData();
            new DataReader<LivesData>(livesBack).ReadFromJson(new JSON(new DataWriter<LivesData>(lives).GetSerializedJson()));
            var tutorialsBack = new TutorialsData();
            new DataReader<TutorialsData>(tutorialsBack).ReadFromJson(new JSON(new DataWriter<TutorialsData>(tutorials).GetSerializedJson()));

            Assert.Equal(lives.Timer, livesBack.Timer);
            Assert.Equal(new[] { typeof(MiscData) }, tutorialsBack.StepsPassed);
        }
    }
}
