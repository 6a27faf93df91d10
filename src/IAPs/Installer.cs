/*
 * Binds the shop, billing wrapper and shop event watcher as singles; the watcher is NonLazy, so it
 * is built at startup.
 */
using ValviNia.Analytics;
using Zenject;

namespace ValviNia.IAPs
{
	public class Installer : Installer<Installer>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<OpenIABShop>().AsSingle();
			Container.BindInterfacesAndSelfTo<OpenIABWrapper>().AsSingle();
			Container.BindInterfacesAndSelfTo<ShopEventsWatcher>().AsSingle().NonLazy();
		}
	}
}
