/*
 * A model item with an ItemColor that can be read and set; Tile implements it.
 */
namespace ValviNia.Game.Items.Model
{
	public interface IColorable
	{
		ItemColor Color { get; }
		void SetColor(ItemColor color);
	}
}
