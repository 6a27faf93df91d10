/*
 * One board square holding a plate in Bottom and a tile in Item. The copy constructor shares the
 * same item objects. Damage hits the plate and, unless bottomOnly, the tile.
 */
namespace ValviNia.Game.Items.Model
{
	public class Cell
	{
		public readonly Coords Position;
		public Item Bottom { get; set; }
		public Item Item { get; set; }

		public Cell()
		{
		}

		public Cell(int i, int j)
		{
			Position = new Coords(i, j);
		}

		public Cell(Cell original)
		{
			Position = original.Position;
			Item = original.Item;
			Bottom = original.Bottom;
		}

		public void Damage(bool bottomOnly = false)
		{
			if (Bottom != null)
				Bottom.Damage();
			if (Item != null && !bottomOnly)
				Item.Damage();
		}

		public override string ToString()
		{
			// Assumes Item is set.
			return Item.ToString();
		}
	}
}
