using System;
using System.Collections.Generic;
using ValviNia.Signals;
using UnityEngine;
using Zenject;

namespace ValviNia.UI.Windows
{
	/// <summary>
	/// Opens windows from the prefabs under Resources/Prefabs/Windows, keeps the opened ones and
	/// fires WindowOpen and WindowClose. Sub-scenes re-inject it, so their windows get their bindings.
	/// </summary>
	public class WindowsManager
	{
		private static WindowsManager _instance;
		private static readonly List<Window> _opened = new List<Window>();

		[Inject] private IInstantiator _instantiator;
		[Inject] private Dictionary<Type, GameObject> _prefabs;
		[Inject(Id = "WindowsRoot")] private Transform _root;
		[Inject] private WindowMask _mask;

		public WindowsManager(WindowOpen windowOpen, WindowClose windowClose)
		{
			_instance = this;
			_opened.Clear();
			WindowOpen = windowOpen;
			WindowClose = windowClose;
		}

		public static WindowOpen WindowOpen { get; private set; }

		public static WindowClose WindowClose { get; private set; }

		public static bool AnyOpened
		{
			get { return _opened.Count > 0; }
		}

		public static T Open<T>(Window.Parameters parameters = null) where T : Window
		{
			var window = _instance._instantiator.InstantiatePrefabForComponent<T>(_instance._prefabs[typeof(T)], _instance._root);

			if (!AnyOpened)
			{
				_instance._mask.Show(0.5f, 0.2f);
			}

			_opened.Add(window);
			WindowOpen.Fire(window);

			window.Init(parameters);
			window.Blocker.SetActive(true);
			window.Show(() => window.Blocker.SetActive(false));

			return window;
		}

		/// <summary>
		/// Called by the window once it is gone: listeners see it closed before its callbacks run.
		/// </summary>
		public static void Closed(Window window, bool accept, Action<bool> callback)
		{
			_opened.Remove(window);
			WindowClose.Fire(window);

			if (callback != null) callback(accept);

			if (!AnyOpened)
			{
				_instance._mask.Hide(0.2f);
			}
		}
	}
}
