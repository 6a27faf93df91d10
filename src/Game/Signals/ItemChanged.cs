/*
 * Zenject signal that passes the affected Item to its subscribers.
 */
using ValviNia.Game.Items.Model;
using Zenject;

namespace ValviNia.Game.Signals
{
    public class ItemChanged : Signal<Item, ItemChanged>
    {
    }
}
