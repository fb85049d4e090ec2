/*
 * A popup whose close button only dismisses it.
 */
namespace net.fendenor.ginrummy
{
	public class RewardedAdClosedPopup : Popup
	{		
		public void CloseButtonPressed()
		{
			Dismiss ();
		}
	}
}
