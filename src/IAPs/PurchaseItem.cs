/*
 * These are the items the shop sells, plus None for no specific item.
 */
namespace ValviNia.IAPs
{
	public enum PurchaseItem
	{
		None,
		Coins400,
		Coins1000,
		Coins5000,
		Coins10000,
		Life5,
		Life10,
		Life50,
		Pin,
		Blender,
		Turner,
		Moves15,
		Spin
	}
}
