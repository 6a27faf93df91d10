/*
 * Zenject signal that passes one int to its subscribers.
 */
using Zenject;

namespace ValviNia.Game.Signals
{
    public class AddMoves : Signal<int, AddMoves>
    {
    }
}
