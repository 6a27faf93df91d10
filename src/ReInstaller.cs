/*
 * Runs injection again on singletons that are already resolved, using this container, so their
 * [Inject] members pick up the bindings this container holds.
 */
using ValviNia.Data;
using ValviNia.Rooms;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Settings;
using Zenject;

namespace ValviNia
{
	public class ReInstaller : Installer<ReInstaller>
	{
		public override void InstallBindings()
		{
			Container.Inject(Container.Resolve<WindowsManager>());
			Container.Inject(Container.Resolve<RoomManager>());
			Container.Inject(Container.Resolve<SettingsWindow>());
			Container.Inject(Container.Resolve<Synchronizer>());
			Container.Inject(Container.Resolve<RoomManager>());
		}
	}
}
