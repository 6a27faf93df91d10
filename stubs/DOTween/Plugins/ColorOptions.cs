// Stands in for DOTween's ColorOptions plugin options (named by an alias in the cheats menu).
namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }
}
