/*
 * Zenject installer that wires up the window system. Scene objects such as the windows root and
 * the settings window are located when first resolved. The root transform is cached, and the popup
 * prefabs are instantiated under it at startup. Window prefabs in Resources are indexed by their
 * Window subclass so windows can be looked up by type. A NeedCoins signal shows a not-enough-coins
 * popup and opens the shop on its coins page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValviNia.IAPs;
using ValviNia.Languages;
using ValviNia.Signals;
using ValviNia.UI.Windows.Achievements;
using ValviNia.UI.Windows.Rate;
using ValviNia.UI.Windows.Settings;
using ValviNia.UI.Windows.Shop;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace ValviNia.UI.Windows
{
	public class Installer : Installer<Installer>
	{
		private Transform _root;

		public override void InstallBindings()
		{
			Container.BindInterfacesAndSelfTo<WindowsManager>()
				.AsSingle()
				.NonLazy();
			
			// FindRoot caches the transform in _root, so the tag search runs only on the first
			// resolve.
			Container.Bind<Transform>()
				.WithId("WindowsRoot")
				.ToSelf()
				.FromMethod(FindRoot);
			
			Container.Bind<WindowMask>()
				.ToSelf()
				.FromMethod(context => Resources.FindObjectsOfTypeAll<WindowMask>().FirstOrDefault())
				.AsSingle();

			// ToDictionary throws if two window prefabs carry the same Window subclass, so each
			// window type needs exactly one prefab.
			Container.Bind<Dictionary<Type, GameObject>>()
				.FromMethod(GetAllWindows)
				.AsSingle();

			Container.BindInterfacesAndSelfTo<Localization>()
				.AsSingle()
				.NonLazy();

			Container.Bind<SettingsWindow>()
				.ToSelf()
				.FromMethod(context => Object.FindObjectOfType<SettingsWindow>()
					.GetComponent<SettingsWindow>())
				.AsSingle();

			Container.BindInterfacesAndSelfTo<Popup>()
				.FromComponentInNewPrefabResource("Prefabs/Popups/Popup")
				.UnderTransform(FindRoot)
				.AsSingle()
				.NonLazy();

			Container.BindInterfacesAndSelfTo<RewardPopup>()
				.FromComponentInNewPrefabResource("Prefabs/Popups/RewardPopup")
				.UnderTransform(FindRoot)
				.AsSingle()
				.NonLazy();
			
			Container.BindInterfacesAndSelfTo<AchievementPopup>()
				.FromComponentInNewPrefabResource("Prefabs/Popups/AchievementPopup")
				.UnderTransform(FindRoot)
				.AsSingle()
				.NonLazy();

			Container.BindInterfacesAndSelfTo<RateWindow.Helper>()
				.AsSingle()
				.NonLazy();
			
			// When a purchase lacks coins, OnNeedCoins receives the PurchaseItem, shows the popup,
			// and opens the shop's coins page for that item.
			Container.BindSignal<PurchaseItem, NeedCoins>()
				.To(OnNeedCoins);
			
			Container.BindFactory<AchievementItem, AchievementItem.Factory>()
				.FromComponentInNewPrefabResource("Prefabs/AchievementItem");
		}

		private static IEnumerable<GameObject> GetAllWindowsPrefabs()
		{
			// LoadAll returns every asset in the folder. The filter keeps only GameObjects that
			// carry a Window component.
			return Resources.LoadAll("Prefabs/Windows")
				.Where(file =>
				{
					var gameObject = file as GameObject;
					return gameObject != null && gameObject.GetComponent<Window>() != null;
				})
				.Select(file => file as GameObject);
		}

		private void OnNeedCoins(PurchaseItem item)
		{
			Container.Resolve<Popup>()
				.SetText(Localization.GetText(LocalizationItem.MessageNotEnoughCoins))
				.Show();
			
			WindowsManager.Open<ShopWindow>(new ShopWindow.Parameters(ShopPageName.Coins, item));
		}

		private Transform FindRoot(InjectContext context)
		{
			return _root ?? (_root = GameObject.FindGameObjectWithTag("WindowsRoot").transform);
		}

		private Dictionary<Type, GameObject> GetAllWindows(InjectContext injectContext)
		{
			return GetAllWindowsPrefabs().ToDictionary(
				gameObject => gameObject.GetComponent<Window>().GetType(),
				gameObject => gameObject
			);
		}
	}
}
