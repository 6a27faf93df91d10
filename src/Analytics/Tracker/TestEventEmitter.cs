using System;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// Numbered test events for the tracker's test screen, counting from the given number.
    /// </summary>
    public class TestEventEmitter
    {
        private int _number;

        public TestEventEmitter(int number)
        {
            _number = number;
        }

        public string GetEvent()
        {
            return new JSONClass
            {
                {"event", "test"},
                {"number", (_number++).ToString()},
                {"time", DateTime.UtcNow.ToString("o")}
            }.ToString();
        }
    }
}
