using System;

namespace ValviNia.Extensions
{
	public static class TimeExtensions
	{
		private static DateTime _lastCheck = DateTime.UtcNow;

		/// <summary>
		/// Seconds since the previous read (the first read counts from startup).
		/// </summary>
		public static double PlayedSinceLastCheck
		{
			get
			{
				var now = DateTime.UtcNow;
				var played = (now - _lastCheck).TotalSeconds;
				_lastCheck = now;
				return played;
			}
		}
	}
}
