namespace ValviNia.Game.Items.Model
{
	/// <summary>
	/// The six colours are 0..5 (drawn with Random.Range(0, 6) and sent to the Animator as ints).
	/// </summary>
	public enum ItemColor
	{
		None = -1,
		Red,
		Blue,
		Green,
		Purple,
		Orange,
		Yellow
	}
}
