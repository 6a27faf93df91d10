/*
 * A model item with a SuperType that can be read and set; Tile implements it.
 */
namespace ValviNia.Game.Items.Model
{
	public interface ISuperable
	{
		SuperType SuperType { get; }
		void SetSuperType(SuperType type);
	}
}
