/*
 * Registers the praise feature: a non-lazy watcher bound to its interfaces, so it is built and
 * initialized at startup; the view, added to the object tagged ApprovalView; and a fixed pool of
 * three praise texts under that view.
 */
using UnityEngine;
using Zenject;
using TMPro;

namespace ValviNia.Game.Approval
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ApprovalWatcher>().AsSingle().NonLazy();
            
            Container.Bind<ApprovalView>().FromNewComponentOn(GameObject.FindWithTag("ApprovalView")).AsSingle();
            Container.BindMemoryPool<TextMeshProUGUI, ApprovalView.Pool>().WithFixedSize(3)
                .FromComponentInNewPrefabResource("Prefabs/Pools/Approval").UnderTransform(ctx => Container.Resolve<ApprovalView>().transform);
        }
    }
}
