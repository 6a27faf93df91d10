/*
 * Adds new selection, colour and super components on the same GameObject as the object they are
 * injected into. Each is bound both as its own type and as its interfaces.
 */
namespace ValviNia.Game.Components
{
    public class Installer : Zenject.Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<DefaultSelectionComponent>().FromNewComponentSibling();
            Container.BindInterfacesAndSelfTo<DefaultColorComponent>().FromNewComponentSibling();
            Container.BindInterfacesAndSelfTo<DefaultSuperComponent>().FromNewComponentSibling();
        }
    }
}
