/*
 * Applies a new feature set from the server and compares each feature with the user's current one
 * to detect unlocks. For a newly unlocked feature it may show a notification depending on the
 * current scene, and it can log an unlock analytics event with a day count and collect the
 * matching signal. The user's features are replaced before the collected signals are dispatched,
 * so listeners run against the new set.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using net.fendenor.ginrummy.director;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
	public class FeatureUpdateResponseCommand : Command
	{
		[Inject]
		public Features newFeatures { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public INotificationManager notificationManager { get; set; }

		[Inject]
		public Wellezo.GinRummyPlus.Analytics.FeaturesAnalytics featuresAnalytics { get; set; }
		[Inject]
		public PrivateTableUnlockedSignal privateTableUnlockedSignal { get; set; }
		[Inject]
		public ChatUnlockedSignal chatUnlockedSignal { get; set; }
		[Inject]
		public AutoSortUnlockedSignal autoSortUnlockedSignal { get; set; }
		[Inject]
		public PrivateMessageUnlockedSignal privateMessageUnlockedSignal { get; set; }

		/// <summary>
		/// Unlock signals gathered during Execute and dispatched only at its end.
		/// </summary>
		private System.Collections.Generic.List<Signal> unlockedSignals;

		public override void Execute ()
		{
			unlockedSignals = new List<Signal> (); 
			// An unlock is a feature not active now in the old set but active in the new one.
			if (!this.userModel.features.private_table.ActiveNow && newFeatures.private_table.active) {
				// Countdown seconds are rounded up to whole days, so 90000 s is about 1.04 days
				// and becomes 2.
				int privateTableDays = (int)Math.Ceiling (newFeatures.private_table.countdown / (60.0 * 60.0 * 24));

				// The notification is skipped over the wheel of fortune and chest scenes, but the
				// signal and analytics event still go out.
				if (!GinCamera.GetTopScene ().IsWheelOfFortune () && !GinCamera.GetTopScene ().IsChest()){
					Notification notification = new Notification ();
					notification.id = Notification.NotificationId.SamTip;
					notification.message = string.Format ("AWESOME CHOICE!\nYou're going to enjoy the {0} days PRIVATE TABLE feature more than regular tables with your family and friends!", privateTableDays);
					notification.timeout = 20;
					notificationManager.ShowNotification (notification);
				}

				unlockedSignals.Add (privateTableUnlockedSignal);

				featuresAnalytics.SendFeatureUnlockEvent (Wellezo.GinRummyPlus.Analytics.FeatureType.private_table, privateTableDays);
			} 

			// Double daily bonus only shows a notification, with no signal or analytics event. Its
			// dates run from tomorrow to now plus the remaining seconds.
			if (!userModel.features.double_daily_bonus.active && newFeatures.double_daily_bonus.active) {
				DateTime tomorrow = DateTime.Now.AddDays (1);
				DateTime doubleDailyBonusDate = DateTime.Now.AddSeconds (newFeatures.double_daily_bonus.remaining_time);
				Notification notification = new Notification ();
				notification.id = Notification.NotificationId.SamTip;
				notification.message = string.Format ("You will start to earn double daily bonus from {0} to {1}", 
					tomorrow.ToShortDateString (), doubleDailyBonusDate.ToShortDateString ());
				notification.timeout = 10;
				notificationManager.ShowNotification (notification);
			}

			if (!userModel.features.chat.ActiveNow && newFeatures.chat.active) {
				int chatDays = (int)Math.Ceiling (newFeatures.chat.countdown / (60.0 * 60.0 * 24));
				// The chat and auto sort notifications show only while the inbox scene is on top.
				if (GinCamera.GetTopScene().IsInbox ()) {
					Notification notification = new Notification ();
					notification.id = Notification.NotificationId.SamTip;
					notification.message = string.Format ("CONGRATULATIONS!\nTime to get into the spirit of Gin Rummy Plus Community");
					notification.timeout = 10;
					notificationManager.ShowNotification (notification);
				}

				unlockedSignals.Add (chatUnlockedSignal);

				featuresAnalytics.SendFeatureUnlockEvent (Wellezo.GinRummyPlus.Analytics.FeatureType.chat, chatDays);
			}

			if (!userModel.features.auto_card_sort.ActiveNow && newFeatures.auto_card_sort.active) {
				int autoCardSortDays = (int)Math.Ceiling (newFeatures.auto_card_sort.countdown / (60.0 * 60.0 * 24));
				if (GinCamera.GetTopScene().IsInbox ()) {
					notificationManager.ShowNotification ("Good Luck! I am pretty sure that AUTO SORT feature help you knock'em all easily!",
						10, Notification.NotificationId.AutoSortUnlock);
				}
				
				unlockedSignals.Add (autoSortUnlockedSignal);

				featuresAnalytics.SendFeatureUnlockEvent (Wellezo.GinRummyPlus.Analytics.FeatureType.auto_sort, autoCardSortDays);
			}

			if (!userModel.features.private_message.active && newFeatures.private_message.active) {
				Notification notification = new Notification ();
				notification.id = Notification.NotificationId.SamTip;
				notification.message = string.Format ("CONGRATULATIONS!\nYou just unlocked the unlimited inbox message feature");
				notification.timeout = 10;
				notificationManager.ShowNotification (notification);

				unlockedSignals.Add (privateMessageUnlockedSignal);

				// The private message unlock reports zero days to analytics.
				featuresAnalytics.SendFeatureUnlockEvent (Wellezo.GinRummyPlus.Analytics.FeatureType.private_message, 0);
			}

			userModel.features = newFeatures;

			// The signal count is read once before the loop starts.
			for (int i = unlockedSignals.Count, j = 0; j < i ; j++){
				unlockedSignals[j].Dispatch();
			}
		}
	}
}
