/*
 * Runs the HTTP login that fetches session data for a Facebook or guest login, and fills the app,
 * user, tournament and consent models from it. On iOS with no stored device UID, it first asks the
 * server for a device ID tied to the advertising identifier. It then continues to the regular
 * login whatever that lookup returns, unless the HTTP call itself errors. The command is retained
 * across these asynchronous steps; a failure resets the login state and dispatches a failure
 * signal. After a success it may report the advertising identifier to the server, once for each
 * new value, remembered in PlayerPrefs.
 */
using UnityEngine;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.build;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.logger;
using UnityNativePlugins.VendorId;
using Wellezo.GinRummyPlus.Analytics;
using strange.extensions.command.impl;
using net.fendenor.ginrummy.tournament;

namespace net.fendenor.ginrummy
{
	public class LoginDataCommand : Command
	{
		private const string loginHashService = "mobile/login";
		private const string idfaGetDeviceIdService = "mobile/get_device_information_by_idfa";
		private const string idfaSaveDevieIdService = "mobile/device_information/idfa";
		/// <summary>
		/// Holds the last advertising identifier that synchronized successfully;
		/// ShouldSynchronizeIdfa compares against it.
		/// </summary>
		private const string synchronizedIdfaPlayerPrefsKey = "synchronizedGameCenterIdPlayerPrefsKey";
		/// <summary>
		/// Used as the prefix of the guest hash input in GetGuestToken.
		/// </summary>
		private const string secretKey = "GUEST_LOGIN_SECRET_PLACEHOLDER";

		private const string defaultGuestId = "0";
		/// <summary>
		/// Set in Execute or ShouldSynchronizeIdfa, and read by the logging and synchronization
		/// callbacks.
		/// </summary>
		private string idfa;

		[Inject]
		public LoginType loginType{ get; set;}
		[Inject]
		public IFacebookService facebookService{ get; set; }
		[Inject]
		public IHttpClient httpClient { get; set; }
		[Inject]
		public IPeakLogger logger { get; set; }
		[Inject]
		public AppModel appModel { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public LoginFailedSignal loginFailedSignal { get; set; }
		[Inject]
		public ShowVideoAdForBannedUserSignal showVideoAdForBannedUserSignal { get; set; }
		[Inject]
		public VendorIdHelper vendorIdHelper { get; set; }
		[Inject]
		public TournamentModel TournamentModel { get; set; }
		[Inject]
		public WellezoModel wellezoModel{ get; set; }
		[Inject]
		public FirstUserAnalytics firstUserAnalytics { get; set; }

		public override void Execute()
		{
			// Retain keeps the command alive while the HTTP callbacks run; LoginHashSuccess and
			// LoginFailed call Release to end it.
			Retain();

			appModel.loginStartTime = System.DateTime.Now;
			appModel.loginStatus = LoginState.LOGIN_INPROGRESS;

			// Only iOS with an empty device UID takes the advertising-identifier step first.
			if (ShouldNotContinueToRegularLogin())
			{
				logger.I("Idfa Login process has been started.");
				idfa = VendorIdFacade.GetInstance().GetAdvertisingIdentifier();
				if (string.IsNullOrEmpty(idfa))
				{
					logger.I("Idfa Login process has been failed because of lack of idfa.");
					// With no identifier, a device ID is created locally and the regular login
					// follows straight away.
					DeviceIdManager.CreateCrossDeviceIdentifierAfterIdfaStep();
					ContinueToRegularLogin();
				}
				else
				{
					SendRequestForDeviceIdWithIdfa(idfa);
				}
			}
			else
			{
				ContinueToRegularLogin();
			}
		}

		private HttpRequest RequestForFacebook()
		{
			// A Facebook login sends the SDK's user ID and access token along with the whole-hour
			// UTC offset.
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.GenerateServiceUrl(loginHashService), RequestMethod.GET)
					.AddParameter("uid", facebookService.UserId)
					.AddParameter("access_token", facebookService.AccessTokenString)
					.AddParameter("timezone", GetLocalTimeZone())
					.EnableLog()
					.Build();
			return request;
		}

		private HttpRequest RequestForGuest()
		{
			// Guests always send uid 0 with a hash over the secret, that uid and the device UID,
			// so only the device UID differs between guests.
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.GenerateServiceUrl(loginHashService), RequestMethod.GET)
					.AddParameter("uid", defaultGuestId)
					.AddParameter("hash", GetGuestToken(defaultGuestId))
					.AddParameter("timezone", GetLocalTimeZone())
					.EnableLog()
					.Build();
			return request;
		}

