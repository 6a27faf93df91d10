/*
 * Shows the cooldown seconds, replacing them with "FULL" when the counter reports zero or less.
 */
namespace ValviNia.Counters.Views
{
    public class LivesCooldownCounterView : CounterView
    {
        protected override void UpdateText()
        {
            base.UpdateText();

            if (Counter.Amount <= 0)
            {
                AmountText.text = "FULL";
            }
        }
    }
}
