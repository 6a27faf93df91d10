/*
 * Schedules and clears local notifications on Android through a Java plugin, then lets the base
 * class log the same call. The plugin instance is fetched lazily and cached. Each plugin call has
 * its own try block, so a failure is only logged and the base call still runs.
 */
using UnityEngine;

namespace ValviNia.Notifications
{
	public class AndroidPushes : Pushes
	{
		private AndroidJavaObject _pushwoosh;

		public override void SendOneShotNotification(int timeinSecond, string title, string message)
		{
			try
			{
				GetNotificationPlugin();

				// Only the message and the delay reach the plugin; the title is used only by the
				// base log.
				_pushwoosh.Call("scheduleLocalNotification", message, timeinSecond);

			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}

			base.SendOneShotNotification(timeinSecond, title, message);
		}

		public override void SendOneShotNotification(int timeinSecond, string title, string message, int badgeNumber)
		{
			try
			{
				GetNotificationPlugin();

				_pushwoosh.Call("scheduleLocalNotification", message, timeinSecond);

			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			base.SendOneShotNotification(timeinSecond, title, message, badgeNumber);
		}

		public override void CancelAllNotifications()
		{
			try
			{
				GetNotificationPlugin();

				_pushwoosh.Call("clearLocalNotifications");

			}
			catch (System.Exception err)
			{
				Debug.LogException(err);
			}

			base.CancelAllNotifications();
		}

		private void GetNotificationPlugin()
		{
			try
			{
				// Cached after the first successful lookup. A failed lookup leaves the field null,
				// so the next call tries again.
				if (_pushwoosh != null) return;

				using (var pushWoosh = new AndroidJavaClass("com.arellomobile.android.push.PushwooshProxy"))
					_pushwoosh = pushWoosh.CallStatic<AndroidJavaObject>("instance");
			}
			catch (System.Exception err)
			{
				Debug.LogException(err);
			}
		}

	}
}
