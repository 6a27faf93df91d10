/*
 * Offers an OnWin event and a Win method for declaring a win.
 */
using System;

namespace ValviNia.Game.Counters
{
    public interface IWinDetector
    {
        event Action OnWin;
        void Win();
    }
}
