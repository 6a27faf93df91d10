/*
 * Opens DailyWindow at most once per calendar day, after late initialization. The stored last-show
 * date is compared with today. Only an accepted close records the current time and writes the data
 * holder, so a declined window shows again on the next check that same day.
 */
using System;
using ValviNia.Extensions;
using Mitaro.Obscuring;
using ValviNia.Data;

namespace ValviNia.UI.Windows.Daily
{
    public class DailyBonus : ILateInitializable
    {
        public enum Reward
        {
            Error = -1,
            Points = 0,
            Life = 1,
            Blender = 3,
            FreeSpin = 5
        }

        private readonly CryptedDataHolder<DailyData> _daily;

        public DailyBonus(CryptedDataHolder<DailyData> daily)
        {
            _daily = daily;
        }

        public void LateInitialize()
        {
            if ( _daily.Data.LastShowTime.Date >= DateTime.Today ) return;

            WindowsManager.Open<DailyWindow>()
                .OnClose(accept =>
	            {
		            if ( !accept ) return;

		            _daily.Data.LastShowTime = DateTime.Now;
		            _daily.Write();
	            }
	        );
        }
    }
}
