/*
 * Tracks the moves left in Classic mode. Each swap that produced combinations spends one move and
 * adds to MovesTotal, and running out raises OnLoose. Field generation resets the count, and
 * AddMoves/SetMoves signals adjust it. Each change raises OnChange so the bound view can redraw.
 * Listeners exist only between Initialize and Dispose.
 */
using System;
using ValviNia.Counters;
using ValviNia.Game.Combinations;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Counters
{
    public class MovesCounter : ILooseDetector, IInitializable, IDisposable, ICounter
    {
        public int MovesTotal { get; private set; }
        /// <summary>
        /// Exposed as float for ICounter but stored as int; writes through the setter truncate
        /// toward zero.
        /// </summary>
        public float Amount
        {
            get { return _movesRemaining; }
            private set { _movesRemaining = (int) value; }
        }

        public string Header
        {
            get { return "Moves"; }
        }

        public event Action OnLoose;
        public event Action OnChange;

        private readonly AddMoves _addMoves;
        private readonly SetMoves _setMoves;
        private readonly FieldGenerateComplete _generateComplete;
        private readonly SwapComplete _swapComplete;
        private int _movesRemaining = Constants.START_MOVES;

        public MovesCounter(SwapComplete swapComplete, FieldGenerateComplete generateComplete, AddMoves addMoves, SetMoves setMoves)
        {
            _addMoves = addMoves;
            _setMoves = setMoves;
            _swapComplete = swapComplete;
            _generateComplete = generateComplete;
        }

        public void Loose()
        {
            if (OnLoose != null) OnLoose();
        }

        public void Initialize()
        {
            _swapComplete.Listen(OnSwapComplete);
            _generateComplete.Listen(OnGenerateComplete);
            _addMoves.Listen(OnAddMoves);
            _setMoves.Listen(OnSetMoves);
        }

        public void Dispose()
        {
            _swapComplete.Unlisten(OnSwapComplete);
            _generateComplete.Unlisten(OnGenerateComplete);
            _addMoves.Unlisten(OnAddMoves);
            _setMoves.Unlisten(OnSetMoves);
        }

        private void OnSetMoves(int moves)
        {
            Amount = moves;
            FireOnChangeEvent();
        }
        
        private void OnGenerateComplete()
        {
            // Subtracts the multiplier from START_MOVES, so each multiplier step costs one
            // starting move.
            _movesRemaining = Constants.START_MOVES - GameParameters.Multiplier;
            if (OnChange != null) OnChange();
        }

        private void OnSwapComplete(CombinationsContainer container)
        {
            // A swap that formed no combinations costs no move.
            if (container.IsEmpty()) return;

            _movesRemaining--;
            MovesTotal++;
            FireOnChangeEvent();

            // Uses <= so a count already at zero, for example after SetMoves(0), still loses on
            // the next scoring swap. Example: 1 left goes to 0 and triggers Loose. SetMoves and
            // AddMoves never check for a loss themselves.
            if (_movesRemaining <= 0) Loose();
        }

        private void FireOnChangeEvent()
        {
            if (OnChange != null) OnChange();
        }

        private void OnAddMoves(int amount)
        {
            Amount += amount;
            FireOnChangeEvent();
        }
    }
}
