/*
 * Names the three boosters that IBooster.Type reports: Pin, Turner and Blender.
 */
namespace ValviNia.Game.Boosters
{
    public enum BoosterType
    {
        Pin,
        Turner,
        Blender
    }
}
