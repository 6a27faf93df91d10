/*
 * Sets up the wheel scene's container. It rebinds IInstantiator to this container and declares the
 * wheel signals. It binds Wheel as a singleton, including its IInitializable and IDisposable
 * interfaces so Zenject calls Initialize and Dispose, and it resolves WheelGranny and RollButton
 * by searching the loaded scene.
 */
namespace ValviNia.UI.Wheel
{
    using Zenject;
    using Signals;

    public class WheelInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Rebind<IInstantiator>().FromInstance(Container).AsSingle();

            Installer<Signals.Installer>.Install(Container);

            Container.BindInterfacesAndSelfTo<Wheel>().AsSingle();

            // FindObjectOfType runs on first resolve and returns null if no active instance
            // exists.
            Container.Bind<Ambient.WheelGranny>()
                .ToSelf()
                .FromMethod(context => FindObjectOfType<Ambient.WheelGranny>())
                .AsSingle();
            
            Container.Bind<RollButton>()
                .ToSelf()
                .FromMethod(context => FindObjectOfType<RollButton>())
                .AsSingle();
            
            Installer<ReInstaller>.Install(Container);
        }
    }
}
