/*
 * Inbox placeholder panel that either hides itself or shows one of three messages, with an icon
 * and a button label, according to its state. SetState fills the text, icon and label.
 * OnButtonPressed then acts on the stored state: it starts a Facebook login for guests, or sends
 * an invite when there is nothing to collect or send.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class InboxDataNotification : View
    {
        public enum State { GUEST, EMPTY_COLLECT, EMPTY_SEND, NONE }
        
        /// <summary>
        /// SetState writes the references below for every state other than NONE, so they must be
        /// assigned in the Inspector.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Image icon = null;
        [SerializeField]
        private TextMeshProUGUI header = null;
        [SerializeField]
        private TextMeshProUGUI desc = null;
        [SerializeField]
        private TextMeshProUGUI facebookText = null;
        [SerializeField]
        private UnityEngine.UI.Button facebookLogin = null;
        [SerializeField]
        private Sprite facebookIcon = null;
        [SerializeField]
        private Sprite errorIcon = null;
        [SerializeField]
        private InboxView inbox = null;

        /// <summary>
        /// Until SetState is called this holds GUEST, the enum's zero value, so a press before then
        /// starts a login.
        /// </summary>
        private State state;

        const string GUEST_HEADER = "MORE FRIENDS & MORE COINS";
        const string GUEST_DESC = "You can Collect & Share loads of FREE COINS by connecting Facebook.";
        
        const string EMPTY_HEADER_COLLECT = "SORRY... THERE ISN'T ANY GIFT TO COLLECT.";
        const string EMPTY_DESC_COLLECT = "Would you like to invite more friends to get more gifts?";

        const string EMPTY_HEADER_SEND = "THERE ISN'T ANY FRIEND\nAVAILABLE TO SEND COINS";
        const string EMPTY_DESC_SEND = "You might send them a gift in the last 24hours.";


        [Inject]
        public IPeakLogger logger { get; set; }
        
        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }
        
        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }

        [Inject]
        public FacebookHelper facebookHelper { get; set; }

        /// <summary>
        /// NONE only deactivates the GameObject and leaves the texts as they were; the other states
        /// also reactivate it.
        /// </summary>
        public void SetState(State state) {
            this.state = state;

            switch (state) {
                case State.NONE:
                    gameObject.SetActive(false);
                    break;
                case State.EMPTY_COLLECT:
                    gameObject.SetActive(true);
                    icon.sprite = errorIcon;
                    header.text = EMPTY_HEADER_COLLECT;
                    desc.text = EMPTY_DESC_COLLECT;
                    facebookText.text = "INVITE";
                    break;
                case State.EMPTY_SEND:
                    gameObject.SetActive(true);
                    icon.sprite = errorIcon;
                    header.text = EMPTY_HEADER_SEND;
                    desc.text = EMPTY_DESC_SEND;
                    facebookText.text = "INVITE";
                    break;
                case State.GUEST:
                    gameObject.SetActive(true);
                    icon.sprite = facebookIcon;
                    header.text = GUEST_HEADER;
                    desc.text = GUEST_DESC;
                    facebookText.text = "CONNECT";
                    break;
            }
        }

        public void OnButtonPressed() {
            // For GUEST the loading widget is shown before the login signal is dispatched; in NONE
            // a press does nothing.
            if (this.state == State.GUEST) {
                loadingWidgetController.ShowLoadingWidget();
                facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
            }
            else if (state == State.EMPTY_COLLECT || state == State.EMPTY_SEND) {
                facebookHelper.SendInviteRequest();
            }
        }
    }
}
