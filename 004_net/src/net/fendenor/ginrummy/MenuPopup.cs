/*
 * Builds the table's dropdown menu on top of DropdownPopup, adding sound, feedback, leave and
 * inbox actions. Opening flips the arrow and moves the pending count from the menu button's bubble
 * to the inbox bubble, and closing moves it back, so the count sits on one bubble at a time. Each
 * action closes the popup first and then dispatches a signal, takes a screenshot or loads the
 * inbox scene. The injected models are read in Start and again in OnEnable, so the labels and the
 * sound switch follow later changes.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class MenuPopup : DropdownPopup
    {
        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public ScreenshotUtil screenshotUtil { get; set; }
        [Inject] public GameModel gameModel { get; set; }
        [Inject] public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }
        [Inject] public SettingsModel settingsModel { get; set; }
        [Inject] public ExclusiveOfferManager exclusiveOfferManager { get; set; }
        [Inject] public DisplayHelpViewSignal displayHelpViewSignal { get; set; }

        public Button menuButton;
        public Image buttonArrow;
        public CountBubble menuButtonCount;
        public CountBubble inboxButtonCount;
        public SwitchSlider soundSwitch;

        [SerializeField] TMPro.TextMeshProUGUI leaveButtonText;
        [SerializeField] GameObject inboxMessageIndicator;

        override protected void Start()
        {
            base.Start();
            soundSwitch.switchDelegate = SoundSettingsChanged;
            soundSwitch.Initialize(settingsModel.SoundOn);
            leaveButtonText.text = gameModel.IsTournamentTable ? "SURRENDER" : "LEAVE TABLE";
        }

        override protected void OnEnable()
        {
            base.OnEnable();
            // OnEnable can run before injection on first activation, so settingsModel and gameModel
            // may still be null; Start covers that first case.
            if (settingsModel != null)
            {
                soundSwitch.Initialize(settingsModel.SoundOn);
            }
            if (gameModel != null && gameModel.IsTournamentTable)
            {
                leaveButtonText.text = "SURRENDER";
            }
            else if (gameModel != null)
            {
                leaveButtonText.text = "LEAVE TABLE";
            }
        }

        public override void OpenPopup()
        {
            base.OpenPopup();
            
            // A Y scale of -1 mirrors the arrow vertically while the popup is open; ClosePopup
            // restores it to 1.
            buttonArrow.transform.localScale = new Vector3(1f, -1f, 1f);
            // Example: if the menu bubble shows 3 when the popup opens, the inbox bubble becomes 3
            // and the menu bubble becomes 0.
            inboxButtonCount.Count = menuButtonCount.Count;
            menuButtonCount.Count = 0;
            inboxMessageIndicator.SetActive(!InboxMessageModel.DidUserCheckMessagesOnce());
        }

        override public void ClosePopup()
        {
            base.ClosePopup();
            buttonArrow.transform.localScale = new Vector3(1f, 1f, 1f);
            menuButtonCount.Count = inboxButtonCount.Count;
            inboxButtonCount.Count = 0;
        }

        public void FeedbackButtonPressed()
        {
            ClosePopup();
            // The screenshot is requested with 1280 and handed to ScreenShotCallback, which sends
            // it on with the help view signal.
            screenshotUtil.TakeScreenshot(ScreenShotCallback, 1280);
        }

        public void LeaveButtonPressed()
        {
            ClosePopup();
            leaveTableRequestSignal.Dispatch();
        }

        public void InboxButtonPressed()
        {
            // During the knock animation, or while the game waits for the round or the knock
            // animation to finish, the inbox is not opened and the popup only closes.
            if (this.gameModel.GameState == FsmState.KNOCK_ANIMATION_STARTED ||
               this.gameModel.GameState == FsmState.WAITING_ROUND_FINISH ||
               this.gameModel.GameState == FsmState.WAITING_KNOCK_ANIMATION)
            {
                ClosePopup();
                return;
            }

            // The inbox bubble is set to the offer count before ClosePopup runs, and ClosePopup
            // then copies that count onto the menu button bubble and zeroes the inbox bubble.
            inboxButtonCount.Count = exclusiveOfferManager.OfferCount;
            ClosePopup();
            GinCamera.AddScene(SceneMeta.Type.INBOX);
        }

        public void CloseViews()
        {
            // Only one thing closes per call: the inbox scene if it is on top, otherwise any
            // leave-table confirmation popup found by its tag.
            var inboxScene = GinCamera.GetTopScene();
            if (inboxScene.IsInbox())
            {
                GinCamera.UnloadTopScene();
            }
            else
            {
                var confirmPopup = GameObject.FindWithTag("LeaveTableConfirmPopup");
                if (confirmPopup != null)
                {
                    confirmPopup.GetComponent<Popup>().Dismiss();
                }
            }
        }

        void ScreenShotCallback(Texture2D screenshotTexture)
        {
            displayHelpViewSignal.Dispatch("GameScreenScreenshot", screenshotTexture);
        }

        /// <summary>
        /// The parameter is the switch's on state, and it is stored directly as the sound setting.
        /// </summary>
        void SoundSettingsChanged(bool isOpen)
        {
            settingsModel.SoundOn = isOpen;
        }
    }
}
