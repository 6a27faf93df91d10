/*
 * Serializable description of one sound, edited in the sound database. It holds the clip, a volume
 * passed to PlayOneShot, a priority flag that ducks the music, and a stackable flag that makes
 * Sounds drop repeats within 0.2 seconds. Name identifies tracks in lookups.
 */
using System;
using UnityEngine;

namespace ValviNia.SoundFX
{
    [Serializable]
    public class Track
    {
        public Name Title;
        public AudioClip ClipAsset;
        public bool Priority;
        public float Volume = 1f;
        public bool Stackable = true;

        public enum Name
        {
            /// <summary>
            /// None is a sentinel that each Sounds play method ignores.
            /// </summary>
            None = -1,
            MainTheme,
            SettingsOpen,
            SettingsClose,
            ShopOpen,
            ShopScroll,
            WheelSpin,
            Reward,
            ButtonAppear,
            GrannyGoggles,
            GrannyDust,
            WheelSpinButtonUp,
            WheelSpinButtonDown,
            Lamp,
            Chair,
            Gaspar,
            GuiAppear,
            GuiDisappear,
            UpdateField,
            VerticalExplode, 
            HorizontalExplode, 
            CrossExplode, 
            SuperlongExplode,
            Blender,
            Pin,
            Turner,
            CounterBlink,
            /// <summary>
            /// Match1 to Match5 must keep these names, because MatchSound builds them from strings.
            /// </summary>
            Match1,
            Match2,
            Match3,
            Match4,
            Match5,
            PlateExplode,
            ProgressBar,
            NewLevel,
            WinLevel,
            WindowOpen,
            WindowClose,
            ButtonClick,
            Picture,
            PlayButton,
            PurchaseButton,
            SwapSuccess,
            SwapFail,
            ItemClick,
            MoveToCenter4,
            ItemFall,
            MoveToCenter5,
            DailySelect
        }
    }
}
