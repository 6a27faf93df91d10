/*
 * Registers the app-wide signals with the Zenject container and defines several of them. Each
 * class's generic arguments list the values passed when it fires, such as a key code or a purchase
 * item.
 */
namespace ValviNia.Signals
{
    using ValviNia.Game.Signals;
    using ValviNia.IAPs;
    using ValviNia.Tutorials;
    using ValviNia.UI.Windows;
    using UnityEngine;
    using Zenject;

    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            // A signal must be declared here before it can be injected or fired.
            Container.DeclareSignal<ViewsStable>();
            Container.DeclareSignal<AddMoves>();
            Container.DeclareSignal<WindowClose>();
            Container.DeclareSignal<WindowOpen>();
            Container.DeclareSignal<ApplicationPause>();
            Container.DeclareSignal<ApplicationClose>();
            Container.DeclareSignal<KeyPressed>();
            Container.DeclareSignal<AppLoaded>();
            Container.DeclareSignal<PurchaseStart>();
            Container.DeclareSignal<PurchaseEnd>();
            Container.DeclareSignal<NeedCoins>();
            Container.DeclareSignal<GameStart>();
            Container.DeclareSignal<SwapComplete>();
            Container.DeclareSignal<StepPassed>();
        }
    }

    public class ViewsStable : Signal<ViewsStable>
    {
    }

    public class NeedCoins : Signal<PurchaseItem, NeedCoins>
    {
    }

    public class WindowClose : Signal<Window, WindowClose>
    {
    }

    public class WindowOpen : Signal<Window, WindowOpen>
    {
    }

    public class ApplicationPause : Signal<bool, ApplicationPause>
    {
    }

    public class ApplicationClose : Signal<ApplicationClose>
    {
    }

    /// <summary>
    /// Carries the pressed Unity key code; RoomManager acts only on Escape.
    /// </summary>
    public class KeyPressed : Signal<KeyCode, KeyPressed>
    {
    }

    public class AppLoaded : Signal<AppLoaded>
    {
    }

    public class PurchaseStart : Signal<PurchaseItem, PurchaseStart>
    {
    }

    /// <summary>
    /// Fires with a success flag, the purchased item and a string, in that order.
    /// </summary>
    public class PurchaseEnd : Signal<bool, PurchaseItem, string, PurchaseEnd>
    {
    }
}
