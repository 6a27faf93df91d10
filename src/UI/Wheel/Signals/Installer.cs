/*
 * Declares the wheel's three signals in a Zenject container so they can be fired and subscribed
 * to.
 */
using Zenject;

namespace ValviNia.UI.Wheel.Signals
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<RollBegin>();
            Container.DeclareSignal<RollEnd>();
            Container.DeclareSignal<GrannyIsIdle>();
        }
    }
}
