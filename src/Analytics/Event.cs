/*
 * Holds one analytics record as a flat set of public fields and turns it into a JSON payload or a
 * readable log line. Instances come from Event.Factory, which the installer routes through
 * CustomFactory: the container builds the object, Filler.FillGeneric copies in the device, balance
 * and progress values, and the calling method in Events then sets the event-specific fields before
 * sending ToJson.
 */
using ValviNia.Data.JSON;
using Zenject;

namespace ValviNia.Analytics
{
    public class Event
    {
        #region Public Fields

        private const string APP = "gp_example_valvinia";

        public bool DeviceNetwork;
        /// <summary>
        /// Unix timestamp set by Filler; it is 0 when the stored install time could not be parsed.
        /// </summary>
        public double InstallTime;

        public int EventValue;
        public int BalanceCoin;
        public int BalanceItem;
        public int BalanceAttempts;

        public int Level;
        public int MaxLevel;

        public long LocationStarTotal;

        public int GameCount;
        public int EventCount;

        public int CoinOperations;
        public int SoftCoinOperations;
        public int ItemOperations;

        /// <summary>
        /// Generic slots whose meaning depends on the event: Events puts moves or a cooldown in
        /// Value2, the multiplier plus one in Value3 and a needed price in Value6.
        /// </summary>
        public int Value2;
        public int Value3;
        public int Value4;
        public int Value5;
        public int Value6;

        /// <summary>
        /// String fields start empty rather than null, so ToJson hands the JSON writer an empty
        /// string for any field an event leaves unset.
        /// </summary>
        public string Version = string.Empty;
        public string Locale = string.Empty;
        public string IdfvGadid = string.Empty;
        public string AndroidID = string.Empty;
        public string DeviceLanguage = string.Empty;
        public string DeviceManufacturer = string.Empty;
        public string DeviceModel = string.Empty;
        public string ScreenResolution = string.Empty;
        public string OsName = string.Empty;
        public string OsVersion = string.Empty;
        public string DeviceRoot = string.Empty;

        public string ID = string.Empty;
        public string Name = string.Empty;
        public string Category = string.Empty;
        public string Label = string.Empty;
        public string Text1 = string.Empty;
        public string Text2 = string.Empty;
        public string Text3 = string.Empty;

        public string Screen = string.Empty;

        public string LocationMode = string.Empty;

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the fields under fixed snake_case keys and returns the serialized text; Name is
        /// sent as "event" and ID as "event_id", and renaming a key changes the payload the tracker
        /// sends.
        /// </summary>
        public string ToJson()
        {
            var json = new JSON();

            json["app"] = APP;
            json["app_version"] = Version;
            json["app_locale"] = Locale;
            json["idfv_gadid"] = IdfvGadid;
            json["android_id"] = AndroidID;
            json["device_language"] = DeviceLanguage;
            json["device_manufacturer"] = DeviceManufacturer;
            json["device_model"] = DeviceModel;
            json["screen_resolution"] = ScreenResolution;
            json["os_name"] = OsName;
            json["os_version"] = OsVersion;
            json["device_root"] = DeviceRoot;

            json["event_id"] = ID;
            json["balance_coin"] = BalanceCoin;
            json["balance_item"] = BalanceItem;
            json["balance_attempts"] = BalanceAttempts;

            json["level"] = Level;
            json["max_level"] = MaxLevel;

            json["location_star_total"] = LocationStarTotal;
            json["location_mode"] = LocationMode;

            json["game_count"] = GameCount;
            json["event_count"] = EventCount;

            json["event"] = Name;
            json["event_category"] = Category;
            json["event_label"] = Label;
            json["event_value"] = EventValue;

            json["value2"] = Value2;
            json["value3"] = Value3;
            json["value4"] = Value4;
            json["value5"] = Value5;
            json["value6"] = Value6;

            json["text1"] = Text1;
            json["text2"] = Text2;
            json["text3"] = Text3;

            json["coin_operations"] = CoinOperations;
            json["item_operations"] = ItemOperations;

            json["screen"] = Screen;

            // The boolean is sent as an integer: true becomes 1 and false 0.
            json["device_network"] = DeviceNetwork ? 1 : 0;
            json["install_time"] = InstallTime;

            return json.Serialized;
        }

        /// <summary>
        /// Builds ID, name and category, adds the label only when it is set, then appends the full
        /// JSON on a new line, for example "2.1. start game, click start game" followed by the
        /// payload.
        /// </summary>
        public override string ToString()
        {
            string @event = ID + ". " + Name + ", " + Category;

            if (!string.IsNullOrEmpty(Label))
            {
                @event += ", " + Label;
            }

            @event += "\n" + ToJson();

            return @event;
        }
        #endregion

        #region Fabrics

        /// <summary>
        /// Zenject placeholder factory that callers inject; the installer binds it to
        /// CustomFactory, so its Create runs CustomFactory.Create.
        /// </summary>
        public class Factory : Factory<Event>
        {
        }

        public class CustomFactory : IFactory<Event>
        {
            #region Private Fields

            private DiContainer _container;

            #endregion

            #region Public Methods

            public CustomFactory(DiContainer container)
            {
                _container = container;
            }

            /// <summary>
            /// Instantiates through the container so injection on Event runs, then fills the shared
            /// fields. This relies on Filler's static state, which exists only after a Filler has
            /// been constructed.
            /// </summary>
            public Event Create()
            {
                var @event = _container.Instantiate<Event>();

                Filler.FillGeneric(@event);

                return @event;
            }

            #endregion
        }

        #endregion
    }
}
