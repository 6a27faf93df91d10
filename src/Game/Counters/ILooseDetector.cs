/*
 * Offers a single OnLoose event for code that reacts to a loss.
 */
using System;

namespace ValviNia.Game.Counters
{
    public interface ILooseDetector
    {
        event Action OnLoose;
    }
}
