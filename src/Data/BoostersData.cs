/*
 * Saved booster counts and lock flags. Each count is a CryptedInt starting at 3, and all three
 * boosters start locked. Setting a count or a lock through its property raises OnDataChange so
 * listeners can refresh.
 */
using System;
using UnityEngine;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
    [PrefsData]
    public class BoostersData : ICryptedPrefsData
    {
        #region Fields

        [PrefsField] private CryptedInt _pin = 3;
        [PrefsField] private CryptedInt _turner = 3;
        [PrefsField] private CryptedInt _blender = 3;

        [PrefsField] private bool _pinLocked = true;
        [PrefsField] private bool _turnerLocked = true;
        [PrefsField] private bool _blenderLocked = true;

        /// <summary>
        /// These flags and BoostersUsed are plain public fields, so changing them raises no
        /// OnDataChange.
        /// </summary>
        [PrefsField] public bool PinWasUnlocked;
        [PrefsField] public bool TurnerWasUnlocked;
        [PrefsField] public bool BlenderWasUnlocked;

        [PrefsField] public int BoostersUsed;

        /// <summary>
        /// Raised after each property set, even when the value does not change; it carries no
        /// argument, so handlers read the properties again.
        /// </summary>
        public event Action OnDataChange;
        #endregion

        #region Properties

        public int Pin
        {
            // The CryptedInt field is read and written as a plain int through this property.
            get { return _pin; }
            set
            {
                _pin = value;
                OnDataChange?.Invoke();
            }
        }

        public int Turner
        {
            get { return _turner; }
            set
            {
                _turner = value;
                OnDataChange?.Invoke();
            }
        }

        public int Blender
        {
            get { return _blender; }
            set
            {
                _blender = value;
                OnDataChange?.Invoke();
            }
        }

        public bool PinLocked
        {
            get { return _pinLocked; }
            set
            {
                _pinLocked = value;
                OnDataChange?.Invoke();
            }
        }

        public bool TurnerLocked
        {
            get { return _turnerLocked; }
            set
            {
                _turnerLocked = value;
                OnDataChange?.Invoke();
            }
        }

        public bool BlenderLocked
        {
            get { return _blenderLocked; }
            set
            {
                _blenderLocked = value;
                OnDataChange?.Invoke();
            }
        }

        #endregion
    }
}