		private void SendRequestForDeviceIdWithIdfa(string idfa)
		{
			logger.I("Idfa Device Id request has been started for idfa: " + idfa);
			HttpRequest request = new HttpRequest.Builder(this.appModel.GenerateServiceUrl(idfaGetDeviceIdService),
										RequestMethod.GET)
										.AddParameter("idfa", idfa)
										.AddParameter("hash", CommonUtil.GetMD5FromString("IDFA_HASH_SALT_PLACEHOLDER" + idfa))
										.EnableLog().Build();

			httpClient.Send(request, IdfaRequestSuccess, IdfaRequestError);
		}

		public void LoginHashError(HttpError error)
		{
			// Only a bad-request error on a Facebook login logs out of Facebook; every error then
			// fails the login.
			if(loginType == LoginType.FACEBOOK && error.IsBadRequest())
			{
				facebookService.Logout();
			}
			LoginFailed(error.Text);
		}

		/// <summary>
		/// The checks run in a fixed order: empty body, parse failure, blocked country,
		/// unsuccessful request, forced update, then GDPR status. The first one that hits stops
		/// processing, and UpdateModel is reached only when all of them pass.
		/// </summary>
		public void LoginHashSuccess(HttpResponse response)
		{
			if (response == null || string.IsNullOrEmpty(response.Text))
			{
				LoginFailed("Null response from login data", (int)Error.Type.LOGIN_ERROR);
				return;
			}
			LoginData loginData;
			try
			{
				loginData = JsonUtility.FromJson<LoginData>(response.Text);
			}
			catch (System.Exception exception)
			{
				LoginFailed(exception.Message, (int)Error.Type.LOGIN_ERROR);
				return;
			}
			if (loginData.FailedDueToBlockedCountry)
			{
				LoginFailed(loginData.message, (int)Error.Type.COUNTRY_NOT_SUPPORT);
				return;
			}
			if (!loginData.IsRequestSuccessful)
			{
				LoginFailed(loginData.message);
				return;
			}
			if(loginData.force_update)
			{
				// A forced update is passed to ShowVideoAdForBannedUserCommand with a ban value of
				// -1 instead of failing here.
				showVideoAdForBannedUserSignal.Dispatch(loginType, (int)Error.Type.FORCE_UPDATE, new UserBan(-1));
				return;
			}

			// Consent data is stored before the GDPR check, so it is kept even when that check
			// fails the login.
			wellezoModel.wellezoData = loginData.wellezo;
			wellezoModel.gdprData = loginData.gdpr;
			// Any status other than NONE blocks the login, and Facebook users are logged out as
			// well.
			if(loginData.gdpr.current_status != (int)GDPRUtil.GDPRStatus.NONE) //CHECK GDPR status
			{
				if (loginType == LoginType.FACEBOOK)
				facebookService.Logout();
				LoginFailed("Can not authorize due to GDPR", (int)Error.Type.BLOCKED_DUE_TO_GDPR);
				return;
			}
			
			UpdateModel(loginData);
            firstUserAnalytics.SendLoginData();
			// Deleting this key turns off the force-update ad in ShowVideoAdForBannedUserCommand,
			// which needs the key to exist.
			PlayerPrefs.DeleteKey(ShowVideoAdForBannedUserCommand.forceUpdateReceivedOnce);

			if (ShouldSynchronizeIdfa())
			{
				// Synchronization is not awaited: Release follows at once, and the sync callbacks
				// only log and store the key.
				SynchronizeIdfa(idfa);
			}

			Release();
		}

		private void LoginFailed(string errorText, int errorCode = (int)Error.Type.LOGIN_ERROR)
		{
			// Resets the login state and reports the error with its code, which defaults to
			// LOGIN_ERROR. It then marks the command failed and releases it.
			appModel.loginStatus = LoginState.NOT_LOGGED_IN;
			logger.I("Login service error: " + errorText);
			loginFailedSignal.Dispatch(loginType, new Error(errorCode, errorText));
			Fail();
			Release();
		}

		public string GetGuestToken(string uid)
		{
			return CommonUtil.GetMD5FromString(secretKey + uid + BuildInfo.DeviceUID);
		}

		private string GetLocalTimeZone()
		{
			System.TimeZone zone = System.TimeZone.CurrentTimeZone;
			System.DateTime dateTime = System.DateTime.Now;
			// Only whole hours are kept, so an offset of +5:30 gives "5" and -3:30 gives "-3".
			var offset = zone.GetUtcOffset(dateTime).Hours;
			return offset.ToString();
		}

