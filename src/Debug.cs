/*
 * Static wrappers that forward each log call to UnityEngine.Debug; the three-argument overload
 * builds its message with string.Format first.
 */
namespace ValviNia
{
	/// <summary>
	/// Stands before UnityEngine.Debug for the unqualified Debug calls in namespace ValviNia.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			UnityEngine.Debug.Log(message);
		}

		public static void Log(string format, object arg0, object arg1, object arg2)
		{
			// A format naming a placeholder index above 2 makes string.Format throw
			// FormatException, so nothing is logged.
			UnityEngine.Debug.Log(string.Format(format, arg0, arg1, arg2));
		}

		public static void LogWarning(object message)
		{
			UnityEngine.Debug.LogWarning(message);
		}

		public static void LogError(object message)
		{
			UnityEngine.Debug.LogError(message);
		}

		public static void LogException(System.Exception exception)
		{
			UnityEngine.Debug.LogException(exception);
		}
	}
}
