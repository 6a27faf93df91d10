namespace ValviNia.Analytics.Tracker
{
    public static class LogExtensions
    {
        /// <summary>
        /// Prints only when the configuration asks for debug output.
        /// </summary>
        public static void Log(this IConfigurable configurable, string message)
        {
            if (configurable.Configuration != null && configurable.Configuration.IsDebug)
            {
                UnityEngine.Debug.Log("[Tracker] " + message);
            }
        }
    }
}
