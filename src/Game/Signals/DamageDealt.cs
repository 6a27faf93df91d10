/*
 * Zenject signal with no arguments; firing it carries no data.
 */
using Zenject;

namespace ValviNia.Game.Signals
{
    public class DamageDealt : Signal<DamageDealt>
    {
    }
}
