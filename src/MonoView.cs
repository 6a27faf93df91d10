/*
 * Forwards Unity application callbacks to injected signals. Quitting fires ApplicationClose, and
 * pausing or resuming fires ApplicationPause plus the matching analytics Events call. Key presses
 * fire KeyPressed.
 */
using ValviNia.Analytics;
using ValviNia.Signals;
using UnityEngine;
using Zenject;

namespace ValviNia
{
	public class MonoView : MonoBehaviour
	{
		[Inject]
		private ApplicationPause _applicationPause;

		[Inject]
		private ApplicationClose _applicationClose;

		[Inject]
		private KeyPressed _keyPressed;

		private void OnApplicationQuit()
		{
			_applicationClose.Fire();
		}

		private void OnApplicationPause(bool pauseStatus)
		{
			_applicationPause.Fire(pauseStatus);

			if (pauseStatus)
			{
				Events.AppDeactivate();
			}
			else
			{
				Events.AppActivate();
			}
		}

		private void OnGUI ()
		{
			var e = UnityEngine.Event.current;
			if (e.type != EventType.KeyDown) return;
			// KeyDown events that carry only a typed character have KeyCode.None and are skipped
			// here.
			if (e.keyCode == KeyCode.None) return;

			_keyPressed.Fire(e.keyCode);
		}
	}
}
