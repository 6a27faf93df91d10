/*
 * Shows the lives count, showing "99+" in a smaller font above 99. It does not call the base
 * method, so FormatText and the null checks are skipped.
 */
using System.Globalization;

namespace ValviNia.Counters.Views
{
    public class LivesCounterView : CounterView
    {
        protected override void UpdateText()
        {
            var inf = Counter.Amount > 99;
            
            AmountText.text = inf ? "99+" : Counter.Amount.ToString(CultureInfo.InvariantCulture);
            AmountText.fontSize = inf ? 38 : 45;
        }
    }
}
