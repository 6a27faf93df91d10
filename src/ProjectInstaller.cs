/*
 * Sets up project-wide services at startup. Groups of bindings are handed to per-area installers,
 * and helper objects are created on their own GameObjects. NonLazy bindings are built right away,
 * so they are available from the first frame.
 */
using System.Linq;
using ValviNia.Analytics;
using ValviNia.Config;
using ValviNia.Game;
using ValviNia.GPGS;
using ValviNia.Preloader;
using ValviNia.Signals;
using ValviNia.Support;
using ValviNia.Data;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia
{
	public class ProjectInstaller : MonoInstaller<ProjectInstaller>
	{
		public override void InstallBindings()
		{
			Container.Rebind<IInstantiator>().FromInstance(Container).AsSingle();

			// FindObjectsOfTypeAll also finds inactive objects. If none is present, this resolves
			// to null.
			Container.Bind<Preloader.Preloader>().ToSelf().FromMethod(context => Resources.FindObjectsOfTypeAll<Preloader.Preloader>().FirstOrDefault()).AsSingle();

			Container.Bind<DeviceIdBridge>().ToSelf().FromNewComponentOnNewGameObject().WithGameObjectName("DeviceIdBridge").AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<DeviceInfo>().AsSingle().NonLazy();

			Analytics.Installer.Install(Container);
			GPGS.Installer.Install(Container);
			Data.Installer.Install(Container);
			Signals.Installer.Install(Container);
			ComponentsInstaller.Install(Container);

			Container.Bind<Config.Config>().FromResource("Config").AsSingle();

			// Created on its own GameObject so that Unity's application callbacks reach the
			// signals from startup.
			Container.Bind<MonoView>().ToSelf().FromNewComponentOnNewGameObject().WithGameObjectName("MonoView").AsSingle().NonLazy();
		}
	}
}
