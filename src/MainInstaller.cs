using ValviNia.Counters.Views;
using ValviNia.Sprites;
using ValviNia.Support;
using ValviNia.UI;
using ValviNia.UI.Windows.Daily;
using TMPro;
using UnityEngine;
using Zenject;

namespace ValviNia
{
	/// <summary>
	/// Installs the main scene: the rooms, the windows and everything the menu needs.
	/// </summary>
	public class MainInstaller : MonoInstaller<MainInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<Settings>().AsSingle();
			Container.BindInterfacesAndSelfTo<SpriteCollection>().FromResource("SpriteCollection").AsSingle();
			Container.Bind<GameObject>().WithId("Blocker").FromMethod(context => GameObject.FindGameObjectWithTag("Blocker")).AsSingle();
			// NonLazy: both keep what their static methods need, so they must be built once.
			Container.Bind<Resource>().AsSingle().NonLazy();
			Container.Bind<Mail>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<DailyBonus>().AsSingle();
			Container.Bind<Data.Data>().FromNewComponentOnNewGameObject().WithGameObjectName("Data").AsSingle().NonLazy();
			// The level labels the progress counter raises on a level up.
			Container.BindMemoryPool<TextMeshProUGUI, TextPool>()
				.FromComponentInNewPrefabResource("Prefabs/Pools/ScoresText")
				.WhenInjectedInto<ProgressCounterView>();

			Rooms.Installer.Install(Container);
			UI.Windows.Installer.Install(Container);
			SoundFX.Installer.Install(Container);
			Tools.Installer.Install(Container);
			Counters.Installer.Install(Container);
			Tutorials.Installer.Install(Container);
			Achievements.Installer.Install(Container);
			// Bound after the manager, so its Initialize reads the stored progress before the
			// watcher's start checks and changes it.
			Container.BindInterfacesAndSelfTo<AchievementsWatcher>().AsSingle();
			IAPs.Installer.Install(Container);
			Ads.Installer.Install(Container);
			Notifications.Installer.Install(Container);
		}
	}
}
