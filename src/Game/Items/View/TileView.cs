/*
 * Tile view that passes selection, colour and special type on to its injected components, while
 * reading colour and special type from its tile model. On each spawn, Initialize resets the three
 * components and then pushes the model's current colour and special type into them.
 */
using ValviNia.Game.Components.Interfaces;
using ValviNia.Game.Items.Model;
using Zenject;

namespace ValviNia.Game.Items.View
{
    /// <summary>
    /// View of a tile ("Prefabs/Items/TileView"): selection, colour and special graphics go
    /// through its sibling components; colour and special type are read from the model.
    /// </summary>
    public class TileView : ItemView, ISelectable, IColorable, ISuperable
    {
        [Inject]
        private ISelectionComponent _selection;

        [Inject]
        private IColorComponent _color;

        [Inject]
        private ISuperComponent _super;

        public ItemColor Color
        {
            // An item that does not implement IColorable makes this cast throw
            // InvalidCastException.
            get { return ((IColorable) Item).Color; }
        }

        public SuperType SuperType
        {
            get { return ((ISuperable) Item).SuperType; }
        }

        public void Select(bool active)
        {
            _selection.SetActive(active);
        }

        public void SetColor(ItemColor color)
        {
            _color.SetColor(color);
        }

        public void SetSuperType(SuperType type)
        {
            _super.SetSuperType(type);
            // Called after the type is set, so the graphics show the new type.
            _super.RefreshGraphics();
        }

        protected override void Initialize(Item item)
        {
            base.Initialize(item);
            _selection.Initialize();
            _color.Initialize();
            _super.Initialize();
            SetColor(Color);
            SetSuperType(SuperType);
        }
    }
}
