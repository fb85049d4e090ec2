/*
 * Connects the chest panel view to the chest model, signals and popups. Registration initialises
 * the view and subscribes to chest update, chest info, user info change and login success signals,
 * and OnDestroy removes the same four listeners. The view is re-initialised on login and when the
 * current user levels up, refreshed on chest updates, and told when chest info arrives. Cells call
 * back here to open the chest scene, request info, show popups and report the panel being toggled.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Signals;
using strange.extensions.mediation.impl;

namespace net.fendenor.ginrummy
{
    public class ChestPanelMediator : Mediator
    {
        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public ChestPanelView PanelView { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public ChestUpdateSignal ChestUpdateSignal { get; set; }

        [Inject]
        public ChestInfoRequestSignal ChestInfoRequestSignal { get; set; }

        [Inject]
        public ChestInfoSignal ChestInfoSignal { get; set; }

        [Inject]
        public INotificationManager NotificationManager { get; set; }

        [Inject]
        public ChestOpenRequestSignal ChestOpenRequestSignal { get; set; }

        [Inject]
        public LobbyModel LobbyModel { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public UserInfoChangeSignal UserInfoChangeSignal { get; set; }

        [Inject]
        public IAudioManager AudioManager { get; set; }

        [Inject]
        public LoginSuccessSignal LoginSuccessSignal { get; set; }

        [Inject]
        public ChestPanelToggledSignal ChestPanelToggledSignal { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        public override void OnRegister()
        {
            base.OnRegister();

            PanelView.Init(this);
            ChestUpdateSignal.AddListener(OnChestUpdate);
            ChestInfoSignal.AddListener(OnChestInfo);
            UserInfoChangeSignal.AddListener(OnUserInfoChange);
            LoginSuccessSignal.AddListener(OnLoginSuccess);
        }

        private void OnDestroy()
        {
            ChestUpdateSignal.RemoveListener(OnChestUpdate);
            ChestInfoSignal.RemoveListener(OnChestInfo);
            UserInfoChangeSignal.RemoveListener(OnUserInfoChange);
            LoginSuccessSignal.RemoveListener(OnLoginSuccess);
        }

        /// <summary>
        /// Rebuilds the panel after any login, ignoring the login type and response.
        /// </summary>
        private void OnLoginSuccess(LoginType arg1, LoginResponse arg2)
        {
            PanelView.Init(this);
        }

        private void OnUserInfoChange(UserInfoChangeResponse response, bool shouldNotInstantUpdate)
        {
            // Only a level-up of the logged-in user, matched by uid, rebuilds the panel; changes
            // for other users, or with either user missing, are ignored.
            if (response.user != null && UserModel.user != null && response.user.uid.Equals(UserModel.user.uid))
            {
                if (response.IsLevelUp)
                {
                    PanelView.Init(this);
                }
            }
        }

        private void OnChestInfo()
        {
            PanelView.OnInfoReceived();
        }

        public void OpenChest(ChestOpenResponse response)
        {
            // Passes the response to the chest scene under the key ChestOpenResponse.
            var parameterBundle = new Dictionary<string, object> { { "ChestOpenResponse", response } };
            GinCamera.AddScene(SceneMeta.Type.CHEST, parameterBundle);
        }

        public void SendChestInfoRequest()
        {
            ChestInfoRequestSignal.Dispatch();
        }

        private void OnChestUpdate(ChestUpdateResponse updatedChests)
        {
            // Updates refresh the panel unless a game is in progress and a round-finish response
            // is stored; in that case the panel is left as it is.
            if (!GameModel.IsGameInProgress() || GameModel.roundFinishResponse == null)
            {
                PanelView.UpdateChests();
            }
        }

        public void ShowChestPopup(UserChest chestData)
        {
            var chestPopup = PopupManager.GetChestPopup(chestData);
            // Marks the popup to show immediately before presenting it.
            chestPopup.Priority = PopupPriorty.ShowImmediately;
            chestPopup.Present();
        }

        public void SignalChestToggled(bool isOpened)
        {
            // Wraps the open or closed flag in a state object for the toggle signal.
            var chestPanelState = new ChestPanelState { opened = isOpened };
            ChestPanelToggledSignal.Dispatch(chestPanelState);
        }
    }
}
