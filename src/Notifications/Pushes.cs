using UnityEngine;

namespace ValviNia.Notifications
{
	public class Pushes
	{
		public virtual void SendOneShotNotification(int timeinSecond, string title, string message)
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			Debug.Log("[LocalNotificationManager] one shot notification:\n" +
					  "time:{0}\ntitle:{1}\nmessage:{2}\n", System.DateTime.Now.AddSeconds(timeinSecond), title, message);
#endif
		}

		public virtual void SendOneShotNotification(int timeinSecond, string title, string message, int badgeNumber)
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			Debug.Log("[LocalNotificationManager] one shot notification:\n" +
					  "time:{0}\ntitle:{1}\nmessage:{2}\n", System.DateTime.Now.AddSeconds(timeinSecond), title, message);

#endif
		}

		public virtual void CancelAllNotifications()
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			Debug.Log("[LocalNotificationManager]: CancelAllNotifications");
#endif
		}
	}
}
