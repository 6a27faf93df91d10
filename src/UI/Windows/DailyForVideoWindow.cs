/*
 * Offers a rewarded video in return for an extra daily pick. Tapping the button logs ad analytics
 * and shows the video. The window then closes with the video's success, which DailyWindow reads to
 * decide whether to re-enable its items.
 */
using ValviNia.Ads;
using ValviNia.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows
{
	public class DailyForVideoWindow : Window
	{
		[SerializeField] private Button _button;
		
		public override void Init(Parameters parameters = null)
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			_button.onClick.AddListener(OnButtonClick);
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			_button.onClick.RemoveAllListeners();
		}

		private void OnButtonClick()
		{
			Events.PaidAdDaily("TapJoy");
			Events.PaidAdStart("TapJoy", this);

			// Close runs inside the callback, so the window stays open until the ad reports its
			// result.
			VideoAds.Show(success =>
			{
				Events.PaidAdFinish("TapJoy", this, success ? "fully viewed" : "failed");
				if (success) Events.PaidAdDailyReward("TapJoy");

				Close(success);
			});
		}
	}
}
