/*
 * Sends analytics after login: a single login-type event per device, then an A/B test event for
 * each qualifying test on the user model. Nothing is sent when the model has no user.
 */
using System;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.http;
using strange.extensions.command.impl;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
	public class SendSuccessEventCommand : Command
	{
		[Inject]
		public IAnalyticsService analyticsService { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public LoginType loginType { get; set; }

		[Inject]
		public IZTrackManager zTrackManager { get; set; }

		[Inject]
		public ZTrackHelper zTrackHelper { get; set; }

		[Inject]
		public IPeakLogger logger { get; set; }

		public override void Execute()
		{
			if (userModel.user == null)
			{
				logger.W("userModel.user is null. Cancel all analytics events.");
				return;
			}
			SendTrackEvent();
			SendABTestEvent();
		}

		private void SendTrackEvent()
		{
			// The PlayerPrefs flag makes the login event fire once; it is set even when the login
			// type matches neither branch.
			if (!PlayerPrefs.HasKey("adjust-login-fb-or-guest"))
			{
				// If user logged in with facebook
				if (loginType == LoginType.FACEBOOK)
				{
					analyticsService.TrackEvent(AnalyticsConstants.ADJUST_FB_LOGIN, null, null, null, false);
				}
				// If user as a guest
				else if (loginType == LoginType.GUEST)
				{
					analyticsService.TrackEvent(AnalyticsConstants.ADJUST_GUEST_LOGIN, null, null, null, false);
				}
				PlayerPrefs.SetInt("adjust-login-fb-or-guest", 1);
			}
		}

		private void SendABTestEvent()
		{
			if (userModel.abTests == null) return;

			foreach (var abTest in userModel.abTests)
			{
				// && binds tighter than ||, so ONLY_TRACK tests are always sent, while
				// TRACK_REPORT tests must also be listed in VALID_AB_TESTS.
				if (abTest.tracking_request_type == (int)ABTestTracking.TrackType.ONLY_TRACK ||
				    abTest.tracking_request_type == (int)ABTestTracking.TrackType.TRACK_REPORT &&
				    GinRummyConstants.VALID_AB_TESTS.Contains(abTest.name))
				{
					SendABEvent(abTest);
				}
			}
		}

		private void SendABEvent(ABTest abTest)
		{
			if (userModel.user == null || abTest == null) return;
			// The taxonomy holds the test's name and description, two empty fields and the
			// chip/gem summary; level and build number are passed separately.
			Taxonomy taxonomy = new Taxonomy(abTest.name, abTest.description, string.Empty, string.Empty, zTrackHelper.GetUserChipGem());

			zTrackManager.SendABTestEvent(userModel.user.level, taxonomy, BuildInfo.BuildNumber);
		}
	}
}
