/*
 * All behaviour of this window comes from the Window base; its Init does nothing.
 */
namespace ValviNia.UI.Windows
{
	public class FaqWindow : Window
	{
		public override void Init(Parameters parameters = null)
		{
		}
	}
}
