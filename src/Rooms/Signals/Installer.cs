/*
 * Declares the three room signals in the Zenject container so they can be injected and fired:
 * ExitRoom carries a callback, RoomChanged carries the room name, and RoomIsChanging carries
 * nothing.
 */
namespace ValviNia.Rooms.Signals
{
    using System;
    using Zenject;

    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<ExitRoom>();
            Container.DeclareSignal<RoomChanged>();
            Container.DeclareSignal<RoomIsChanging>();
        }
    }

    public class ExitRoom : Signal<Action, ExitRoom>
    {
    }

    public class RoomChanged : Signal<string, RoomChanged>
    {
    }

    public class RoomIsChanging : Signal<RoomIsChanging>
    {
    }
}
