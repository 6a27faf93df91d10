/*
 * A tile-view component that holds an ItemColor and can set it.
 */
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Components.Interfaces
{
    public interface IColorComponent : IComponent
    {
        ItemColor Color { get; }
        void SetColor(ItemColor color);
    }
}
