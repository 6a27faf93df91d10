/*
 * Registers the analytics services with Zenject: the tracker from a prefab resource, the event
 * factory routed to CustomFactory, and Filler and Events as non-lazy singletons whose constructors
 * run at startup and set the static state.
 */
using ValviNia.Analytics.Tracker;

using Zenject;

namespace ValviNia.Analytics
{
    public class Installer : Installer<Installer>
    {
        #region Public Methods

        public override void InstallBindings()
        {
            Container.Bind<EventTracker>().FromComponentInNewPrefabResource("Prefabs/EventTracker")
                     .WithGameObjectName("EventTracker").AsSingle().NonLazy();

            Container.BindFactory<Event, Event.Factory>().FromFactory<Event.CustomFactory>();

            Container.BindInterfacesAndSelfTo<Filler>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Events>().AsSingle().NonLazy();
        }
        #endregion
    }
}
