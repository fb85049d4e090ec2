/*
 * Plain data record for one in-app notification: message, id, display timeout, sound clip name,
 * optional callbacks and an optional user, as queued and presented by NotificationManager.
 */
using System;

namespace net.fendenor.ginrummy
{
	public class Notification
	{
		/// <summary>
		/// NotificationManager drops a new notification whose id is already shown or queued, except
		/// for Default and UserJoinedLeft.
		/// </summary>
		public enum NotificationId
		{
			Default,
			NotYourTurn,
			AlreadyPicked,
			MissedTurn,
			YourTurn,
			PleaseWait,
			ThankYou,
			Lock,
			ShareSuccess,
			PurchaseToUnlock,
			UserJoinedLeft,
			SamTip,
			InvalidBetInput,
			PermissionInfo,
			PermissionGoToSettings,
			Sorry,
			Congratulation,
			Spectator,
			QuestEvent,
			QuestEventFinished,
			InsufficientChips,
			RoundFinishOnPause,
			NoChatOnTournament,
			AutoSortTrial,
			AutoSortUnlock,
			InboxMessage,
			NoRewardedAd,
			ChestRewardAutoSort,
			ChestRewardChat,
			SurveyPrize
		}

		public const int defaultTimeout = 5;
		public int timeout = defaultTimeout;
		public NotificationId id;
		public string audioClipName = "Header Notification";
		public string message;
		public Action<int> countdownAction;
		public Action presentCallback;
		public Action hideCallback;

		public Action confirmCallback;
		public Action cancelCallback;

		public User user;
		public long uid;
	}
}
