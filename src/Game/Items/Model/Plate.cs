using ValviNia.Game.Signals;

namespace ValviNia.Game.Items.Model
{
	/// <summary>
	/// Bottom layer of a cell; the level is won when all of them are gone.
	/// </summary>
	public class Plate : Item
	{
		public override int Cost { get { return 10; } }

		public Plate(ItemChanged itemChanged) : base(itemChanged)
		{
		}
	}
}
