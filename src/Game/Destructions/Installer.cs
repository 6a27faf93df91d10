/*
 * Registers GroupMaker and Destroyer as single shared instances, resolvable by their own types and
 * their interfaces.
 */
namespace ValviNia.Game.Destructions
{
    public class Installer : Zenject.Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GroupMaker>().AsSingle();
            Container.BindInterfacesAndSelfTo<Destroyer>().AsSingle();
        }
    }
}
