// Stands in for Zenject's installers: Installer<TDerived>.Install(container) and MonoInstaller.
using UnityEngine;

namespace Zenject
{
	public abstract class Installer<TDerived> where TDerived : Installer<TDerived>
	{
		[Inject]
		private DiContainer _container;

		protected DiContainer Container => _container;

		public abstract void InstallBindings();

		public static void Install(DiContainer container)
		{
			container.Instantiate<TDerived>().InstallBindings();
		}
	}

	// A context runs the MonoInstaller components on its own GameObject, in component order.
	public abstract class MonoInstaller : MonoBehaviour
	{
		internal DiContainer InstallContainer;

		protected DiContainer Container => InstallContainer;

		public abstract void InstallBindings();
	}

	public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
	{
	}
}
