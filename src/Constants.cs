/*
 * Game-wide tuning values, field size, and room and scene names.
 */
namespace ValviNia
{
    public static class Constants
    {
        /// <summary>
        /// Unlike the other values this is a mutable static field, so code can assign it at run
        /// time.
        /// </summary>
        public static int LEVEL_CAP = 50;
        /// <summary>
        /// 2e3f is 2000; Levels uses it as the base points for levels beyond its hard-coded table.
        /// </summary>
        public const float FIRST_LEVEL_EXP = 2e3f;

        public const int MAX_LIVES = 5;
        public const int SECONDS_FOR_LIFE = 1800; //30 minutes

        /// <summary>
        /// Match lengths used for special pieces: 5 for the super case and 4 for the long case.
        /// </summary>
        public const int SUPER_LONG_COUNT = 5;
        public const int LONG_COUNT = 4;
        public const int START_MOVES = 35;
        public const float START_SECONDS = 60;

        public const float CELL_SIZE = 0.9f;

        public const int FIELD_WIDTH = 7;
        public const int FIELD_HEIGHT = 8;

        public const string MENU_ROOM = "Menu";
        public const string WHEEL_ROOM = "Wheel";
        public const string GAME_ROOM = "Game";

        public const string MAIN_SCENE = "Main";
        public const string SPLASHES_SCENE = "Splashes";
        public const string CHEATS_SCENE = "Cheats";

        public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
    }
}
