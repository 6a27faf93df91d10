/*
 * Zenject signal that passes an IBooster to its subscribers.
 */
using ValviNia.Game.Boosters;
using Zenject;

namespace ValviNia.Game.Signals
{
    public class BoosterUsed : Signal<IBooster, BoosterUsed>
    {
    }
}
