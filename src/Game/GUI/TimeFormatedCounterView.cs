/*
 * While enabled, formats the CounterView's values as minutes:seconds by adding them as seconds to
 * midnight. For example, 75 shows "01:15", and 3700 wraps to "01:40".
 */
using ValviNia.Counters.Views;
using UnityEngine;
using System;

namespace ValviNia.Game.GUI
{
	[RequireComponent(typeof(CounterView))]
	public class TimeFormatedCounterView : MonoBehaviour
	{
		private CounterView _view;

		private void Awake()
		{
			_view = GetComponentInChildren<CounterView>();
		}

		private void OnEnable()
		{
			_view.FormatText += FormatAsTime;
		}

		private void OnDisable()
		{
			_view.FormatText -= FormatAsTime;
		}

		private string FormatAsTime(float value)
		{
			return DateTime.Today.AddSeconds(value).ToString("mm\\:ss");
		}
	}
}
