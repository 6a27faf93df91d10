/*
 * A tile-view component that holds a SuperType, sets it and redraws its graphics on request.
 */
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Components.Interfaces
{
    public interface ISuperComponent : IComponent
    {
        SuperType SuperType { get; }
        void SetSuperType(SuperType type);
        void RefreshGraphics();
    }
}
