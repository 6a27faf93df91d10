/*
 * Buffers values by index in memory and, under a shared lock, copies them into CachedPlayerPrefs
 * keys before emptying the buffer.
 */
using System.Collections.Generic;

namespace ValviNia.Analytics.Tracker {
	public static class TmpCache	{
		public static readonly Dictionary<int, object> Cache = new Dictionary<int, object>();
		public static object Locker = new object();

		public static void Flush() {
			lock (Locker) {
				foreach (var pair in Cache) {
					var type = pair.Value?.GetType();
					// The key is offset by the stored index, so entry 2 with lastEventIndex 10
					// becomes "event_12".
					var name = "event_" + (pair.Key + CachedPlayerPrefs.GetInt("lastEventIndex"));
					// Null values and unlisted types are skipped yet still cleared below.
					if (type == typeof(bool))
						CachedPlayerPrefs.SetBool(name, (bool) pair.Value);
					else if (type == typeof(int))
						CachedPlayerPrefs.SetInt(name, (int) pair.Value);
					else if (type == typeof(string))
						CachedPlayerPrefs.SetString(name, (string) pair.Value);
					else if (type == typeof(long))
						CachedPlayerPrefs.SetLong(name, (long) pair.Value);
					else if (type == typeof(float))
						CachedPlayerPrefs.SetFloat(name, (float) pair.Value);
				}

				Cache.Clear();
			}

		}
	}
}
