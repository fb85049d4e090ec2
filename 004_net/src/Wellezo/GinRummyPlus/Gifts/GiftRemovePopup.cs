/*
 * Confirmation popup with a countdown: StartCountdown passes remainingSeconds to the Countdown
 * component and starts it, so remainingSeconds must be set before the call.
 */
using net.fendenor.ginrummy;
using UnityEngine;
using UnityEngine.UI;

namespace Wellezo.GinRummyPlus.Gifts{
    public class GiftRemovePopup : ConfirmPopup {

        [SerializeField]
        private Countdown countdown;
        public Image infoImage;
        public long remainingSeconds;

        public void StartCountdown()
        {
            countdown.SetRemainingTime(remainingSeconds);
            countdown.StartCountdown();
        }
    }
}
