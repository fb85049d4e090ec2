/*
 * Starts the Adjust SDK with the platform's app token, tracks the post-install event, and on each
 * login success sets the user id and, when present, the zid as Adjust session callback parameters.
 * StartServiceInMode does the setup: it configures Adjust, adds the device-id parameters before
 * Adjust.start, and subscribes to the login signal. TrackEvent sends Adjust events with optional
 * revenue and an optional once-per-install guard. SendEvent forwards to AnalyticsFacade with level
 * and value parsed to ints.
 */
using System;
using System.Globalization;
using com.adjust.sdk;
using net.fendenor.analytics;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityNativePlugins.Notification;
using Wellezo.Core.Platform;

namespace net.fendenor.ginrummy.analytics
{
	public class AnalyticsService : IAnalyticsService
	{
		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public LoginSuccessSignal loginSuccessSignal { get; set; }

		[Inject]
		public VendorIdHelper VendorIdHelper { get; set; }

		[Inject]
		public WellezoModel WellezoModel { get; set; }

		[Inject]
		public AppModel appModel { get; set; }

		private NotificationFacade NotificationFacade
		{
			get
			{
				return NotificationFacade.GetInstance();
			}
		}

		public void StartServiceInMode()
		{
			this.StartAdjust(AnalyticsConstants.ADJUST_KEY, BuildInfo.isProductionBuild());
			// Tracked on every call, without the PlayerPrefs guard that TrackEvent offers.
			this.SendPostInstallEvent();
			this.loginSuccessSignal.AddListener(new Action<LoginType, LoginResponse>(this.OnLoginSuccess));
		}

		public string GetDeepLinkUrl()
		{
			string deepLinkUrl = this.NotificationFacade.GetDeepLinkUrl();
			if (deepLinkUrl != null)
			{
				return deepLinkUrl;
			}
			// Callers get an empty string instead of null.
			return string.Empty;
		}

		private void OnLoginSuccess(LoginType type, LoginResponse response)
		{
			if (BuildInfo.isUnityEditor())
			{
				return;
			}
			// Removing first drops any value set by an earlier login before the current user id is
			// added.
			Adjust.removeSessionCallbackParameter("user_id");
			Adjust.addSessionCallbackParameter("user_id", this.userModel.UserId);
			if (this.WellezoModel.wellezoData != null)
			{
				this.logger.I("Sending zid (" + this.WellezoModel.wellezoData.zid + ") to Adjust.", null);
				Adjust.removeSessionCallbackParameter("zid");
				Adjust.addSessionCallbackParameter("zid", this.WellezoModel.wellezoData.zid.ToString());
			}
		}

		public void TrackEvent(string key, string amount = null, string currency = null, string transactionId = null, bool onlyFirstTime = false)
		{
			// The event key doubles as the PlayerPrefs key, and it is written only after
			// Adjust.trackEvent returns, so if that call throws the event stays eligible.
			if (onlyFirstTime && PlayerPrefs.HasKey(key))
			{
				return;
			}
			this.logger.D(string.Format("TrackAdjustEvent: key:{0} amount:{1} currency:{2}", key, amount, currency));
			AdjustEvent adjustEvent = new AdjustEvent(key);
			double revenue = 0.0;
			// Parsed with the invariant culture, so "1,299.99" gives 1299.99; null, unparsable,
			// zero or negative amounts leave revenue at or below 0, and the event goes out without
			// revenue or transaction id.
			double.TryParse(amount, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out revenue);
			if (revenue > 0.0)
			{
				adjustEvent.setRevenue(revenue, currency);
				adjustEvent.setTransactionId(transactionId);
			}
			Adjust.trackEvent(adjustEvent);
			if (onlyFirstTime)
			{
				PlayerPrefs.SetInt(key, 1);
			}
		}

		/// <summary>
		/// Level and value that are missing or not whole numbers that fit an int go out empty.
		/// </summary>
		public void SendEvent(string eventName, string level, string value, string step = null, string id = null, string type = null, string customData = null)
		{
			AnalyticsFacade.Instance.SendEvent(eventName, ParseInt(level), ParseInt(value), step, id, type, customData);
		}

		private static int? ParseInt(string text)
		{
			// Uses the current culture and allows surrounding whitespace, so " 42 " gives 42.
			int number;
			if (int.TryParse(text, out number))
			{
				return number;
			}
			return null;
		}

		private void SendPostInstallEvent()
		{
			AdjustEvent adjustEvent = new AdjustEvent(AnalyticsConstants.ADJUST_POST_INSTALL);
			Adjust.trackEvent(adjustEvent);
		}

		private void StartAdjust(string token, bool isProduction)
		{
			// Non-production builds use the Sandbox environment with Verbose logging; production
			// uses Info.
			AdjustEnvironment environment = AdjustEnvironment.Sandbox;
			if (isProduction)
			{
				environment = AdjustEnvironment.Production;
			}
			AdjustConfig adjustConfig = new AdjustConfig(token, environment);
			if (environment == AdjustEnvironment.Production)
			{
				adjustConfig.setLogLevel(AdjustLogLevel.Info);
			}
			else
			{
				adjustConfig.setLogLevel(AdjustLogLevel.Verbose);
			}
			adjustConfig.setLogDelegate(delegate(string log)
			{
				this.logger.I(log, null);
			});
			adjustConfig.setEventBufferingEnabled(false);
			this.AddAdjustSessionCallbackParameters();
			Adjust.start(adjustConfig);
		}

		private void AddAdjustSessionCallbackParameters()
		{
			if (BuildInfo.isUnityEditor())
			{
				return;
			}
			if (BuildInfo.isIOS())
			{
				// iOS sends MD5 hashes of both the unique and the cross-device identifier; Android
				// sends only device_id, and other platforms add nothing.
				Adjust.addSessionCallbackParameter("device_id", CommonUtil.GetMD5FromString(this.VendorIdHelper.GetUniqueDeviceIdentifier()));
				Adjust.addSessionCallbackParameter("cross_device_id", CommonUtil.GetMD5FromString(this.VendorIdHelper.GetCrossDeviceIdentifier()));
				return;
			}
			if (BuildInfo.isAndroid())
			{
				Adjust.addSessionCallbackParameter("device_id", CommonUtil.GetMD5FromString(DeviceInfo.DeviceUniqueIdentifier));
			}
		}
	}
}
