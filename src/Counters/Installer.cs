/*
 * Registers each counter and Levels as singletons under their own type and interfaces. It then
 * adds conditional ICounter bindings, so each view or consumer that asks for an ICounter receives
 * its matching counter.
 */
using ValviNia.Counters.Views;
using ValviNia.Menu;
using Zenject;

namespace ValviNia.Counters
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LivesCooldownCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<LivesCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProgressCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<CoinsCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<Levels>().AsSingle();

            // This rule also gives LivesCounter the cooldown counter as its ICounter, which is how
            // lives get refilled when the cooldown runs out.
            Container.Bind<ICounter>().To<LivesCooldownCounter>().AsSingle().
                WhenInjectedInto(typeof(LivesCounter), typeof(LivesCooldownCounterView));

            Container.Bind<ICounter>().To<LivesCounter>().AsSingle().WhenInjectedInto<LivesCounterView>();
            Container.Bind<ICounter>().To<ProgressCounter>().AsSingle().WhenInjectedInto<ProgressCounterView>();
            Container.Bind<ICounter>().To<CoinsCounter>().AsSingle().WhenInjectedInto<CoinsButton>();
        }
    }
}
