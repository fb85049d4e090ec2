/*
 * Drives the intro screen: it starts a Facebook or guest login, listens for the outcome signals
 * and turns failures into popups. On the first Start in the process it initializes Facebook and,
 * if a session already exists, logs in automatically; button presses dispatch the same login
 * signals after an internet check. Success routes to the lobby or the tournament scene, while
 * LoginFailedSignal is mapped by error code to an update, no-connection, ban, GDPR, blocked-region
 * or generic popup. Refresh buttons on these popups call back into the button handlers, so a retry
 * runs through the same path.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.director;
using net.fendenor.gaminglib.build;

using System;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class IntroScreenMediator : Mediator
    {
        [Inject] public IntroScreenView view { get; set; }
        [Inject] public IFacebookService facebookService { get; set; }
        [Inject] public IPeakLogger logger { get; set; }
        [Inject] public StartGuestLoginSignal guestLoginSignal { get; set; }
        [Inject] public StartFacebookLoginSignal facebookLoginSignal { get; set; }
        [Inject] public AppModel appModel { get; set; }
        [Inject] public ITimeBonusManager timeBonusManager { get; set; }
        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public LoadingWidgetController loadingWidgetController { get; set; }
        [Inject] public GameModel gameModel { get; set; }
        [Inject] public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }
        [Inject] public VendorIdHelper VendorIdHelper { get; set; }
        [Inject] public StartPostLoginSignal StartPostLoginSignal { get; set; }
        [Inject] public WellezoModel wellezoModel { get; set; }
        [Inject] public WellezoPinRequestSignal wellezoPinRequestSignal { get; set; }
        [Inject] public WellezoPinResponseSignal wellezoPinResponseSignal { get; set; }
        [Inject] public GdprWebViewHelper GdprWebViewHelper { get; set; }
        [Inject] public Wellezo.GinRummyPlus.Analytics.FirstUserAnalytics firstUserAnalytics { get; set; }

        /// <summary>
        /// Set while a login error popup is showing, so a second failure does not stack another one
        /// on top. It is cleared only when that popup's refresh action runs.
        /// </summary>
        private InfoPopup loginErrorPopup;
        private IWebViewPopup gdprWebView;
        /// <summary>
        /// Static, so it survives this mediator being destroyed and recreated; Facebook init runs
        /// only on the first Start in the process.
        /// </summary>
        private static bool isFirstStart;

        public override void OnRegister()
        {
            view.init(this);
        }

        private void Start()
        {
            if (!isFirstStart)
            {
                if (CheckInternetReachability())
                {
                    // The custom iOS init runs before facebookService.Init and is skipped in the
                    // editor.
                    if (BuildInfo.isIOS() && !BuildInfo.isUnityEditor())
                    {
                        FacebookConnectCommand.iosCustomInit();
                    }
                    facebookService.Init(OnFacebookInitComplete);
                }
                else
                {
                    PresentNoInternetPopup(LoginType.FACEBOOK);
                }
            }
            view.versionText.gameObject.SetActive(true);
            view.versionText.text = string.Format("{0} ({1})", BuildInfo.Version, BuildInfo.BuildNumber);
            isFirstStart = true;
        }

        public void FacebookButtonPressed()
        {
            // A manual press clears the flag that OnFacebookInitComplete sets for automatic
            // logins.
            appModel.facebookLoginStartedAutomatically = false;
            if (CheckInternetReachability())
            {
                // The loading widget is shown before the dispatch; OnLoginFailed hides it again.
                loadingWidgetController.ShowLoadingWidget(90, 0);
                facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
            }
            else
            {
                PresentNoInternetPopup(LoginType.FACEBOOK);
            }
        }

        public void GuestButtonPressed()
        {
            appModel.facebookLoginStartedAutomatically = false;
            if (CheckInternetReachability())
            {
                loadingWidgetController.ShowLoadingWidget(60, 0.3f);
                guestLoginSignal.Dispatch(LoginType.GUEST);
            }
            else
            {
                PresentNoInternetPopup(LoginType.GUEST);
            }
        }

        private bool CheckInternetReachability()
        {
            // On iOS the check is skipped and reachability is always reported as true.
            if (BuildInfo.isIOS())
            {
                return true;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                logger.W("No internet connection");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called once Facebook init completes. An existing session starts the Facebook login
        /// without a button press and marks it as automatic; without a session, the screen waits
        /// for a button.
        /// </summary>
        private void OnFacebookInitComplete()
        {
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                appModel.facebookLoginStartedAutomatically = true;
                facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
            }
        }

        /// <summary>
        /// Guest flow only: after guest authentication, this starts the post-login work itself and
        /// moves to the lobby.
        /// </summary>
        [ListensTo(typeof(GuestAuthenticationCompletedSignal))]
        public void OnGuestAuthenticationCompleted()
        {
            logger.I("[IntroScreenMediator] Dispatching post login signal.");
            StartPostLoginSignal.Dispatch(LoginType.GUEST);
            GinCamera.SetScene(SceneMeta.Type.LOBBY);
        }

        [ListensTo(typeof(LoginSuccessSignal))]
        public void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse)
        {
            timeBonusManager.SetCurrentTime(loginResponse.timeBonusInterval, uint.MaxValue);
            PlayerPrefs.SetInt("LegalWarningShownPlayerPrefsKey", 1);

            VendorIdHelper.UserIsBusy = (loginResponse.isInGame || loginResponse.isInTournament);
            // The scene changes only when the user is not in a game and neither the Android
            // third-party account check nor VendorIdHelper's Game Center check applies; otherwise
            // this method leaves the scene as it is.
            if (!loginResponse.isInGame && !AndroidThirdPartyAccount.IsEligible() && !VendorIdHelper.ShouldStartGameCenterProcess())
            {
                if (loginResponse.isInTournament)
                {
                    TournamentSceneManager.ChangeSceneToTournament();
                }
                else
                {
                    GinCamera.SetScene(SceneMeta.Type.LOBBY);
                }
            }
        }

        /// <summary>
        /// Receives both direct login failures and the generic code 700 sent by
        /// SocketLoginCommand.CleanupOnError, which falls to the default popup.
        /// </summary>
        [ListensTo(typeof(LoginFailedSignal))]
        public void OnLoginFailed(LoginType loginType, Error error)
        {
            loadingWidgetController.HideLoadingWidget();
            PresentErrorPopup(error, loginType);
        }


        [ListensTo(typeof(JoinTableSignal))]
        public void OnJoinTable()
        {
            // Opens the game screen in private or public mode, based on the table just joined.
            GameScreenView.SetGameScreen(gameModel.TableInfo.isPrivate);
        }

        private void PresentErrorPopup(Error error, LoginType loginType)
        {
            // Codes 701, 703, 704, 705 and 706 get dedicated popups; anything else, including 700
            // and 702, falls to the default message.
            switch (error.errorCode)
            {
                case 701:
                    PresentForceUpdatePopup();
                    break;
                case 703:
                    PresentNoInternetPopup(loginType);
                    break;
                case 704:
                    PresentBannedUserPopup(loginType, error);
                    break;
                case 705:
                    // Only GDPR status 2 or 1 shows a page. Any other status under code 705 shows
                    // nothing, and the loading widget stays hidden.
                    if (wellezoModel.gdprData.current_status == 2)
                    {
                        PresentGdprSuspendedPopup();
                    }
                    else if (wellezoModel.gdprData.current_status == 1)
                    {
                        PresentGdprDeletePendingPopup();
                    }
                    break;
                case 706:
                    PresentBlockedCountryPopup();
                    break;
                default:
                    PresentDefaultLoginErrorPopup(loginType);
                    break;
            }
        }

        /// <summary>
        /// Sends the player to the store URL and sets a preference flag recording that a forced
        /// update was received.
        /// </summary>
        private void PresentForceUpdatePopup()
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            popup.headerText.text = "GOOD NEWS";
            popup.infoText.text = "Get the latest version for all of the available features and improvements.\nHave Fun & Good Luck!";
            popup.SetButtonText("<size=70>UPDATE NOW</size>");
            popup.defaultAction = () => Application.OpenURL(appModel.StoreUrl);
            popup.Present();
            PlayerPrefs.SetInt("forceUpdateReceivedOnce", 1);
        }

        private void PresentNoInternetPopup(LoginType loginType)
        {
            PresentLoginErrorPopup(loginType, "Unable to connect to Gin Rummy Plus.\nPlease check your internet connection and try again.");
        }

        private void PresentDefaultLoginErrorPopup(LoginType loginType)
        {
            PresentLoginErrorPopup(loginType, "Something has gone wrong but we're working on getting this fixed as soon as we can.\nPlease refresh to try again.");
        }

        private void PresentLoginErrorPopup(LoginType loginType, string message)
        {
            if (loginErrorPopup != null)
            {
                return;
            }
            loginErrorPopup = popupManager.GetInfoPopup();
            loginErrorPopup.headerText.text = "OHH NOO...";
            loginErrorPopup.infoText.text = message;
            loginErrorPopup.SetButtonText("REFRESH");
            // The refresh action retries with the same login type through the button handlers, so
            // the internet check runs again.
            loginErrorPopup.defaultAction = () => TryStartLoginAgain(loginType);
            loginErrorPopup.Present();
        }

        /// <summary>
        /// Refresh retries the same login; with GDPR enabled, the popup also offers a data request.
        /// </summary>
        private void PresentBannedUserPopup(LoginType loginType, Error error)
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            popup.headerText.text = "Policy Violation";
            popup.infoText.text = GetBanWarningString(error);
            popup.SetButtonText("REFRESH");
            popup.defaultAction = () => TryStartLoginAgain(loginType);
            if (wellezoModel.GdprEnabled)
            {
                popup.ShowDataRequest();
            }
            popup.Present();
        }

        private void PresentBlockedCountryPopup()
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            popup.headerText.text = "SORRY";
            popup.infoText.text = "Gin Rummy Plus is not available in this region. We apologize for the inconvenience...";
            popup.SetButtonText("OK");
            // A null action means no retry is wired to the button.
            popup.defaultAction = null;
            popup.Present();
        }

        private string GetBanWarningString(Error error)
        {
            // Ban codes 90 to 93 get specific wording, and any other code gets the general
            // suspension text. Each string ends with a blank line.
            switch (error.userBan.banCode)
            {
                case 90:
                    return "Due to the recent inappropriate activities on this account; in game chat messages has been permanently suspended.\n\n";
                case 91:
                    return "<size=33>Your Profile Picture violates our terms, as it was found to be inappropriate by our Player Behavior & Justice team, therefore your account has been permanently suspended.</size>\n\n";
                case 92:
                    return "<size=33>Your name violates our terms, as it was found to be inappropriate by our Player Behavior & Justice team, therefore your account has been permanently suspended.</size>\n\n";
                case 93:
                    return "Due to intentionally transferred coins through purposeful losing on this account, your account has been permanently suspended.\n\n";
                default:
                    return "Your account has been permanently suspended for violations of the our policy.\n\n";
            }
        }

        /// <summary>
        /// Clears loginErrorPopup first so that a failure during the retry can present a new popup.
        /// </summary>
        private void TryStartLoginAgain(LoginType loginType)
        {
            loginErrorPopup = null;
            if (loginType == LoginType.FACEBOOK)
            {
                FacebookButtonPressed();
            }
            else
            {
                GuestButtonPressed();
            }
        }

        /// <summary>
        /// Shows the loading widget, then opens the suspension page with zid, support site and a
        /// two-letter language code as query parameters. The page name is appended directly to
        /// popup_url, so popup_url must end with its path separator.
        /// </summary>
        public void PresentGdprSuspendedPopup()
        {
            loadingWidgetController.ShowLoadingWidget(10, 0);
            string gdprSuspendedSiteUrl = String.Format("{0}suspended.html?client=unity&zid={1}&csUrl={2}&language={3}", wellezoModel.gdprData.popup_url, wellezoModel.wellezoData.zid, wellezoModel.wellezoData.cs_site_url, LanguageHelper.Get2LetterISOCodeFromSystemLanguage());
            GdprWebViewHelper.OpenGdprPopup(gdprSuspendedSiteUrl);
        }

        /// <summary>
        /// Fetches a PIN before opening the deletion page. AddOnce makes the handler run for just
        /// one response, and it is registered before the request is dispatched so a quick reply is
        /// not missed.
        /// </summary>
        public void PresentGdprDeletePendingPopup()
        {
            loadingWidgetController.ShowLoadingWidget(10, 0);
            wellezoPinResponseSignal.AddOnce(OnWellezoPinResponse);
            wellezoPinRequestSignal.Dispatch();
        }

        private void OnWellezoPinResponse(bool success)
        {
            // If the PIN request failed, the page still opens, with an empty pin parameter.
            string pin = success ? wellezoModel.pinData.pin : string.Empty;
            // Adds the app ID and privacy site URL on top of the fields the suspension page uses.
            string gdprDeletePendingSiteUrl = String.Format("{0}accountDeleted.html?client=unity&zid={1}&pin={2}&appId={3}&csUrl={4}&gdprBaseUrl={5}&language={6}", wellezoModel.gdprData.popup_url, wellezoModel.wellezoData.zid, pin, wellezoModel.wellezoData.app_id, wellezoModel.wellezoData.cs_site_url, wellezoModel.wellezoData.privacy_site_url, LanguageHelper.Get2LetterISOCodeFromSystemLanguage());
            GdprWebViewHelper.OpenGdprPopup(gdprDeletePendingSiteUrl);
        }
    }
}
