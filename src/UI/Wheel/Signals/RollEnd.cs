/*
 * Zenject signal carrying a wheel Reward, declared by the wheel signals installer.
 */
namespace ValviNia.UI.Wheel.Signals
{
    using Zenject;

    public class RollEnd : Signal<Wheel.Reward, RollEnd>
    {

    }
}
