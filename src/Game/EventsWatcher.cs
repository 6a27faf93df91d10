/*
 * Forwards game signals to analytics. Initialize subscribes to the game-start and booster-used
 * signals, and Dispose unsubscribes the same handlers. Game start reports a started game. A
 * booster use reports the booster type, the used-booster count and an amount read from the moves
 * counter, or from the time counter when no moves counter was injected.
 */
using System;
using ValviNia.Analytics;
using ValviNia.Data;
using ValviNia.Game.Counters;
using ValviNia.Game.Signals;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Game
{
    public class EventsWatcher : IInitializable, IDisposable
    {
        private readonly BoosterUsed _boosterUsed;
        private readonly BoostersData _boostersData;
        private readonly MovesCounter _movesCounter;
        private readonly MovesCounter _timeCounter;
        private readonly GameStart _gameStart;

        public EventsWatcher(BoosterUsed boosterUsed, CryptedDataHolder<BoostersData> boosters,
                             [InjectOptional] MovesCounter timeCounter, [InjectOptional] MovesCounter movesCounter,
                             GameStart gameStart)
        {
            _boosterUsed = boosterUsed;
            // The boosters data is taken from the holder once, here in the constructor.
            _boostersData = boosters.Data;
            _gameStart = gameStart;
            _timeCounter = timeCounter;
            _movesCounter = movesCounter;
        }

        public void Initialize()
        {
            _gameStart.Listen(OnGameStart);
            _boosterUsed.Listen(OnBoosterUsed);
        }

        private void OnGameStart()
        {
            Events.StartGame();
        }

        public void Dispose()
        {
            _gameStart.Unlisten(OnGameStart);
            _boosterUsed.Unlisten(OnBoosterUsed);
        }

        private void OnBoosterUsed(Boosters.IBooster booster)
        {
            // Prefers the moves counter and falls back to the time counter. The amount is cast to
            // int.
            Events.UseItem(booster.Type, _boostersData.BoostersUsed,
                (int) (_movesCounter == null ? _timeCounter.Amount : _movesCounter.Amount));
        }
    }
}
