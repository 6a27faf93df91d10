/*
 * Small LINQ-style helpers: ForEach over any sequence, optionally with a running index, conversion
 * to a Stack or Queue, a call made only on a non-null value, and Unix seconds from a DateTime.
 */
using System;
using System.Collections.Generic;

namespace ValviNia.Extensions
{
	public static class CommonExtensions
	{
		public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			foreach (var item in source)
			{
				action(item);
			}
		}

		public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
		{
			var index = 0;
			foreach (var item in source)
			{
				// The index starts at 0 and grows after each call, so three items get 0, 1 and 2.
				action(item, index++);
			}
		}

		/// <summary>
		/// The Stack constructor pushes items in order, so the sequence's last item ends up on top.
		/// </summary>
		public static Stack<T> ToStack<T>(this IEnumerable<T> source)
		{
			return new Stack<T>(source);
		}

		public static Queue<T> ToQueue<T>(this IEnumerable<T> source)
		{
			return new Queue<T>(source);
		}

		public static void IfNotNull<T>(this T value, Action<T> action) where T : class
		{
			if (value != null) action(value);
		}

		public static double ToUnixTimeStamp(this DateTime time)
		{
			// Converts to UTC first, so local and UTC forms of one instant give the same seconds;
			// one minute past the epoch gives 60.
			return (time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}
}
