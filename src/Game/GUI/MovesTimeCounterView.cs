/*
 * When the counter is a TimeCounter, adds the minutes:seconds formatter and switches the header to
 * the Time text before base Start runs.
 */
using ValviNia.Languages;
using ValviNia.Counters.Views;
using ValviNia.Game.Counters;
using UnityEngine;

namespace ValviNia.Game.GUI
{
	public class MovesTimeCounterView : CounterView
	{
		[SerializeField] private LocalizedText _header;
		
		protected override void Start()
		{
			if (Counter is TimeCounter)
			{
				gameObject.AddComponent<TimeFormatedCounterView>();
				_header.Item = LocalizationItem.Time;
				_header.UpdateText();			
			}
			
			base.Start();
		}
	}
}
