/*
 * A confirmation window for leaving a level. Init reports the exit event with the score and either
 * the move total or the time total. Accept closes the window with true, and cancel goes through
 * the base close handler. Listeners are added on enable and removed on disable.
 */
using ValviNia.Analytics;
using ValviNia.Game;
using ValviNia.Game.Counters;
using ValviNia.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows
{
    public class LevelExitWindow : Window
    {
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;

        [Inject] private ScoresCounter _scoresCounter;

        [InjectOptional] private TimeCounter  _timeCounter;
        [InjectOptional] private MovesCounter _movesCounter;

        /// <summary>
        /// The exit event is sent as soon as the window is set up, before the player accepts or
        /// cancels.
        /// </summary>
        public override void Init(Parameters parameters = null)
        {
            // The mode decides which optional counter is read. In Classic mode _movesCounter must be
            // bound, and in other modes _timeCounter must be bound.
            Events.ExitLevel((int)_scoresCounter.Amount,GameParameters.Mode == GameMode.Classic ? _movesCounter.MovesTotal : _timeCounter.TotalTime);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _acceptButton.onClick.AddListener(OnAccept);
            _cancelButton.onClick.AddListener(OnCloseClick);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // RemoveAllListeners also drops any listener added to these buttons by other code, not
            // only the ones added in OnEnable.
            _acceptButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();
        }

        private void OnAccept()
        {
            Close(true);
        }
    }
}
