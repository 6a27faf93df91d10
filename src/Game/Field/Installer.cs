/*
 * Registers the field model, its view, the generator and FieldController as single instances. Also
 * supplies the "SEED" value the Generator takes: -1 by default, or a fixed 352927578 while the
 * stored tutorial data does not list ForthStep as passed.
 */
using ValviNia.Data;
using ValviNia.Tutorials;
using Mitaro.Obscuring;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Field
{
	public class Installer : Installer<Installer>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<Field>().AsSingle();
			Container.BindInterfacesAndSelfTo<Field.View>().AsSingle();

			Container.BindInterfacesAndSelfTo<Generator>().AsSingle();

			Container.BindInstance(-1).WithId("SEED");
			Container.BindInstance(352927578).WithId("SEED")
				.When(ctx =>
					!Container.Resolve<CryptedDataHolder<TutorialsData>>().Data.StepsPassed.Contains(typeof(ForthStep)));

			Container.BindInterfacesAndSelfTo<FieldController>().AsSingle();
		}
	}
}
