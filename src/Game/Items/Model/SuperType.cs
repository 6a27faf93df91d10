namespace ValviNia.Game.Items.Model
{
	/// <summary>
	/// Numbered as the same-named CombinationType members, which GroupMaker casts to this type.
	/// </summary>
	public enum SuperType
	{
		Simple = 0,
		HLong,
		VLong,
		Cross,
		SuperLong
	}
}
