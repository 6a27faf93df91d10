/*
 * Saved time of the last daily showing; it is DateTime.MinValue until first set.
 */
using Mitaro.Obscuring;
using System;
using UnityEngine;

namespace ValviNia.Data
{
    [PrefsData]
	public class DailyData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] public DateTime LastShowTime = DateTime.MinValue;

		#endregion
	}
}
