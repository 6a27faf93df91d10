/*
 * Tells the two item kinds apart: Tile on top and Plate beneath.
 */
namespace ValviNia.Game.Items.Model
{
	public enum ItemType
	{
		Tile,
		Plate
	}
}
