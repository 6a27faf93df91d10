/*
 * Zenject signal that passes one Item to its subscribers.
 */
using ValviNia.Game.Items.Model;
using Zenject;

namespace ValviNia.Game.Signals
{
    public class SelectableItemMouseDown : Signal<Item, SelectableItemMouseDown>
    {
    }
}
