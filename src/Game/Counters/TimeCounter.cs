/*
 * Counts down the TimeTrial clock once per elapsed second in Tick. It raises OnChange each second
 * and OnLoose when the clock reaches zero. The clock waits for the first damage, pauses while any
 * window or the settings window is open, and stops on a win until damage comes again. Generation
 * with a multiplier above zero adds five seconds, and each damaged plate adds two. Initialize
 * subscribes to all these sources and Dispose removes every one.
 */
using System;
using ValviNia.Counters;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Settings;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Counters
{
    public class TimeCounter : ILooseDetector, ITickable, IInitializable, IDisposable, ICounter
    {
        public int TotalTime { get; private set; }
        public float Amount
        {
            get { return _timeRemaining; }
        }

        public string Header
        {
            get { return "Time"; }
        }

        public event Action OnLoose;
        public event Action OnChange;

        private readonly DamageDealt _damageDealt;
        private readonly FieldGenerateComplete _generateComplete;
        private readonly IWinDetector _winDetector;
        private readonly ItemChanged _itemChanged;
        private readonly SettingsWindow _settings;
        private float _oneSecondTimer;
        private float _timeRemaining = Constants.START_SECONDS;
        private bool _enabled;
        /// <summary>
        /// Set by damage and cleared by a win. Closing a window or the settings resumes the clock
        /// only while this is set.
        /// </summary>
        private bool _swapped;

        public TimeCounter(
            DamageDealt damageDealt,
            FieldGenerateComplete generateComplete,
            IWinDetector winDetector,
            ItemChanged itemChanged,
            SettingsWindow settings)
        {
            _damageDealt = damageDealt;
            _generateComplete = generateComplete;
            _winDetector = winDetector;
            _itemChanged = itemChanged;
            _settings = settings;
        }

        public void Loose()
        {
            if (OnLoose != null) OnLoose();
        }

        public void Tick()
        {
            // Nothing counts until damage starts the clock, or while a window has paused it.
            if (!_enabled) return;

            if (_timeRemaining <= 0f) return;

            _oneSecondTimer += Time.deltaTime;
            // Adds frame time and acts only once more than a second has built up. The excess is
            // dropped on reset: 0.98 + 0.05 = 1.03 ticks once and restarts from 0, losing 0.03.
            if (_oneSecondTimer <= 1.0f) return;

            _oneSecondTimer = 0.00f;
            _timeRemaining--;
            TotalTime++;
            FireChangeEvent();

            // Loss fires on the tick that brings the truncated time to 0. The <= 0 check above
            // then stops any further ticking.
            if ((int) _timeRemaining == 0)
            {
                Loose();
            }
        }

        public void Initialize()
        {
            WindowsManager.WindowOpen.Listen(OnWindowOpen);
            WindowsManager.WindowClose.Listen(OnWindowClose);
            _settings.StateChanged += SettingsOnStateChanged;
            _itemChanged.Listen(OnItemDamaged);
            _generateComplete.Listen(OnGenerateComplete);
            _damageDealt.Listen(OnDamage);
            _winDetector.OnWin += OnWin;
        }

        public void Dispose()
        {
            WindowsManager.WindowOpen.Unlisten(OnWindowOpen);
            WindowsManager.WindowClose.Unlisten(OnWindowClose);
            _settings.StateChanged -= SettingsOnStateChanged;
            _itemChanged.Unlisten(OnItemDamaged);
            _generateComplete.Unlisten(OnGenerateComplete);
            _damageDealt.Unlisten(OnDamage);
            _winDetector.OnWin -= OnWin;
        }

        private void SettingsOnStateChanged(bool open)
        {
            // The settings window reports its own open flag, so that flag is combined with the
            // general window check.
            _enabled = _swapped && !open && !WindowsManager.AnyOpened;
        }

        private void OnWindowClose(Window window)
        {
            _enabled = _swapped && !WindowsManager.AnyOpened;
        }

        private void OnWindowOpen(Window window)
        {
            _enabled = false;
        }

        private void OnWin()
        {
            _enabled = false;
            _swapped = false;
        }

        private void OnDamage()
        {
            // Damage while the clock is stopped sets it running, including while a window is open.
            if (_enabled) return;
            _swapped = true;
            _enabled = true;
        }

        private void FireChangeEvent()
        {
            if (OnChange != null) OnChange();
        }

        private void OnGenerateComplete()
        {
            if (GameParameters.Multiplier > 0) _timeRemaining += 5f;
            _oneSecondTimer = 0f;
            FireChangeEvent();
        }

        private void OnItemDamaged(Item item)
        {
            // A damaged plate adds two seconds, but OnChange fires for every item change, plate or
            // not.
            if (item.Type == ItemType.Plate) _timeRemaining += 2f;
            FireChangeEvent();
        }
    }
}
