/*
 * Menu room that resets the data on every init. On the first launch only, it moves the preloader
 * from 40 to 60 to 100 around the base init, then enables sound and music, hides the preloader and
 * fires AppLoaded. Accepting exit quits the application.
 */
using System;
using ValviNia.Preloader;
using ValviNia.Signals;
using ValviNia.SoundFX;
using ValviNia.Support;
using ValviNia.UI.Windows;

using UnityEngine;
using Zenject;

namespace ValviNia.Rooms
{
	public class MenuRoom : Room
	{
		[Inject]
		private Preloader.Preloader _preloader;

		[Inject]
		private AppLoaded _appLoaded;

		private bool _firstLaunch = true;
		
		public override void Init(Action callback = null)
		{
			Data.Data.Reset();
			if (_firstLaunch)
			{
				_preloader.Set(40);
			}
			base.Init(() =>
			{
				if (_firstLaunch)
				{
					_preloader.Set(60);
				}

				// The caller's callback runs between 60 and 100, before the app counts as loaded.
				if (callback != null) callback();

				if (_firstLaunch)
				{
					_preloader.Set(100, FireLoaded);
				}
			});
		}

		public override void Exit(Action<bool> callback)
		{
			base.Exit(accept =>
			{
				if (!accept)
				{
					if (callback != null) callback(false);
					return;
				}
				
				Application.Quit();
			});
		}

		private void FireLoaded()
		{
			Sounds.Enable();
			Music.Enable();
			_preloader.Hide();
			_firstLaunch = false;
			_appLoaded.Fire();
		}
	}
}
