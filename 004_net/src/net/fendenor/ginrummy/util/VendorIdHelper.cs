/*
 * Keeps this device's identifier copied to cloud, keychain and file storage and, on iOS for guest
 * users, links the Game Center player id to server accounts. StartSynchronization restores the
 * stored id and then asks the native facade for the Game Center id, which arrives through
 * OnGameCenter or OnGameCenterLogin. A found id is posted to the synchronize URL, then the device
 * ids tied to it are fetched, and if there are several, their accounts are fetched and shown in a
 * selection popup. A choice goes through SelectGameCenterIdAccount, and most other branches end by
 * dispatching GuestAuthenticationCompletedSignal.
 */
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityNativePlugins.VendorId;
using UnityNativePlugins.VendorId.callback;

namespace net.fendenor.ginrummy.util
{
    public class VendorIdHelper
    {
        private readonly VendorIdFacade vendorIdFacade;

        /// <summary>
        /// Set by the Game Center callbacks and holds an empty string after a failed result; the
        /// HTTP callbacks read it from here instead of receiving it as an argument.
        /// </summary>
        private string gameCenterPlayerId;
        /// <summary>
        /// Id last read by ReadFromKeychain; SelectGameCenterIdAccount copies it into oldVendorId
        /// so that a failed selection can write it back.
        /// </summary>
        private string vendorId;
        private string oldVendorId;

        /// <summary>
        /// Holds the Game Center id whose synchronization last succeeded; when it equals the
        /// current id, the synchronize request is skipped.
        /// </summary>
        private const string syncronizedGameCenterIdPlayerPrefsKey = "syncronizedGameCenterIdPlayerPrefsKey";
        /// <summary>
        /// Holds the Game Center id for which an account selection last succeeded; when it matches,
        /// the device and account lookups are skipped.
        /// </summary>
        private const string accountSelectedGameCenterIdPlayerPrefsKey = "accountSelectedGameCenterIdPlayerPrefsKey";
        public const string CancelDatePrefsKey = "GameCenterAuthCancelDate";
        private const int MaxDaysBeforeAskingAuthAgain = 14;
        /// <summary>
        /// Prepended to the Game Center id and MD5-hashed to form the hash parameter of the
        /// synchronize and device-id requests.
        /// </summary>
        private const string HashSecret = "<SHARED_SECRET>";

        /// <summary>
        /// While true, StartSynchronization does nothing and ShouldStartGameCenterProcess returns
        /// false.
        /// </summary>
        private bool userIsBusy;

        /// <summary>
        /// Subscribes to the facade's Game Center and log events; the handlers use injected
        /// properties, which are assigned only after this constructor returns.
        /// </summary>
        public VendorIdHelper() {
            vendorIdFacade = VendorIdFacade.GetInstance();
            vendorIdFacade.Initialize();
            vendorIdFacade.OnGameCenter += OnGameCenter;
            vendorIdFacade.OnGameCenterLogin += OnGameCenterLogin;
            vendorIdFacade.OnLog += OnLog;
        }

        [Inject] public AppModel appModel { get; set; }

        [Inject] public net.fendenor.gaminglib.http.IHttpClient httpClient { get; set; }

        [Inject] public net.fendenor.gaminglib.logger.IPeakLogger peakLogger { get; set; }

        [Inject] public IPopupManager popupManager { get; set; }

        [Inject] public UserModel userModel { get; set; }

        [Inject] public IPopupManager PopupManager { get; set; }

        [Inject] public GuestAuthenticationCompletedSignal GuestAuthenticationCompletedSignal { get; set; }

        [Inject] public UserLogoutSignal userLogoutSignal { get; set; }

        [Inject] public StartReconnectWithLoginDataSignal reconnectWithLoginDataSignal { get; set; }

        public bool UserIsBusy {
            get { return userIsBusy; }
            set { userIsBusy = value; }
        }

        /// <summary>
        /// The stored device id is restored first, and only then is the Game Center read started;
        /// its result arrives through the OnGameCenter event.
        /// </summary>
        public void StartSynchronization()
        {
            if (userIsBusy)
            {
                return;
            }
            ReadFromKeychain();
            ReadFromGameCenter();
        }

        public bool IsGameCenterConnected() {
            return !String.IsNullOrEmpty(gameCenterPlayerId);
        }

        public void OnLog(string text)
        {
            peakLogger.I("VendorIdHelper: " + text);
        }

