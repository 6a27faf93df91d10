/*
 * Registers the game's counters as single instances and routes the shared ICounter interface to
 * the right one for each consumer. Booster views are told apart by their own Type. The game mode
 * picks which counter takes the ILooseDetector role and feeds the moves/time view: MovesCounter in
 * Classic, TimeCounter in TimeTrial.
 */
using System;
using ValviNia.Counters;
using ValviNia.Counters.Views;
using ValviNia.Game.Boosters;
using ValviNia.Game.GUI;
using ValviNia.Menu;
using Zenject;

namespace ValviNia.Game.Counters
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ItemsCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<MovesCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<TimeCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<ScoresCounter>().AsSingle();

            Container.BindInterfacesAndSelfTo<Pin>().AsSingle();
            Container.BindInterfacesAndSelfTo<CookingTurner>().AsSingle();
            Container.BindInterfacesAndSelfTo<Blender>().AsSingle();
            Container.BindInterfacesAndSelfTo<CoinsCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<LivesCooldownCounter>().AsSingle();
            Container.BindInterfacesAndSelfTo<LivesCounter>().AsSingle();

            // Zenject's AsSingle on the same concrete type yields one shared instance, so each
            // view reads the same counter the game logic updates.
            Container.Bind<ICounter>().To<ScoresCounter>().AsSingle().WhenInjectedInto<ScoresCounterView>();
            Container.Bind<ICounter>().To<Pin>().AsSingle().When(context => ViewNeedsBooster(context, BoosterType.Pin));
            Container.Bind<ICounter>().To<CookingTurner>().AsSingle().When(context => ViewNeedsBooster(context, BoosterType.Turner));
            Container.Bind<ICounter>().To<Blender>().AsSingle().When(context => ViewNeedsBooster(context, BoosterType.Blender));
            Container.Bind<ICounter>().To<CoinsCounter>().AsSingle().WhenInjectedInto<CoinsButton>();
            // LivesCounter itself receives the cooldown counter as its ICounter, and so does the
            // cooldown view.
            Container.Bind<ICounter>().To<LivesCooldownCounter>().AsSingle().WhenInjectedInto(typeof(LivesCounter), typeof(LivesCooldownCounterView));
            Container.Bind<ICounter>().To<LivesCounter>().AsSingle().WhenInjectedInto<LivesCounterView>();

            switch (GameParameters.Mode)
            {
                case GameMode.Classic:
                    // MovesCounter and TimeCounter both implement ILooseDetector, so
                    // BindInterfacesAndSelfTo above registered both of them. Rebind replaces those
                    // bindings with the one counter for the current mode.
                    Container.Rebind<ILooseDetector>().To<MovesCounter>().AsSingle();
                    Container.Bind<ICounter>().To<MovesCounter>().AsSingle().WhenInjectedInto<MovesTimeCounterView>();
                    break;
                case GameMode.TimeTrial:
                    Container.Rebind<ILooseDetector>().To<TimeCounter>().AsSingle();
                    Container.Bind<ICounter>().To<TimeCounter>().AsSingle().WhenInjectedInto<MovesTimeCounterView>();
                    break;
                default:
                    // Any other mode stops installation with an exception.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static bool ViewNeedsBooster(InjectContext context, BoosterType type)
        {
            // ObjectInstance is the object receiving the injection; anything that is not a
            // BoosterView gets no match.
            var view = context.ObjectInstance as BoosterView;
            return view != null && view.Type == type;
        }
    }
}