		private void UpdateModel(LoginData data)
		{
			appModel.newVersion = data.new_version;
			appModel.loginDataReceiveDate = System.DateTime.Now;
			appModel.serverList = data.servers;
			appModel.hash = data.hash;
			appModel.web_token = data.web_token;
			appModel.payload = data.payload;

			userModel.paymentInfo = data.user.payment_info;
			userModel.isUserNewAmongAllPlatforms = data.user.new_install;
			userModel.abTests = data.ab_test;
			userModel.httpLoginUserId = data.user.id;
			userModel.features = data.features;
			userModel.config = data.config;

			// Runs last so it sees the user model as just updated.
			TournamentModel.IsTournamentEnabledForUser = userModel.IsTournamentEnabledForUser(); ;
		}

		private bool ShouldNotContinueToRegularLogin()
		{
			return BuildInfo.isIOS() && string.IsNullOrEmpty(BuildInfo.DeviceUID);
		}

		private void ContinueToRegularLogin()
		{
			// Any login type other than FACEBOOK, guest included, uses the guest request.
			HttpRequest request = (loginType == LoginType.FACEBOOK) ? RequestForFacebook() : RequestForGuest();
			httpClient.Send(request, LoginHashSuccess, LoginHashError);
		}

		private void IdfaRequestSuccess(HttpResponse httpResponse)
		{
			logger.I("Idfa Device Id request has been completed for idfa: " + idfa);
			try
			{
				IdfaDeviceIdData idfaDeviceId = JsonUtility.FromJson<IdfaDeviceIdData>(httpResponse.Text);
				// A valid device ID from the server is saved. An invalid one, or any exception
				// while parsing, creates a fresh identifier instead, and either way the regular
				// login follows.
				if (DeviceIdManager.IsDeviceIdValid(idfaDeviceId.data.device_id))
				{
					vendorIdHelper.SaveNewDeviceId(idfaDeviceId.data.device_id);
				}
				else
				{
					DeviceIdManager.CreateCrossDeviceIdentifierAfterIdfaStep();
				}
				ContinueToRegularLogin();
			}
			catch
			{
				DeviceIdManager.CreateCrossDeviceIdentifierAfterIdfaStep();
				ContinueToRegularLogin();
			}
		}

		private void IdfaRequestError(HttpError error)
		{
			// Unlike an invalid response body, a transport error ends the login instead of
			// continuing.
			LoginFailed("Idfa Device Id request has been failed for idfa: " + idfa + " with error: " + error.Text);
		}

		private bool ShouldSynchronizeIdfa()
		{
			// This checks the runtime platform, and it refreshes idfa from the device before
			// comparing.
			if(Application.platform != RuntimePlatform.IPhonePlayer)
			{
				return false;
			}
			idfa = VendorIdFacade.GetInstance().GetAdvertisingIdentifier();
			// Sync only when the identifier is present and differs from the stored one, so a
			// missing key never matches a non-empty identifier.
			return !string.IsNullOrEmpty(idfa) && !PlayerPrefs.GetString(synchronizedIdfaPlayerPrefsKey).Equals(idfa);
		}

		private void SynchronizeIdfa(string idfa)
		{
			logger.I("Idfa Device Id synchronization has been started for idfa: " + idfa);
			HttpRequest request = new HttpRequest.PeakBuilder(appModel.GenerateServiceUrl(idfaSaveDevieIdService), RequestMethod.GET)
				.AddParameter("idfa", idfa)
				.AddParameter("hash", CommonUtil.GetMD5FromString("IDFA_HASH_SALT_PLACEHOLDER" + idfa))
				.EnableLog()
				.Build();
			httpClient.Send(request, SynchronizeIdfaSuccess, SynchronizeIdfaError);
		}

		private void SynchronizeIdfaSuccess(HttpResponse httpResponse)
		{
			logger.I("Idfa Device Id synchronization has been completed for idfa: " + idfa);
			// The key is stored only on success, so a failed sync is tried again at the next
			// successful login.
			PlayerPrefs.SetString(synchronizedIdfaPlayerPrefsKey, idfa);
		}

		private void SynchronizeIdfaError(HttpError error)
		{
			logger.I("Idfa Device Id synchronization has been failed for idfa: " + idfa + " with error: " + error.Text);
		}
	}

	/// <summary>
	/// JSON shape of the device-ID lookup response, with the ID nested under a data object.
	/// </summary>
	[System.Serializable]
	public class IdfaDeviceIdData
	{
		public IdfaDeviceId data;
	}

	[System.Serializable]
	public class IdfaDeviceId
	{
		public string device_id;
		public string idfa;
	}
}
