using System;
using ValviNia.UI;
using UnityEngine;

namespace ValviNia.Preloader
{
	/// <summary>
	/// The loading bar shown from the splashes until the menu is ready; it outlives the splash scene.
	/// </summary>
	public class Preloader : MonoBehaviour
	{
		[SerializeField] private ProgressBar _bar;

		public void Show()
		{
			gameObject.SetActive(true);
			DontDestroyOnLoad(gameObject);
			_bar.SetImmediate(0, 100, 0);
		}

		public void Set(int percent, Action callback = null)
		{
			_bar.SetValue(percent, callback);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
