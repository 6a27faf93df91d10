/*
 * Grants a fixed number of coins, 20 unless set in the inspector, after a fully watched video. The
 * button is interactable only when VideoAds.Ready, checked on enable and after each video.
 */
using ValviNia.Ads;
using ValviNia.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia.UI.Windows.Shop
{
	/// <summary>
	/// The shop's coins-for-a-video button; it works while a video is ready.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class FreeButton : MonoBehaviour
	{
		[SerializeField] private int _coins = 20;

		private void Start()
		{
			// The listener is added in Start rather than OnEnable, so it is added once for the
			// component's life.
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		private void OnEnable()
		{
			GetComponent<Button>().interactable = VideoAds.Ready;
		}

		private void OnClick()
		{
			Events.PaidAdShop(VideoAds.PLUGIN_NAME);
			Events.PaidAdStart(VideoAds.PLUGIN_NAME, this);

			VideoAds.Show(success =>
			{
				Events.PaidAdFinish(VideoAds.PLUGIN_NAME, this, success ? "fully viewed" : "failed");

				GetComponent<Button>().interactable = VideoAds.Ready;

				if (!success) return;

				Events.PaidAdCoinReward(VideoAds.PLUGIN_NAME, _coins);
				// Coins reach the model only when ShowView invokes this callback, not at the
				// moment the reward is granted.
				Resource.ShowView(Resource.Type.Coins, _coins, () => Resource.AddModel(Resource.Type.Coins, _coins));
			});
		}
	}
}