        /// <summary>
        /// Handles the result of a plain Game Center read; any result that the facade reports as a
        /// failure is treated as having no id.
        /// </summary>
        public void OnGameCenter(String result)
        {
            if (!vendorIdFacade.IsResultFailure(result))
            {
                gameCenterPlayerId = result;
            }
            else
            {
                gameCenterPlayerId = String.Empty;
            }

            peakLogger.I("VendorIdHelper: OnGameCenter result reached = " + result);

            // With an id, synchronization proceeds. Without one, for an eligible iOS guest, the
            // login confirmation popup appears if Game Center can show its login view and the user
            // has not cancelled within the last 14 days; otherwise guest authentication is
            // reported complete.
            if (gameCenterPlayerId.Length > 0)
            {
                SyncronizeGameCenterIdIfNeeded(gameCenterPlayerId);
            }
            else if (ShouldStartGameCenterProcess())
            {
                if (CanDisplayGameKitLoginViewController())
                {
                    PlatformLoginConfirmPopup popup = PopupManager.GetPlatformLoginConfirmPopup();
                    popup.Present();
                }
                else {
                    GuestAuthenticationCompletedSignal.Dispatch();
                }
            }
        }

        /// <summary>
        /// Handles the result of an explicit login request the same way as OnGameCenter, except
        /// that a missing id never shows the popup again and only completes guest authentication.
        /// </summary>
        public void OnGameCenterLogin(String result)
        {
            if (!vendorIdFacade.IsResultFailure(result))
            {
                gameCenterPlayerId = result;
            }
            else
            {
                gameCenterPlayerId = String.Empty;
            }

            peakLogger.I("VendorIdHelper: OnGameCenterLogin result reached = " + result);

            if (gameCenterPlayerId.Length > 0)
            {
                SyncronizeGameCenterIdIfNeeded(gameCenterPlayerId);
            }
            else if (ShouldStartGameCenterProcess())
            {
                GuestAuthenticationCompletedSignal.Dispatch();
            }
        }

        public void ReadFromGameCenter() {
            vendorIdFacade.ReadFromGameCenter();
        }

        public bool CanDisplayGameKitLoginViewController() {
            bool gameKitEnabled = vendorIdFacade.CanDisplayGameKitLoginViewController();
            // True when no cancel is recorded or the recorded cancel is more than 14 days old.
            bool authCanceledDateEarlierThanThreeDays = !HasUserRefusedToRegisterBefore();
            return gameKitEnabled && authCanceledDateEarlierThanThreeDays;
        }

        /// <summary>
        /// Requires an iOS player, a guest user, no busy flag, and a synchronized id that is either
        /// absent or different from the current one; an empty current id paired with an empty
        /// stored id still passes through the IsNullOrEmpty check.
        /// </summary>
        public bool ShouldStartGameCenterProcess() {
            return Application.platform == RuntimePlatform.IPhonePlayer
            && userModel.user.IsGuest && (String.IsNullOrEmpty(PlayerPrefs.GetString(syncronizedGameCenterIdPlayerPrefsKey))
            || !PlayerPrefs.GetString(syncronizedGameCenterIdPlayerPrefsKey).Equals(gameCenterPlayerId))
            && !UserIsBusy;
        }

        public void RequestGameCenterLogin() {
            vendorIdFacade.RequestGameCenterLogin();
        }

        /// <summary>
        /// The keychain copy takes priority, and the file copy is read only when the keychain value
        /// fails validation; whichever valid value is found is written back to all three stores.
        /// </summary>
        public void ReadFromKeychain()
        {
            vendorId = vendorIdFacade.ReadFromKeychain();
            if (DeviceIdManager.IsDeviceIdValid(vendorId))
            {
                SaveNewDeviceId(vendorId);
                return;
            }

            vendorId = vendorIdFacade.ReadFromFile();
            if (DeviceIdManager.IsDeviceIdValid(vendorId))
            {
                SaveNewDeviceId(vendorId);
            }
        }

        /// <summary>
        /// Invalid ids are logged and written nowhere, so a bad value never overwrites the stored
        /// copies.
        /// </summary>
        public void SaveNewDeviceId(string vendorId)
        {
            if (!DeviceIdManager.IsDeviceIdValid(vendorId))
            {
                peakLogger.I("Try to write invalid deviceId: " + vendorId);
                return;
            }

            vendorIdFacade.WriteToCloud(vendorId);
            vendorIdFacade.WriteToKeychain(vendorId);
            vendorIdFacade.WriteToFile(vendorId);
        }

        public string GetCrossDeviceIdentifier() {
            return vendorIdFacade.GetCrossDeviceIdentifier();
        }

        public string GetUniqueDeviceIdentifier() {
            return vendorIdFacade.GetUniqueDeviceIdentifier();
        }

