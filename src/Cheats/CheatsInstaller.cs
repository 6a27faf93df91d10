using UnityEngine;
using Zenject;

namespace ValviNia.Cheats
{
    public class CheatsInstaller : MonoInstaller<CheatsInstaller>
    {
        [SerializeField] private Block[] _blocksPrefabs;
        [SerializeField] private CheatsMenu _menu;

        public override void InstallBindings()
        {
            // CheatsMenu.Construct receives this prefab array.
            Container.BindInstance(_blocksPrefabs);
            // The dark screen behind the panel; Main, which binds the windows' one, loads later.
            Container.Bind<UI.WindowMask>().FromComponentInHierarchy().AsSingle();

            // The menu is a scene object, so it is injected explicitly.
            Container.Inject(_menu);
        }
    }
}
