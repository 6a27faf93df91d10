using Zenject;

namespace ValviNia.Notifications
{
	public class IOSPushes : Pushes, IInitializable
	{
		public override void SendOneShotNotification(int timeinSecond, string title, string message)
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			base.SendOneShotNotification(timeinSecond, title, message);
#endif
		}

		public override void SendOneShotNotification(int timeinSecond, string title, string message, int badgeNumber)
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			base.SendOneShotNotification(timeinSecond, title, message, badgeNumber);
#endif
		}

		public override void CancelAllNotifications()
		{
#if UNITY_EDITOR || UNITY_IPHONE || UNITY_ANDROID || UNITY_IOS
			base.CancelAllNotifications();
#endif
		}


		public void Initialize() {}
	}
}
