/*
 * A tile-view component that one flag turns on or off.
 */
namespace ValviNia.Game.Components.Interfaces
{
    public interface ISelectionComponent : IComponent
    {
        void SetActive(bool active);
    }
}
