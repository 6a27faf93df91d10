/*
 * Zenject signal that passes a CombinationsContainer to its subscribers.
 */
using ValviNia.Game.Combinations;
using Zenject;

namespace ValviNia.Game.Signals
{
    public class CombinationsFound : Signal<CombinationsContainer, CombinationsFound>
    {
    }
}
