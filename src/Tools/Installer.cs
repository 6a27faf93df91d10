/*
 * Zenject installer that resolves the root MonoView's game object and adds GuiDrawer and
 * FpsDisplay to it as single, non-lazy components, so both exist as soon as the container starts.
 */
using UnityEngine;
using Zenject;

namespace ValviNia.Tools
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            var rootGameObject = Container.Resolve<MonoView>().gameObject;
            
            Container.BindInterfacesAndSelfTo<ActionRecords>().AsSingle();
            Container.Bind<GuiDrawer>().FromNewComponentOn(rootGameObject).AsSingle().NonLazy();
            Container.Bind<FpsDisplay>().FromNewComponentOn(rootGameObject).AsSingle().NonLazy();
        }
    }
}
