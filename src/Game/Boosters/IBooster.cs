/*
 * A counter with lock flags, an open level, a BoosterType, and a Use method taking an optional
 * callback.
 */
using System;
using ValviNia.Counters;

namespace ValviNia.Game.Boosters
{
    public interface IBooster : ICounter
    {
        bool Locked { get; }
        bool WasUnlocked { get; set; }
        int OpenLevel { get; }
        BoosterType Type { get; }
        void Use(Action callback = null);
    }
}
