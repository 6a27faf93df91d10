/*
 * Defines achievement records that map between an enum of achievement kinds and fixed string
 * identifiers, and that save their progress as JSON. Achievement holds a kind, an unlocked flag
 * and two flags that default to true. IncrementalAchievement adds a target Total and a running
 * count whose setter keeps track of the highest value reached. Write emits the kind as its integer
 * enum value plus the unlocked flag, and the subclass adds current and max. Read restores only the
 * progress fields, so the kind and the flags must already be set on the instance being read into,
 * from its constructor or its own serialized fields.
 */
using System;
using System.Diagnostics;
using ValviNia.Data.JSON;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ValviNia.Achievements
{
    [Serializable]
    public class Achievement
    {
        /// <summary>
        /// Set once by the constructor. Write stores it as its integer value, but Read never reads
        /// it back, so it is never changed by loading JSON.
        /// </summary>
        public Kind Type;

        /// <summary>
        /// Excluded from field serialization, so asset data never stores it. It starts false and
        /// changes only when Read or other code assigns it.
        /// </summary>
        [NonSerialized]
        public bool Unlocked;

        /// <summary>
        /// Like Revealed below, this is kept in serialized asset data but is absent from the JSON
        /// produced by Write, so runtime changes to either flag are not carried in that JSON.
        /// </summary>
        public bool Enabled = true;

        public bool Revealed = true;

        public Achievement(Kind type)
        {
            Type = type;
        }

        /// <summary>
        /// Maps a string identifier to its Kind by exact, case-sensitive comparison. For example,
        /// "ACHIEVEMENT_ID_BINGO" gives Kind.Bingo, while "achievement_id_bingo" matches no case
        /// and gives Kind.Error. PrettyGood and ToInfinityAndBeyond have no case here, so no string
        /// ever yields them.
        /// </summary>
        public static Kind Convert(string id)
        {
            // A null id matches none of the string cases, so it falls through to Kind.Error
            // instead of throwing.
            switch (id)
            {
                case "ACHIEVEMENT_ID_WELCOME":
                    return Kind.Welcome;
                case "ACHIEVEMENT_ID_CANDY_WORLD_NEWBIE":
                    return Kind.CandyWorldNewbie;
                case "ACHIEVEMENT_ID_SWEET_TOOTH":
                    return Kind.SweetTooth;
                case "ACHIEVEMENT_ID_CANDY_PRO":
                    return Kind.CandyPro;
                case "ACHIEVEMENT_ID_CANDIES_KNOW_NO_LIMITS":
                    return Kind.CandiesKnowNoLimits;
                case "ACHIEVEMENT_ID_VALVINIA_HERO":
                    return Kind.ValviNiaHero;
                case "ACHIEVEMENT_ID_ROSES_ARE_RED":
                    return Kind.RosesAreRed;
                case "ACHIEVEMENT_ID_ORANGE_SKY":
                    return Kind.OrangeSky;
                case "ACHIEVEMENT_ID_YELLOW_CANDY_ROAD":
                    return Kind.YellowCandyRoad;
                case "ACHIEVEMENT_ID_ST_PATRICKS_DAY":
                    return Kind.StPatricksDay;
                case "ACHIEVEMENT_ID_UNDER_THE_SEA":
                    return Kind.UnderTheSea;
                case "ACHIEVEMENT_ID_PURPLE_MAGIC":
                    return Kind.PurpleMagic;
                case "ACHIEVEMENT_ID_RAINBOW":
                    return Kind.Rainbow;
                case "ACHIEVEMENT_ID_CANDY_HUNTER":
                    return Kind.CandyHunter;
                case "ACHIEVEMENT_ID_CANDY_MILLIONAIRE":
                    return Kind.CandyMillionaire;
                case "ACHIEVEMENT_ID_WRAP_IT":
                    return Kind.WrapIt;
                case "ACHIEVEMENT_ID_CANDYLICIOUS":
                    return Kind.Candylicious;
                case "ACHIEVEMENT_ID_SUPER_CANDIES":
                    return Kind.SuperCandies;
                case "ACHIEVEMENT_ID_RED_COMBO":
                    return Kind.RedCombo;
                case "ACHIEVEMENT_ID_ORANGE_COMBO":
                    return Kind.OrangeCombo;
                case "ACHIEVEMENT_ID_YELLOW_COMBO":
                    return Kind.YellowCombo;
                case "ACHIEVEMENT_ID_GREEN_COMBO":
                    return Kind.GreenCombo;
                case "ACHIEVEMENT_ID_BLUE_COMBO":
                    return Kind.BlueCombo;
                case "ACHIEVEMENT_ID_PURPLE_COMBO":
                    return Kind.PurpleCombo;
                case "ACHIEVEMENT_ID_FIRST_STEPS":
                    return Kind.FirstSteps;
                case "ACHIEVEMENT_ID_JUST_THE_BEGINNING":
                    return Kind.JustTheBeginning;
                case "ACHIEVEMENT_ID_NEW_CHALLENGES_AHEAD":
                    return Kind.NewChallengesAhead;
                case "ACHIEVEMENT_ID_STRONG_AVARAGE":
                    return Kind.StrongAvarage;
                case "ACHIEVEMENT_ID_NOT_BAD":
                    return Kind.NotBad;
                case "ACHIEVEMENT_ID_WELL_DONE":
                    return Kind.WellDone;
                case "ACHIEVEMENT_ID_GOOD_SHOW":
                    return Kind.GoodShow;
                case "ACHIEVEMENT_ID_WHO_DOESNT_LIKE_CANDIES":
                    return Kind.WhoDoensntLikeCandies;
                case "ACHIEVEMENT_ID_TIME_FLIES":
                    return Kind.TimeFlies;
                case "ACHIEVEMENT_ID_WEEK_IN_CANDY_WORLD":
                    return Kind.WeekInCandyWorld;
                case "ACHIEVEMENT_ID_NON_STOP_FOR_A_MONTH":
                    return Kind.NonStopForAMonth;
                case "ACHIEVEMENT_ID_SIX_MONTHS_IN_CANDY_WORLD":
                    return Kind.SixMonthsInCandyWorld;
                case "ACHIEVEMENT_ID_A_YEAR_AMONG_CANDIES":
                    return Kind.AYearAmongCandies;
                case "ACHIEVEMENT_ID_SUPER_COMBO":
                    return Kind.SuperCombo;
                case "ACHIEVEMENT_ID_ULTRA_COMBO":
                    return Kind.UltraCombo;
                case "ACHIEVEMENT_ID_ROLL_IT_OUT":
                    return Kind.RollItOut;
                case "ACHIEVEMENT_ID_FLIP_IT":
                    return Kind.FlipIt;
                case "ACHIEVEMENT_ID_MIX_IT":
                    return Kind.MixIt;
                case "ACHIEVEMENT_ID_ITS_WORTH_IT":
                    return Kind.ItsWorthIt;
                case "ACHIEVEMENT_ID_SLIDE_TO_UNLOCK":
                    return Kind.SlideToUnlock;
                case "ACHIEVEMENT_ID_BINGO":
                    return Kind.Bingo;
                case "ACHIEVEMENT_ID_MATCH3_EXPERT":
                    return Kind.Match3Expert;
                case "ACHIEVEMENT_ID_CHAMPION":
                    return Kind.Champion;
                case "ACHIEVEMENT_ID_DOESNT_WORK_LIKE_THAT":
                    return Kind.DoesntWorkLikeThat;
                case "ACHIEVEMENT_ID_COMEBACK":
                    return Kind.Comeback;
                case "ACHIEVEMENT_ID_CURIOUS":
                    return Kind.Curious;
                case "ACHIEVEMENT_ID_THAT_WAS_CLOSE":
                    return Kind.ThatWasClose;
                case "ACHIEVEMENT_ID_CHALLENGES_LOVER":
                    return Kind.ChallengesLover;
                case "ACHIEVEMENT_ID_BAD_LUCK":
                    return Kind.BadLuck;
                case "ACHIEVEMENT_ID_NEW_RECORD":
                    return Kind.NewRecord;
            }

            // Reached for any unmatched id. Callers must check for Error themselves, because it is
            // a valid enum value and the method gives no other sign of failure.
            return Kind.Error;
        }

        /// <summary>
        /// Reverse mapping from kind to identifier. Error, PrettyGood and ToInfinityAndBeyond all
        /// return an empty string, so a round trip through both overloads turns PrettyGood into
        /// Error. Any integer cast to Kind that is not a declared member reaches the default branch
        /// and throws.
        /// </summary>
        public static string Convert(Kind kind)
        {
            switch (kind)
            {
                case Kind.Error:
                    return String.Empty;
                case Kind.Welcome:
                    return "ACHIEVEMENT_ID_WELCOME";
                case Kind.CandyWorldNewbie:
                    return "ACHIEVEMENT_ID_CANDY_WORLD_NEWBIE";
                case Kind.SweetTooth:
                    return "ACHIEVEMENT_ID_SWEET_TOOTH";
                case Kind.CandyPro:
                    return "ACHIEVEMENT_ID_CANDY_PRO";
                case Kind.CandiesKnowNoLimits:
                    return "ACHIEVEMENT_ID_CANDIES_KNOW_NO_LIMITS";
                case Kind.ValviNiaHero:
                    return "ACHIEVEMENT_ID_VALVINIA_HERO";
                case Kind.RosesAreRed:
                    return "ACHIEVEMENT_ID_ROSES_ARE_RED";
                case Kind.OrangeSky:
                    return "ACHIEVEMENT_ID_ORANGE_SKY";
                case Kind.YellowCandyRoad:
                    return "ACHIEVEMENT_ID_YELLOW_CANDY_ROAD";
                case Kind.StPatricksDay:
                    return "ACHIEVEMENT_ID_ST_PATRICKS_DAY";
                case Kind.UnderTheSea:
                    return "ACHIEVEMENT_ID_UNDER_THE_SEA";
                case Kind.PurpleMagic:
                    return "ACHIEVEMENT_ID_PURPLE_MAGIC";
                case Kind.Rainbow:
                    return "ACHIEVEMENT_ID_RAINBOW";
                case Kind.CandyHunter:
                    return "ACHIEVEMENT_ID_CANDY_HUNTER";
                case Kind.CandyMillionaire:
                    return "ACHIEVEMENT_ID_CANDY_MILLIONAIRE";
                case Kind.WrapIt:
                    return "ACHIEVEMENT_ID_WRAP_IT";
                case Kind.Candylicious:
                    return "ACHIEVEMENT_ID_CANDYLICIOUS";
                case Kind.SuperCandies:
                    return "ACHIEVEMENT_ID_SUPER_CANDIES";
                case Kind.RedCombo:
                    return "ACHIEVEMENT_ID_RED_COMBO";
                case Kind.OrangeCombo:
                    return "ACHIEVEMENT_ID_ORANGE_COMBO";
                case Kind.YellowCombo:
                    return "ACHIEVEMENT_ID_YELLOW_COMBO";
                case Kind.GreenCombo:
                    return "ACHIEVEMENT_ID_GREEN_COMBO";
                case Kind.BlueCombo:
                    return "ACHIEVEMENT_ID_BLUE_COMBO";
                case Kind.PurpleCombo:
                    return "ACHIEVEMENT_ID_PURPLE_COMBO";
                case Kind.FirstSteps:
                    return "ACHIEVEMENT_ID_FIRST_STEPS";
                case Kind.JustTheBeginning:
                    return "ACHIEVEMENT_ID_JUST_THE_BEGINNING";
                case Kind.NewChallengesAhead:
                    return "ACHIEVEMENT_ID_NEW_CHALLENGES_AHEAD";
                case Kind.StrongAvarage:
                    return "ACHIEVEMENT_ID_STRONG_AVARAGE";
                // No identifier exists for this kind. The empty string it returns cannot be told
                // apart from the one returned for Error or ToInfinityAndBeyond.
                case Kind.PrettyGood:
                    return String.Empty;
                case Kind.ToInfinityAndBeyond:
                    return String.Empty;
                case Kind.NotBad:
                    return "ACHIEVEMENT_ID_NOT_BAD";
                case Kind.WellDone:
                    return "ACHIEVEMENT_ID_WELL_DONE";
                case Kind.GoodShow:
                    return "ACHIEVEMENT_ID_GOOD_SHOW";
                case Kind.WhoDoensntLikeCandies:
                    return "ACHIEVEMENT_ID_WHO_DOESNT_LIKE_CANDIES";
                case Kind.TimeFlies:
                    return "ACHIEVEMENT_ID_TIME_FLIES";
                case Kind.WeekInCandyWorld:
                    return "ACHIEVEMENT_ID_WEEK_IN_CANDY_WORLD";
                case Kind.NonStopForAMonth:
                    return "ACHIEVEMENT_ID_NON_STOP_FOR_A_MONTH";
                case Kind.SixMonthsInCandyWorld:
                    return "ACHIEVEMENT_ID_SIX_MONTHS_IN_CANDY_WORLD";
                case Kind.AYearAmongCandies:
                    return "ACHIEVEMENT_ID_A_YEAR_AMONG_CANDIES";
                case Kind.SuperCombo:
                    return "ACHIEVEMENT_ID_SUPER_COMBO";
                case Kind.UltraCombo:
                    return "ACHIEVEMENT_ID_ULTRA_COMBO";
                case Kind.RollItOut:
                    return "ACHIEVEMENT_ID_ROLL_IT_OUT";
                case Kind.FlipIt:
                    return "ACHIEVEMENT_ID_FLIP_IT";
                case Kind.MixIt:
                    return "ACHIEVEMENT_ID_MIX_IT";
                case Kind.ItsWorthIt:
                    return "ACHIEVEMENT_ID_ITS_WORTH_IT";
                case Kind.SlideToUnlock:
                    return "ACHIEVEMENT_ID_SLIDE_TO_UNLOCK";
                case Kind.Bingo:
                    return "ACHIEVEMENT_ID_BINGO";
                case Kind.Match3Expert:
                    return "ACHIEVEMENT_ID_MATCH3_EXPERT";
                case Kind.Champion:
                    return "ACHIEVEMENT_ID_CHAMPION";
                case Kind.DoesntWorkLikeThat:
                    return "ACHIEVEMENT_ID_DOESNT_WORK_LIKE_THAT";
                case Kind.Comeback:
                    return "ACHIEVEMENT_ID_COMEBACK";
                case Kind.Curious:
                    return "ACHIEVEMENT_ID_CURIOUS";
                case Kind.ThatWasClose:
                    return "ACHIEVEMENT_ID_THAT_WAS_CLOSE";
                case Kind.ChallengesLover:
                    return "ACHIEVEMENT_ID_CHALLENGES_LOVER";
                case Kind.BadLuck:
                    return "ACHIEVEMENT_ID_BAD_LUCK";
                case Kind.NewRecord:
                    return "ACHIEVEMENT_ID_NEW_RECORD";
                // Only undeclared values, such as (Kind)999, reach this branch, because every
                // declared member, including Error, has its own case above.
                default:
                    throw new ArgumentOutOfRangeException("kind", kind, null);
            }
        }

        /// <summary>
        /// Restores only the "unlocked" key. The kind, Enabled and Revealed are left as they are,
        /// so the instance must already be of the kind the JSON was written for. Subclasses call
        /// this first and then read their own keys.
        /// </summary>
        public virtual void Read(JSON json)
        {
            Unlocked = json.ToBoolean("unlocked");
        }

        /// <summary>
        /// Builds a new JSON object with "type" as the enum's integer value and "unlocked" as a
        /// boolean. For an unlocked Kind.Welcome, that gives type 0 and unlocked true. Subclasses
        /// call this and add their own keys to the returned object.
        /// </summary>
        public virtual JSON Write()
        {
            return new JSON
            {
                { "type", (int)Type },
                { "unlocked", Unlocked }
            };
        }

        /// <summary>
        /// Members after Error are numbered from 0 in declaration order, and Write stores these
        /// numbers. Inserting or reordering members therefore changes the meaning of "type" values
        /// that were already saved. For example, Welcome is 0 and CandyWorldNewbie is 1.
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// Explicitly -1, so it stays outside the 0-based range of the other kinds.
            /// Convert(string) returns it for unrecognised identifiers.
            /// </summary>
            Error = -1,

            Welcome,

            CandyWorldNewbie,

            SweetTooth,

            CandyPro,

            CandiesKnowNoLimits,

            ValviNiaHero,

            RosesAreRed,

            OrangeSky,

            YellowCandyRoad,

            StPatricksDay,

            UnderTheSea,

            PurpleMagic,

            Rainbow,

            CandyHunter,

            CandyMillionaire,

            WrapIt,

            Candylicious,

            SuperCandies,

            RedCombo,

            OrangeCombo,

            YellowCombo,

            GreenCombo,

            BlueCombo,

            PurpleCombo,

            FirstSteps,

            JustTheBeginning,

            NewChallengesAhead,

            StrongAvarage,

            /// <summary>
            /// This member and ToInfinityAndBeyond have no string identifier in either Convert
            /// overload, yet they still take the numbers 28 and 29. Removing them would renumber
            /// every later member and change its saved "type" value.
            /// </summary>
            PrettyGood,

            ToInfinityAndBeyond,

            NotBad,

            WellDone,

            GoodShow,

            WhoDoensntLikeCandies,

            TimeFlies,

            WeekInCandyWorld,

            NonStopForAMonth,

            SixMonthsInCandyWorld,

            AYearAmongCandies,

            SuperCombo,

            UltraCombo,

            RollItOut,

            FlipIt,

            MixIt,

            ItsWorthIt,

            SlideToUnlock,

            Bingo,

            Match3Expert,

            Champion,

            DoesntWorkLikeThat,

            Comeback,

            Curious,

            ThatWasClose,

            ChallengesLover,

            BadLuck,

            NewRecord
        }
    }

    /// <summary>
    /// An achievement whose progress is counted toward a target. The count and its maximum are
    /// runtime values, saved only through this class's JSON.
    /// </summary>
    [Serializable]
    public class IncrementalAchievement : Achievement
    {
        /// <summary>
        /// Target count, set by the constructor and kept in serialized asset data. It is not part
        /// of the JSON, so Read never changes it.
        /// </summary>
        public int Total;

        /// <summary>
        /// High-water mark of Current. The Current setter raises it, and Read overwrites it
        /// directly.
        /// </summary>
        [NonSerialized]
        public int MaxAchieved;

        /// <summary>
        /// Backing field for Current. Like MaxAchieved, it is excluded from field serialization, so
        /// a new instance starts at 0.
        /// </summary>
        [NonSerialized]
        private int _current;

        public IncrementalAchievement(Kind type, int total) : base(type)
        {
            Total = total;
        }

        /// <summary>
        /// Assigning a value always stores it but can only raise MaxAchieved. Setting 5 and then 3
        /// leaves Current at 3 and MaxAchieved at 5. Nothing here limits the value to Total or to
        /// zero.
        /// </summary>
        public int Current
        {
            get { return _current; }
            set
            {
                _current = value;
                if (_current > MaxAchieved)
                    MaxAchieved = _current;
            }
        }

        /// <summary>
        /// Adds "current" and "max" to the base object, so the saved form holds type, unlocked,
        /// current and max.
        /// </summary>
        public override JSON Write()
        {
            JSON json = base.Write();

            json["current"] = Current;
            json["max"] = MaxAchieved;

            return json;
        }

        /// <summary>
        /// The base call runs first and restores the unlocked flag. Current is then assigned
        /// through its setter, which may raise MaxAchieved. The stored "max" is assigned last, so
        /// it replaces whatever the setter produced. With current 7 and max 9, the result is
        /// Current 7 and MaxAchieved 9.
        /// </summary>
        public override void Read(JSON json)
        {
            base.Read(json);

            Current = json.ToInt("current");
            MaxAchieved = json.ToInt("max");
        }
    }
}
