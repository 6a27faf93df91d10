/*
 * Declares the game's signal types in the Zenject container. A signal must be declared before it
 * can be injected, subscribed to or fired.
 */
using Zenject;

namespace ValviNia.Game.Signals
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<SetMoves>();
            Container.DeclareSignal<SelectableItemMouseEnter>();
            Container.DeclareSignal<SelectableItemMouseDown>();
            Container.DeclareSignal<CombinationsFound>();
            // Fired by ShuffleOperation once the shuffled moves are applied to the model.
            Container.DeclareSignal<NewFieldState>();
            Container.DeclareSignal<DamageDealt>();
            Container.DeclareSignal<ViewDamaged>();
            Container.DeclareSignal<ItemChanged>();
            Container.DeclareSignal<BoosterUsed>();
            Container.DeclareSignal<GameOver>();
            Container.DeclareSignal<FieldGenerateComplete>();
        }
    }
}