        /// <summary>
        /// An id that is already synchronized skips the POST and goes straight to the account
        /// check.
        /// </summary>
        private void SyncronizeGameCenterIdIfNeeded(string gameCenterPlayerId) {
            if (!gameCenterPlayerId.Equals(PlayerPrefs.GetString(syncronizedGameCenterIdPlayerPrefsKey))) {
                SyncronizeGameCenterId(gameCenterPlayerId);
            } else {
                GetAccountsByGameCenterIdIfNeeded(gameCenterPlayerId);
            }
        }

        private void SyncronizeGameCenterId(string gameCenterId) {
            peakLogger.I("VendorIdHelper: Game center id syncronization started for device id = " + BuildInfo.DeviceUID + " and game center id = " + gameCenterId);

            // Example: id "G1" sends game_center_id=G1 and a hash equal to the MD5 of the secret
            // followed by "G1".
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.GameCenterSynchronizeUrl, RequestMethod.POST)
                .AddParameter("game_center_id", gameCenterId)
                .AddParameter("hash", CommonUtil.GetMD5FromString(HashSecret + gameCenterId))
                .EnableLog()
                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(OnHttpSuccess), new ErrorCallback(OnHttpError), null);
        }

        /// <summary>
        /// Stores the id taken from the field, not from the response, so the saved value is
        /// whatever gameCenterPlayerId holds when the reply arrives.
        /// </summary>
        public void OnHttpSuccess(HttpResponse httpResponse) {
            peakLogger.I("VendorIdHelper: Game center id syncronized.");
            PlayerPrefs.SetString(syncronizedGameCenterIdPlayerPrefsKey, gameCenterPlayerId);
            GetAccountsByGameCenterIdIfNeeded(gameCenterPlayerId);
        }

        /// <summary>
        /// Failure completes guest authentication; the id stays unsynchronized, so the next id
        /// found triggers the POST again.
        /// </summary>
        public void OnHttpError(HttpError error) {
            GuestAuthenticationCompletedSignal.Dispatch();
            peakLogger.E("VendorIdHelper: Game center id syncronization error = " + error.Text);
        }

        private void GetAccountsByGameCenterIdIfNeeded(string gameCenterPlayerId) {
            // The lookup runs only for a guest whose id has no completed selection; otherwise
            // guest authentication is reported complete.
            if (!gameCenterPlayerId.Equals(PlayerPrefs.GetString(accountSelectedGameCenterIdPlayerPrefsKey)) && userModel.user.IsGuest) {
                GetDeviceIdsByGameCenterId(gameCenterPlayerId);
            } else {
                GuestAuthenticationCompletedSignal.Dispatch();
            }
        }

        private void GetDeviceIdsByGameCenterId(string gameCenterPlayerId) {
            peakLogger.I("VendorIdHelper: Get Device Ids by game center id started for game center id = " + gameCenterPlayerId);
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.GameCenterDeviceIdsUrl, RequestMethod.GET)
                .AddParameter("game_center_id", gameCenterPlayerId)
                .AddParameter("hash", CommonUtil.GetMD5FromString(HashSecret + gameCenterPlayerId))
                .EnableLog()
                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(OnHttpDeviceIdsSuccess), new ErrorCallback(OnHttpDeviceIdsError), null);
        }

        public void OnHttpDeviceIdsSuccess(HttpResponse httpResponse) {
            peakLogger.I("VendorIdHelper: Get Device Ids by game center id is successful.");
            SyncronizedDeviceIdData data = JsonUtility.FromJson<SyncronizedDeviceIdData>(httpResponse.Text);
            // Zero or one linked device leaves nothing to choose from, so the flow ends here; two
            // or more lead to the account lookup.
            if (data.data.Count > 1) {
                GetAccountsByDeviceIds(data.data);
            } else {
                GuestAuthenticationCompletedSignal.Dispatch();
            }
        }

        public void OnHttpDeviceIdsError(HttpError error) {
            GuestAuthenticationCompletedSignal.Dispatch();
            peakLogger.E("VendorIdHelper: Get Device Ids by game center id error = " + error.Text);
        }

        /// <summary>
        /// Joins the device ids with commas and no trailing separator, so ids a, b and c give
        /// "a,b,c"; this request carries no hash.
        /// </summary>
        private void GetAccountsByDeviceIds(List<SyncronizedDeviceId> deviceIds) {
            StringBuilder deviceIdsString = new StringBuilder(string.Empty);
            for (int i = 0; i < deviceIds.Count; i++)
            {
                deviceIdsString.Append(deviceIds[i].device_id + (i != deviceIds.Count - 1 ? "," : string.Empty));
            }
            peakLogger.I("VendorIdHelper: Get Accounts by device ids started for device ids string = " + deviceIdsString);

            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.GameCenterDeviceAccountsUrl, RequestMethod.GET)
                .AddParameter("ids", deviceIdsString.ToString())
                .EnableLog()
                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(OnHttpAccountsSuccess), new ErrorCallback(OnHttpAccountsError), null);
        }

        /// <summary>
        /// This branch dispatches no completion signal, and the flow continues from the popup.
        /// </summary>
        public void OnHttpAccountsSuccess(HttpResponse httpResponse) {
            peakLogger.I("VendorIdHelper: Get Accounts by device ids is successful.");
            UserAccountData userAccountData = JsonUtility.FromJson<UserAccountData>(httpResponse.Text);
            ShowAccountSelectionPopup(userAccountData.data);
        }

        public void OnHttpAccountsError(HttpError error) {
            GuestAuthenticationCompletedSignal.Dispatch();
            peakLogger.E("VendorIdHelper: Get Accounts by device ids error = " + error.Text);
        }

        /// <summary>
        /// Returns without presenting anything or dispatching a signal when the popup manager
        /// supplies no popup.
        /// </summary>
        public void ShowAccountSelectionPopup(List<UserAccount> userAccounts) {
            AccountSelectionPopup accountSelectionPopup = popupManager.GetAccountSelectionPopup();
            if (accountSelectionPopup == null) {
                return;
            }
            accountSelectionPopup.SetData(userAccounts, AccountSelectionPopup.PlatformType.GameCenter);
            accountSelectionPopup.Present();
        }

        /// <summary>
        /// Writes the chosen id to all stores before the server answers, and remembers the
        /// previously read id so that OnSelectHttpError can restore it.
        /// </summary>
        public void SelectGameCenterIdAccount(string vendorId) {
            peakLogger.I("VendorIdHelper: Game center id selection started for device id = " + BuildInfo.DeviceUID + " and game center id = " + gameCenterPlayerId);

            SaveNewDeviceId(vendorId);
            oldVendorId = this.vendorId;

            // Sends the same request as synchronization, plus primary=1.
            HttpRequest httpRequest = new HttpRequest.PeakBuilder(appModel.GameCenterSynchronizeUrl, RequestMethod.POST)
                .AddParameter("game_center_id", gameCenterPlayerId)
                .AddParameter("hash", CommonUtil.GetMD5FromString(HashSecret + gameCenterPlayerId))
                .AddParameter("primary", "1")
                .EnableLog()
                .Build();
            httpClient.Send(httpRequest, new SuccessCallback(OnSelectHttpSuccess), new ErrorCallback(OnSelectHttpError), null);
        }

        /// <summary>
        /// Marks this Game Center id as selected so later runs skip the lookups, then dispatches
        /// logout and a guest reconnect.
        /// </summary>
        public void OnSelectHttpSuccess(HttpResponse httpResponse) {
            peakLogger.I("VendorIdHelper: Game center id selected.");
            PlayerPrefs.SetString(accountSelectedGameCenterIdPlayerPrefsKey, gameCenterPlayerId);
            userLogoutSignal.Dispatch(false);
            reconnectWithLoginDataSignal.Dispatch(LoginType.GUEST);
        }

        /// <summary>
        /// Restores the device id read before the selection, then completes guest authentication.
        /// </summary>
        public void OnSelectHttpError(HttpError error) {
            SaveNewDeviceId(oldVendorId);
            GuestAuthenticationCompletedSignal.Dispatch();
            peakLogger.E("VendorIdHelper: Game center id selection error = " + error.Text);
        }

        public void SaveCancelDate() {
            PlayerPrefsUtil.SetDateTime(CancelDatePrefsKey, DateTime.Now);
        }

        public bool HasUserRefusedToRegisterBefore() {
            if (!PlayerPrefs.HasKey(CancelDatePrefsKey)) {
                return false;
            }
            
            // Example: a cancel 10 days ago gives 10 <= 14, which is true, so the login popup
            // stays hidden; at 15 days the check is false and the popup can show.
            return (DateTime.Now - PlayerPrefsUtil.GetDateTime(CancelDatePrefsKey)).TotalDays <= MaxDaysBeforeAskingAuthAgain;
        }
    }

    /// <summary>
    /// Shape of the device-id lookup reply parsed by JsonUtility: a "data" array of objects that
    /// each carry device_id and game_center_id.
    /// </summary>
    [Serializable]
    public class SyncronizedDeviceIdData {
        public List<SyncronizedDeviceId> data;
    }

    [Serializable]
    public class SyncronizedDeviceId {
        public string device_id;
        public string game_center_id;
    }
}
