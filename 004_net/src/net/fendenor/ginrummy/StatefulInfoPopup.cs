/*
 * Shows an info popup with a "don't show again" checkbox that is stored in PlayerPrefs under a key
 * set by the caller; ShouldShow reads that key to decide whether to present it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace net.fendenor.ginrummy
{
	public class StatefulInfoPopup : InfoPopup
	{
		[SerializeField]
		private Toggle checkBox = null;

		[SerializeField]
		private TextMeshProUGUI checkBoxText = null;

		private string stateKey;

		public void DefaultButtonPressed()
		{
			// SetStateKey must be called first, since the flag is written under stateKey.
			if (checkBox.isOn)
			{
				PlayerPrefs.SetInt(stateKey, 1);
			}
			base.DefaultButtonPressed();
		}

		public void SetCheckBoxText(string text)
		{
			checkBoxText.text = text;
		}

		public void SetStateKey(string key)
		{
			stateKey = key;
		}

		public static bool ShouldShow(string key)
		{
			// A missing key reads as 0, so the popup shows until a press with the box ticked
			// stores 1.
			return PlayerPrefs.GetInt(key, 0) != 1;
		}
	}
}
