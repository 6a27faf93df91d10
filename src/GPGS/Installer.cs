using Zenject;

namespace ValviNia.GPGS
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            // NonLazy so the saved misc data reaches Services before any login.
            Container.Bind<Services>().AsSingle().NonLazy();
        }
    }
}
