/*
 * Binds room management: RoomManager as a singleton created at startup, the rooms in the scene,
 * and the transform tagged LoadingIndicator.
 */
using ValviNia.Rooms.Signals;
using UnityEngine;
using Zenject;

namespace ValviNia.Rooms
{
	public class Installer : Installer<Installer>
	{
		public override void InstallBindings()
		{
			Signals.Installer.Install(Container);
			Container.BindInterfacesAndSelfTo<RoomManager>().AsSingle().NonLazy();
			// There is no AsSingle, so each resolution searches the scene again, and only active
			// Room objects are found.
			Container.Bind<Room[]>().ToSelf().FromMethod(FindAllScenes);
			Container.Bind<Transform>().WithId("LoadingIndicator").ToSelf().FromMethod(context => GameObject.FindGameObjectWithTag("LoadingIndicator").transform).AsSingle();
		}

		private Room[] FindAllScenes(InjectContext injectContext)
		{
			return Object.FindObjectsOfType<Room>();
		}
	}
}
