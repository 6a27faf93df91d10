/*
 * The two axes a combination can run along.
 */
namespace ValviNia.Game.Combinations
{
    public enum CombinationDirection
    {
        Horizontal,
        Vertical
    }
}
