/*
 * Connects a native iOS Facebook login to the Facebook Unity SDK. iosLogin is passed a game object
 * name and two method names, and the handlers OnNativeLoginSuccess and OnNativeLoginError each
 * take one string. On success, the JSON token is rebuilt into AccessToken.CurrentAccessToken and
 * the Facebook login is continued by signal. On error, a PlayerPrefs flag is stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Facebook.Unity;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using strange.extensions.signal.impl;

namespace net.fendenor.ginrummy
{
	public class IosLoginManager : strange.extensions.mediation.impl.View
	{
		private const string CancelError = "User cancelled read permissions.";
		public const string IosFacebookSystemLoginKey = "IosFacebookSystemLoginKey";

		[DllImport("__Internal")]
		public static extern bool isLoggedInFacebookViaSystemAccount();

		[DllImport("__Internal")]
		public static extern void iosLogin(string gameObjectName, string successMethodName, string errorMethodName);

		#region Services
		[Inject] public net.fendenor.gaminglib.logger.IPeakLogger logger { get; set; }
		[Inject] public UserModel userModel { get; set; }
		[Inject] public LoginFailedSignal loginFailedSignal { get; set; }
		[Inject] public ContinueFacebookLoginSignal continueFacebookLoginSignal { get; set; }
		[Inject] public AppPerformanceFunnel appPerformanceFunnel { get; set; }
		[Inject] public LoadingWidgetController loadingWidgetController { get; set; }
		#endregion

		public void OnNativeLoginSuccess(string message)
		{
			try
			{
				NativeAccessToken token = JsonUtility.FromJson<NativeAccessToken>(message);
				string format = "yyyy-MM-dd HH:mm:ss";
				// Both dates must match this format exactly under the invariant culture; any other
				// text throws and ends up in the catch below.
				DateTime expirationTime = DateTime.ParseExact(token.expirationTime, format, CultureInfo.InvariantCulture);
				DateTime lastRefresh = DateTime.ParseExact(token.lastRefresh, format, CultureInfo.InvariantCulture);
				AccessToken accessToken = new AccessToken(token.tokenString, token.userId, expirationTime, token.permissions, lastRefresh);
				AccessToken.CurrentAccessToken = accessToken;

				continueFacebookLoginSignal.Dispatch(LoginType.FACEBOOK);

				loadingWidgetController.ShowLoadingWidget(90, 0);
				SendAnalyticsEvent();
			}
			catch (Exception ex)
			{
                logger.E("IosLoginManager exception: " + ex.Message);
                // Only the exception text is logged; the rethrown exception wraps the original and
                // has the raw native message appended.
                throw new Exception(ex.Message + "- IosLoginManager exception: " + message, ex);
			}
		}

		public void OnNativeLoginError(string message)
		{
			// The flag is set on every error, whether or not a failure signal follows.
			PlayerPrefs.SetInt(IosFacebookSystemLoginKey, 1);

			// When a user is already loaded, the error is recorded but no login failure is
			// dispatched.
			if (userModel.user == null)
			{
				loginFailedSignal.Dispatch (LoginType.FACEBOOK, new util.Error (702, message));
			}
		}

		private void SendAnalyticsEvent()
		{
			appPerformanceFunnel.SendStepEvent("FacebookConnect");
		}
	}

	[System.Serializable]
	public class NativeAccessToken
	{
		/// <summary>
		/// The field names must match the JSON keys, because JsonUtility maps values by field name;
		/// the dates stay strings until they are parsed above.
		/// </summary>
		public string tokenString;
		public string userId;
		public string expirationTime;
		public List<string> permissions;
		public string lastRefresh;
	}
}
