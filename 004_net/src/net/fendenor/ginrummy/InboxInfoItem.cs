/*
 * Shows how many daily gifts the player has collected. UpdateInfoItem writes a bubble text with
 * the Brag and Friend Gift counts and a header with their combined total. ShowInfoBubble fades the
 * bubble in, keeps it for three seconds and fades it out, restarting the sequence if it is already
 * running.
 */
using net.fendenor.ginrummy.util;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public class InboxInfoItem : MonoBehaviour {

        private const string INFO_TEXT = "YOU HAVE COLLECTED {0}/{1} DAILY GIFTS";

        private const string BUTTON_TEXT = "You collected {0}/{1} from Brag.\nYou collected {2}/{3} from Friends Gift.\n";

        [SerializeField]
        private TextMeshProUGUI infoText;

        [SerializeField]
        private Button button;

        [SerializeField]
        private GameObject infoBubble;

        [SerializeField]
        private TextMeshProUGUI bubbleText;

        private IEnumerator showInfo;

        public void UpdateInfoItem(int gift, int share, int giftLimit, int shareLimit) {
            string bubbleStr = "You collected " + share + "/" + shareLimit + " from Brag.\n" + "You collected " + gift + "/" + giftLimit + " from Friend Gift.\n";
            bubbleText.text = bubbleStr;
            // The header shows sums, e.g. gift 2/5 and share 1/3 give "3/8".
            infoText.SetText(INFO_TEXT, gift + share, giftLimit + shareLimit);
        }

        public void ShowInfoBubble() {
            // A second press stops the running sequence and starts it again from the faded-out
            // state.
            if (showInfo != null) {
                StopCoroutine(showInfo);
            }
            showInfo = ShowInfo();
            StartCoroutine(showInfo);
        }

        public IEnumerator ShowInfo() {
            infoBubble.SetActive(true);
            // Alpha is set to 0 first, so the fade-in starts from invisible even when an earlier
            // sequence was stopped part way.
            ViewUtil.Fade(infoBubble, 0);
            yield return StartCoroutine(ViewUtil.FadeCoroutine(infoBubble, 0, 1, 0.5f));
            yield return new WaitForSeconds(3.0f);
            yield return StartCoroutine(ViewUtil.FadeCoroutine(infoBubble, 1, 0, 0.5f));
            infoBubble.SetActive(false);
            showInfo = null;
        }
    }
}
