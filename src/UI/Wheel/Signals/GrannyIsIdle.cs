/*
 * Zenject signal with no payload, declared by the wheel signals installer.
 */
namespace ValviNia.UI.Wheel.Signals
{
    using Zenject;

    public class GrannyIsIdle : Signal<GrannyIsIdle>
    {
    }
}
