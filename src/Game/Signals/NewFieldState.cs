/*
 * Zenject signal with no data, fired after a shuffle rewrites the field.
 */
using Zenject;

namespace ValviNia.Game.Signals
{
    public class NewFieldState : Signal<NewFieldState>
    {
    }
}
