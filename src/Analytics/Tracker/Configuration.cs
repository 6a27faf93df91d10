using System;

namespace ValviNia.Analytics.Tracker
{
 
    public class Configuration
    {
        /// <summary>
        /// Only these seven settings come from the constructor. SendInterval, WebRequestTimeout,
        /// UseSyncWebRequests, IsSecurityModeEnabled and DefaultConnectionLimit keep their field
        /// defaults unless they are assigned afterwards.
        /// </summary>
        public Configuration(string moduleVersion, int sessionDuration, int maxPackageSize, bool autoSessionCounter = true, string packetUrl = "http://tracker.example/packet", string singleUrl = "http://tracker.example/in", bool isDebug = false)
        {
            SessionDuration = sessionDuration;
            MaxPackageSize = maxPackageSize;
            ModuleVersion = moduleVersion;
            IsAutoSessionCounter = autoSessionCounter;
            PacketUrl = packetUrl;
            SingleUrl = singleUrl;
            IsDebug = isDebug;
        }
 
        public string SingleUrl;
        public string PacketUrl;
        public string ModuleVersion;
        public bool IsAutoSessionCounter;
        public int SessionDuration;
        public int MaxPackageSize;
        /// <summary>
        /// Интервал отправок запросов на сервер в милисекундах
        /// </summary>
        public long SendInterval = 10000;
        /// <summary>
        /// В случае, если false - будут использоваться Асинхронные запросы на сервер
        /// </summary>
        public bool UseSyncWebRequests;
        /// <summary>
        /// таймаут интернет соединения в милисекундах
        /// </summary>
        public int WebRequestTimeout = 5000;
        public bool IsDebug;
        public bool IsSecurityModeEnabled = true;
        /// <summary>
        /// Число соединений к одному хосту
        /// </summary>
        public int DefaultConnectionLimit = 100;
        
        /// <summary>
        /// Время последнего события
        /// </summary>
        public DateTime LastEventTime
        {
            get
            {
                string lastEventTime = CachedPlayerPrefs.GetString("lastEventTime");
                // An empty stored value gives DateTime.MinValue, meaning no event time is
                // recorded. A non-empty value is parsed with the current culture, and
                // Convert.ToDateTime throws FormatException if it cannot be parsed.
                return !string.IsNullOrEmpty(lastEventTime) ? Convert.ToDateTime(lastEventTime) : DateTime.MinValue;
            }
        }
        
        /// <summary>
        /// Номер сессии
        /// </summary>
        public int SessionCount
        {
            get
            {
                // This class only reads the "mtSessionId" key and never writes it.
                return CachedPlayerPrefs.GetInt("mtSessionId");
            }
        }
    }
}
