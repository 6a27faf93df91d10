/*
 * An item view that one flag shows as selected or not.
 */
namespace ValviNia.Game.Items.View
{
    public interface ISelectable
    {
        void Select(bool active);
    }
}
