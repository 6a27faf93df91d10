using ValviNia.Game.Signals;

namespace ValviNia.Game.Items.Model
{
	/// <summary>
	/// Coloured piece on top of a cell; a special when its SuperType is not Simple.
	/// </summary>
	public class Tile : Item, IColorable, ISuperable
	{
		public override int Cost { get { return 10; } }
		public ItemColor Color { get; private set; }
		public SuperType SuperType { get; private set; }

		public Tile(ItemChanged itemChanged) : base(itemChanged)
		{
		}

		public void SetColor(ItemColor color)
		{
			Color = color;
		}

		public void SetSuperType(SuperType type)
		{
			SuperType = type;
		}

		protected override void Initialize()
		{
			base.Initialize();
			Color = ItemColor.None;
			SuperType = SuperType.Simple;
		}
	}
}
