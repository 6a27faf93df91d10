/*
 * Collects the device, build, balance and progress values that go into each analytics event and
 * copies them onto an Event. The constructor stores the config and data objects in static fields
 * and caches the fixed device values once through Initialize. The static FillGeneric then reads
 * those caches and, on each call, also reads live balances, network state, locale and room.
 * FillGeneric therefore depends on a Filler having been constructed first.
 */
using System;
using System.Collections.Generic;

using ValviNia.Config;
using ValviNia.Data;
using ValviNia.Extensions;
using ValviNia.Support;

using Mitaro.Obscuring;
using UnityEngine;

namespace ValviNia.Analytics
{
    public class Filler
    {
        #region Public Fields

        #endregion

        #region Private Fields

        private static Config.Config _config;
        private static MiscData _misc;
        private static ProgressData _progress;

        private static string _root;
        private static double _installTime;
        private static string _osVersion;
        private static string _operatingSystem;
        private static string _screenResolution;
        private static string _deviceLanguage;
        private static string _deviceManufacturer;
        private static string _androidID;
        private static string _version;

        #endregion

        #region Public_methods

        public Filler(Config.Config config,
                      CryptedDataHolder<MiscData> misc,
                      CryptedDataHolder<ProgressData> progress)
        {
            _config = config;
            _misc = misc.Data;
            _progress = progress.Data;

            Initialize();
        }

        /// <summary>
        /// Balances and progress are read at call time, so each event reflects the state when it
        /// was created. The three item types go to Resource.Get together to give one BalanceItem.
        /// </summary>
        public static void FillGeneric(Event @event)
        {
            @event.Version = _version;

            @event.InstallTime = _installTime;

            @event.AndroidID = _androidID;
            // Read on each call: DeviceInfo.DeviceId when it has a value, otherwise Unity's device
            // unique identifier.
            @event.IdfvGadid = !string.IsNullOrEmpty(DeviceInfo.DeviceId)
                                   ? DeviceInfo.DeviceId
                                   : SystemInfo.deviceUniqueIdentifier;

            @event.OsName = _operatingSystem;
            @event.OsVersion = _osVersion;
            @event.DeviceManufacturer = _deviceManufacturer;
            @event.DeviceModel = _deviceManufacturer;
            @event.DeviceLanguage = _deviceLanguage;
            @event.ScreenResolution = _screenResolution;
            @event.DeviceRoot = _root;

            @event.BalanceCoin = (int)Resource.Get(Resource.Type.Coins);
            @event.BalanceItem = (int)Resource.Get(new List<Resource.Type> { Resource.Type.Blender, Resource.Type.Turner, Resource.Type.Pin });
            @event.BalanceAttempts = (int)Resource.Get(Resource.Type.Lives);

            @event.DeviceNetwork = Application.internetReachability != NetworkReachability.NotReachable;
            @event.Locale = Languages.Localization.CurrentLanguage.ToString();
            @event.MaxLevel = _progress.Level;
            @event.Level = _progress.Level;
            @event.LocationStarTotal = _progress.Points;
            // Mode name only while the current room is "Game", and "N/A" elsewhere.
            @event.LocationMode = Rooms.RoomManager.Current == "Game" 
                                      ? Game.GameParameters.Mode.ToString() 
                                      : "N/A";
            @event.GameCount = _misc.GamesPlayed;
        }
        #endregion

        #region Private_fields

        private void Initialize()
        {
            // Version takes the form bundle version, a dash, then bundle version code, both read
            // from the config.
            _version = _config.BundleVersion + "-" + _config.BundleVersionCode;
            _androidID = DeviceInfo.AndroidId;
            _deviceManufacturer = SystemInfo.deviceModel;
            _deviceLanguage = Application.systemLanguage.ToString();
            // Captured once at construction, for example 1080x1920, so later changes to the screen
            // size are not reflected.
            _screenResolution = string.Format("{0}x{1}", Screen.width, Screen.height);
            _operatingSystem = SystemInfo.operatingSystem;
            _osVersion = DeviceInfo.OsVersion;
            _installTime = GetInstallTime();
            _root = DeviceInfo.Root ? "rooted" : "N/A";
        }

        /// <summary>
        /// Parses the stored install time with DateTime.TryParse, which uses the current culture,
        /// and converts it with ToUnixTimeStamp; an empty or unparsable value yields 0.
        /// </summary>
        private static double GetInstallTime()
        {
            DateTime lastUpdated;

            return !DateTime.TryParse(_misc.InstallTime, out lastUpdated) 
                       ? 0 : lastUpdated.ToUnixTimeStamp();
        }
        #endregion
    }
}
