using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class StatefulConfirmPopup : ConfirmPopup
	{
		/// <summary>
		/// Only the JackpotDontAskAgainState state is persisted; this key is shared by every instance whatever
		/// its confirmState.
		/// </summary>
		private static string jackpotDontAskAgainStatePlayerPrefsKey = "jackpotDontAskAgainStatePlayerPrefsKey";

		public Image checkImage;

		private ConfirmState confirmState;

		private bool stateChecked;

		public void OnStateButtonPressed()
		{
			stateChecked = !stateChecked;
			checkImage.enabled = stateChecked;
		}

		public void YesButtonPressed()
		{
			// The preference is written only on Yes; a checked box followed by any other way out
			// is not remembered.
			if (stateChecked)
			{
				PlayerPrefs.SetInt(jackpotDontAskAgainStatePlayerPrefsKey, 1);
			}
			base.YesButtonPressed();
		}

		/// <summary>
		/// Returns true only for JackpotDontAskAgainState after a Yes with the box checked; every other state
		/// always returns false.
		/// </summary>
		public static bool ConfirmStateAlreadyChecked(ConfirmState confirmState)
		{
			if (confirmState == ConfirmState.JackpotDontAskAgainState)
			{
				return PlayerPrefs.GetInt(jackpotDontAskAgainStatePlayerPrefsKey, 0) == 1;
			}
			return false;
		}
	}
}
