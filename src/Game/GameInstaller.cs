/*
 * Scene installer for the game. Rebinds IInstantiator to this container and registers the hint,
 * shuffler, combinator, move finder, idle animation and watchers as singletons. It then runs each
 * sub-installer and binds the Move factory. GameParameters holds the mode and multiplier as static
 * values, with TimeTrial as the default mode.
 */
using ValviNia.Data;
using ValviNia.Extensions;
using static ValviNia.GPGS.Leaderboards;
using ValviNia.Game.Approval;
using ValviNia.Game.Combinations;
using ValviNia.Game.Components;
using ValviNia.Game.Counters;
using ValviNia.Game.Field;
using ValviNia.Game.Operations;
using ValviNia.Game.Pools;
using ValviNia.Game.Signals;
using ValviNia.Game.Destructions;
using ValviNia.UI;
using TMPro;
using UnityEngine;
using Zenject;

namespace ValviNia.Game
{
	public class GameInstaller : MonoInstaller<GameInstaller>
	{
		public override void InstallBindings()
		{
			Container.Rebind<IInstantiator>().FromInstance(Container).AsSingle();
			Container.BindInterfacesAndSelfTo<Hint>().AsSingle();
			Container.BindInterfacesAndSelfTo<Shuffler>().AsSingle();
			Container.BindInterfacesAndSelfTo<Combinator>().AsSingle();
			Container.BindInterfacesAndSelfTo<MovesFinder>().AsSingle();
			Container.BindInterfacesAndSelfTo<IdleAnimation>().AsSingle();
			Container.Bind<Transform>().WithId("ItemsRoot")
				.FromMethod(context => GameObject.FindGameObjectWithTag("ItemsRoot").transform).AsSingle();
			// Starts with 5 texts from the ScoresText prefab resource, doubles when exhausted, and
			// is injected only into ScoresCounterView.
			Container.BindMemoryPool<TextMeshProUGUI, TextPool>()
				.WithInitialSize(5).ExpandByDoubling()
				.FromComponentInNewPrefabResource("Prefabs/Pools/ScoresText")
				.WhenInjectedInto<GUI.ScoresCounterView>();

			// NonLazy builds the watchers during install even if nothing requests them.
			Container.BindInterfacesAndSelfTo<Watcher>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<AchievementsWatcher>().AsSingle().NonLazy();
			Container.BindInterfacesAndSelfTo<EventsWatcher>().AsSingle().NonLazy();

			Approval.Installer.Install(Container);
			Counters.Installer.Install(Container);
			Field.Installer.Install(Container);
			Pools.Installer.Install(Container);
			Signals.Installer.Install(Container);
			Destructions.Installer.Install(Container);
			Operations.Installer.Install(Container);
			Components.Installer.Install(Container);
			// Move.Factory builds a move from an item and its target coords, as
			// Generator.FillField uses it.
			Container.BindFactory<Items.Model.Item, Items.Model.Coords, Move, Move.Factory>();
			ReInstaller.Install(Container);
		}
	}

	public static class GameParameters
	{
		public static GameMode Mode = GameMode.TimeTrial;
		public static int Multiplier;
	}
}
