/*
 * Picks the Pushes implementation by the running platform. Android and iPhone get their own
 * subclass, also bound as Pushes so that Notificator receives it; other platforms get the base
 * class, which only logs. Notificator is NonLazy, so it is built and starts listening during
 * install.
 */
using UnityEngine;
using Zenject;

namespace ValviNia.Notifications
{
	public class Installer : Installer<Installer>
	{
		public override void InstallBindings()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					Container.BindInterfacesAndSelfTo<AndroidPushes>().AsSingle();
					Container.Bind<Pushes>().To<AndroidPushes>().AsSingle();
					break;
				case RuntimePlatform.IPhonePlayer:
					Container.BindInterfacesAndSelfTo<IOSPushes>().AsSingle();
					Container.Bind<Pushes>().To<IOSPushes>().AsSingle();
					break;
				default:
					Container.BindInterfacesAndSelfTo<Pushes>().AsSingle();
					break;
			}
			Container.BindInterfacesAndSelfTo<Notificator>().AsSingle().NonLazy();
		}
	}
}
