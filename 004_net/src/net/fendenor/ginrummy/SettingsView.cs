/*
 * Settings screen made of seven switches backed by SettingsModel, Facebook login and logout
 * buttons, and a push-notification-list button. Start wires the switch delegates, enables the
 * canvas and fills it from the models, marks settings active in LobbyModel and registers for the
 * back button; OnDestroy clears the flag and the registration. Service work goes through the
 * mediator passed to Init. CloseCanvas is reached from the back button and from the mediator after
 * a login succeeds; it unloads the top scene, hides the canvas, plays a close sound and sends an
 * analytics event.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class SettingsView : View, IBackButtonHandler
    {
        /// <summary>
        /// Each switch reports its new state through the delegate set in AddSwitchDelegates, and
        /// its starting state comes from the matching SettingsModel property.
        /// </summary>
        public SwitchSlider soundSwitch, notificationSwitch, friendRequestSwitch, vibrationSwitch, challengeSwitch, chatSwitch, meldTextsSwitch;
        public Button fbLoginButton;
        public Button fbLogoutButton;
        public TextMeshProUGUI loginStateText;
        public TextMeshProUGUI loginInfoText;
        private SettingsMediator mediator;
        [SerializeField] private TextMeshProUGUI pushNotificationListCreateButtonText;

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public SettingsModel settingsModel { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public ShowPushNotificationListSignal ShowPushNotificationListSignal { get; set; }

        [Inject]
        public Wellezo.GinRummyPlus.Analytics.SettingsAnalytics SettingsAnalytics { get; set; }

        internal void Init(SettingsMediator mediator)
        {
            this.mediator = mediator;
        }

        protected override void Start()
        {
            base.Start();
            AddSwitchDelegates();
            OpenCanvas();
            // Stays true for the view's lifetime and is reset in OnDestroy.
            lobbyModel.IsSettingsActive = true;
            GetComponent<BackButtonHandler>().Register(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            lobbyModel.IsSettingsActive = false;
            GetComponent<BackButtonHandler>().Unregister(this);
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();
            // Writes pending PlayerPrefs to disk whenever the screen is disabled.
            PlayerPrefs.Save();
            logger.I(this.name + " deactivated.");
        }

        void OpenCanvas()
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.enabled = true;
            SetInitialSwitchValues();
            SetViewAccordingToLoginType();
            SetPushNotificationListCreateButtonText();
        }

        private void SetPushNotificationListCreateButtonText()
        {
            bool isPushNotificationListCreated;
            // A missing key reads as 0, so the label shows CREATE until the pref is set to 1.
            isPushNotificationListCreated = (PlayerPrefs.GetInt("pushNotificationListCreated", 0) == 1);

            pushNotificationListCreateButtonText.text = isPushNotificationListCreated ? "SAVE" : "CREATE";
        }
        
        public void CloseCanvas()
        {
            GinCamera.UnloadTopScene();
            Canvas canvas = GetComponent<Canvas>();
            canvas.enabled = false;
            audioManager.PlaySfx("Popup close", true);
            SettingsAnalytics.SendSettingsGameEvent();
        }

        public void CreatePushListButtonPressed()
        {
            ShowPushNotificationListSignal.Dispatch(false);
        }
        
        public void FacebookLoginButtonPressed()
        {
            mediator.FacebookLoginButtonPressed();
        }

        public void FacebookLogoutButtonPressed()
        {
            // Unlike CloseCanvas, this only hides the canvas: the scene is not unloaded and no
            // sound or analytics event is sent.
            Canvas canvas = GetComponent<Canvas>();
            canvas.enabled = false;
            mediator.FacebookLogoutButtonPressed();
        }

        public void HandleBackButton()
        {
            CloseCanvas();
        }
        void SetViewAccordingToLoginType()
        {
            // Without a user, the buttons and texts keep their scene values.
            if (null == userModel || null == userModel.user)
            {
                return ;
            }
            if (userModel.user.IsGuest) //Wellezo Login
            {
                fbLoginButton.gameObject.SetActive(true);
                fbLogoutButton.gameObject.SetActive(false);
                loginStateText.text = "Login";
                loginInfoText.text = "Connect Facebook & get FREE coins from friends!";
            }
            else //Facebook Login
            {
                fbLoginButton.gameObject.SetActive(false);
                fbLogoutButton.gameObject.SetActive(true);
                loginStateText.text = "Connected";
                loginInfoText.text = "You can now send & receive FREE coins from friends!";
            }
        }

        void SetInitialSwitchValues()
        {
            // Without a model, the switches keep their scene defaults.
            if (null == settingsModel)
            {
                return ;
            }
            soundSwitch.Initialize(settingsModel.SoundOn);
            notificationSwitch.Initialize(settingsModel.NotificationOn);
            friendRequestSwitch.Initialize(settingsModel.FriendRequestOn);
            vibrationSwitch.Initialize(settingsModel.VibrationOn);
            challengeSwitch.Initialize(settingsModel.ChallengeOn);
            chatSwitch.Initialize(settingsModel.ChatOn);
            meldTextsSwitch.Initialize(settingsModel.MeldTextsOn);
        }

        void AddSwitchDelegates()
        {
            soundSwitch.switchDelegate = SoundSettingsChanged;
            notificationSwitch.switchDelegate = NotificationSettingsChanged;
            friendRequestSwitch.switchDelegate = FriendRequestSettingsChanged;
            vibrationSwitch.switchDelegate = VibrationSettingsChanged;
            challengeSwitch.switchDelegate = ChallengeSettingsChanged;
            chatSwitch.switchDelegate = ChatSettingsChanged;
            meldTextsSwitch.switchDelegate = MeldTextsSettingsChanged;
        }

        void SoundSettingsChanged(bool isOpen)
        {
            // This and the other handlers except notifications write straight to the model without
            // calling the mediator.
            settingsModel.SoundOn = isOpen;
        }

        void NotificationSettingsChanged(bool isOpen)
        {
            // A call with the stored value does nothing, so an unchanged setting never repeats the
            // tag change or the server post.
            if (settingsModel.NotificationOn != isOpen)
            {
                settingsModel.NotificationOn = isOpen;
                mediator.NotificationSettingsChanged(isOpen);
            }
        }

        void FriendRequestSettingsChanged(bool isOpen)
        {
            settingsModel.FriendRequestOn = isOpen;
        }

        void VibrationSettingsChanged(bool isOpen)
        {
            settingsModel.VibrationOn = isOpen;
        }

        void ChallengeSettingsChanged(bool isOpen)
        {
            settingsModel.ChallengeOn = isOpen;
        }

        void ChatSettingsChanged(bool isOpen)
        {
            settingsModel.ChatOn = isOpen;
        }

        void MeldTextsSettingsChanged(bool isOpen)
        {
            settingsModel.MeldTextsOn = isOpen;
        }


    }
};
