/*
 * Schedules local reminders when the app is paused and cancels all of them when it resumes; it
 * listens to ApplicationPause between Initialize and Dispose. On pause it first tries a
 * lives-refilled reminder, then day-based reminders with random texts. Any reminder that falls
 * outside the daytime window is dropped.
 */
using System;
using ValviNia.Counters;
using ValviNia.Languages;
using ValviNia.Signals;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace ValviNia.Notifications
{
	public class Notificator : IInitializable, IDisposable
	{
		private const int SECONDS_IN_DAY = 86400;//60*60*24
		private readonly Pushes _pushes;
		private readonly ApplicationPause _applicationPause;
		private readonly LivesCounter _livesCounter;
		private readonly LivesCooldownCounter _livesCooldownCounter;

		public Notificator(ApplicationPause applicationPause, Pushes pushes, LivesCounter livesCounter, LivesCooldownCounter livesCooldownCounter)
		{
			_applicationPause = applicationPause;
			_pushes = pushes;
			_livesCounter = livesCounter;
			_livesCooldownCounter = livesCooldownCounter;
		}

		public void Initialize()
		{
			_applicationPause.Listen(OnPause);
		}

		public void Dispose()
		{
			_applicationPause.Unlisten(OnPause);
		}

		private void OnPause(bool pause)
		{
			if (!pause)
			{
				_pushes.CancelAllNotifications();
			}
			else
			{
				SendNotifications();
			}
		}

		private void SendNotifications()
		{
			bool livesNotificationSent = SendLivesNotification();

			var texts = new[] {LocalizationItem.LocalPush1, LocalizationItem.LocalPush2, LocalizationItem.LocalPush3, LocalizationItem.LocalPush4};
			// When the lives reminder was scheduled, day 1 is left out of the list.
			var days = livesNotificationSent ? new[] {2, 5, 7, 10, 14, 17, 21} : new[] {1, 2, 5, 7, 10, 14, 17, 21};

			foreach (int day in days)
			{
				CheckAndSendNotification(SECONDS_IN_DAY * day, Localization.GetText(texts[Random.Range(0, texts.Length)]));
			}
		}

		private bool SendLivesNotification()
		{
			// At full lives there is nothing to refill, so no lives reminder is sent.
			if (_livesCounter.Amount >= Constants.MAX_LIVES)
				return false;

			return CheckAndSendNotification(_livesCooldownCounter.GetFullCooldown(), Localization.GetText(LocalizationItem.PushLives));
		}

		private bool CheckAndSendNotification(int span, string text)
		{
			DateTime dateTime = DateTime.Now.AddSeconds(span);
			// Only hours 10 to 20 pass, that is 10:00 to 20:59 local time. Whole-day offsets keep
			// the time of day, so pausing at 15:00 schedules every day reminder and pausing at
			// 22:30 schedules none.
			if (dateTime.Hour > 9 && dateTime.Hour < 21)
			{
				_pushes.SendOneShotNotification(span, "ValviNia", text);
				return true;
			}
			return false;
		}
	}
}
