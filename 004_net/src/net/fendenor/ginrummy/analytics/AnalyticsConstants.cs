/*
 * Holds the string keys used by the analytics code and resolves per-platform Adjust tokens each
 * time they are read. Every ADJUST_ property checks BuildInfo on each get. Android builds pick the
 * _AMAZON constant when BuildInfo.DeviceType is DeviceType.Amazon and the _ANDROID one otherwise;
 * iOS builds pick _IOS; any other platform gets NOT_AVAILABLE. PURCHASE uses the same order
 * without an Amazon case, and CONNECTION_TYPE maps Unity reachability to a short label. The rest
 * are plain event, placement and action constants.
 */
using net.fendenor.gaminglib.build;

namespace net.fendenor.ginrummy.analytics
{
	/// <summary>
	/// Only static members; the properties compute their result on every read and cache nothing, so
	/// each read calls BuildInfo or Unity again.
	/// </summary>
	public class AnalyticsConstants
	{
		/// <summary>
		/// Android is checked before iOS, so Android wins if both ever held; an Android build whose
		/// DeviceType is Amazon still gets AndroidPurchase, because this property has no Amazon
		/// branch.
		/// </summary>
		public static string PURCHASE
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					return AnalyticsConstants.PURCHASE_ANDROID;
				}
				if (BuildInfo.isIOS())
				{
					return AnalyticsConstants.PURCHASE_IOS;
				}
				return AnalyticsConstants.NOT_AVAILABLE;
			}
		}

		/// <summary>
		/// AnalyticsService passes this value to AdjustConfig as the app token, so on a platform
		/// that is neither Android nor iOS Adjust is started with "N/A".
		/// </summary>
		public static string ADJUST_KEY
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					// The Amazon test sits inside the Android branch, so DeviceType is consulted
					// only when isAndroid() is true; on iOS it is never read.
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_KEY_ANDROID;
					}
					return AnalyticsConstants.ADJUST_KEY_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_KEY_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// E.g. an Android device whose DeviceType is not Amazon returns ADJUST_FB_LOGIN_ANDROID,
		/// and an iOS device returns ADJUST_FB_LOGIN_IOS.
		/// </summary>
		public static string ADJUST_FB_LOGIN
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_FB_LOGIN_ANDROID;
					}
					return AnalyticsConstants.ADJUST_FB_LOGIN_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_FB_LOGIN_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// A caller can tell an unmatched platform from a real token only by comparing the result
		/// with NOT_AVAILABLE.
		/// </summary>
		public static string ADJUST_GUEST_LOGIN
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_GUEST_LOGIN_ANDROID;
					}
					return AnalyticsConstants.ADJUST_GUEST_LOGIN_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_GUEST_LOGIN_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Each event has its own copy of the platform switch, so supporting another platform means
		/// editing every property, not one shared helper.
		/// </summary>
		public static string ADJUST_FIRST_GAME_END
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_FIRST_GAME_END_ANDROID;
					}
					return AnalyticsConstants.ADJUST_FIRST_GAME_END_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_FIRST_GAME_END_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Same choice as ADJUST_FIRST_GAME_END but read from the separate SECOND_GAME_END
		/// constants; the two events never share a token.
		/// </summary>
		public static string ADJUST_SECOND_GAME_END
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_SECOND_GAME_END_ANDROID;
					}
					return AnalyticsConstants.ADJUST_SECOND_GAME_END_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_SECOND_GAME_END_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Returns ADJUST_SECOND_WIN_AMAZON only when the Android check passes and DeviceType
		/// equals Amazon; every other Android device gets the _ANDROID value.
		/// </summary>
		public static string ADJUST_SECOND_WIN
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_SECOND_WIN_ANDROID;
					}
					return AnalyticsConstants.ADJUST_SECOND_WIN_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_SECOND_WIN_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// First purchase and ADJUST_PURCHASE below resolve to different constants on every
		/// platform, so the two events stay distinct.
		/// </summary>
		public static string ADJUST_FIRST_PURCHASE
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_FIRST_PURCHASE_ANDROID;
					}
					return AnalyticsConstants.ADJUST_FIRST_PURCHASE_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_FIRST_PURCHASE_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Like every ADJUST_ property, this returns "N/A" off Android and iOS rather than
		/// throwing, so callers receive a string in all cases.
		/// </summary>
		public static string ADJUST_PURCHASE
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_PURCHASE_ANDROID;
					}
					return AnalyticsConstants.ADJUST_PURCHASE_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_PURCHASE_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// The level number is fixed in the constant names, so tracking another level needs its own
		/// three constants and property.
		/// </summary>
		public static string ADJUST_LEVEL_3_REACH
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_LEVEL_3_REACH_ANDROID;
					}
					return AnalyticsConstants.ADJUST_LEVEL_3_REACH_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_LEVEL_3_REACH_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// The three constants behind this property and ADJUST_POST_INSTALL are private, so the
		/// property is the only way to read them; the other groups are public and can be read
		/// directly, skipping the platform choice.
		/// </summary>
		public static string ADJUST_TUTORIAL_COMPLETE
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_TUTORIAL_COMPLETE_ANDROID;
					}
					return AnalyticsConstants.ADJUST_TUTORIAL_COMPLETE_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_TUTORIAL_COMPLETE_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// AnalyticsService reads this when the service starts, to track the post-install event.
		/// </summary>
		public static string ADJUST_POST_INSTALL
		{
			get
			{
				if (BuildInfo.isAndroid())
				{
					if (BuildInfo.DeviceType != DeviceType.Amazon)
					{
						return AnalyticsConstants.ADJUST_POST_INSTALL_ANDROID;
					}
					return AnalyticsConstants.ADJUST_POST_INSTALL_AMAZON;
				}
				else
				{
					if (BuildInfo.isIOS())
					{
						return AnalyticsConstants.ADJUST_POST_INSTALL_IOS;
					}
					return AnalyticsConstants.NOT_AVAILABLE;
				}
			}
		}

		/// <summary>
		/// Unity's NetworkReachability has three values, so NotReachable is the case that ends in
		/// NoNetwork.
		/// </summary>
		public static string CONNECTION_TYPE
		{
			get
			{
				// Each comparison reads internetReachability afresh, so a change between the two
				// reads can yield the label for either state.
				if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					return AnalyticsConstants.LOCAL_NETWORK;
				}
				if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork)
				{
					return AnalyticsConstants.MOBILE_NETWORK;
				}
				return AnalyticsConstants.NO_NETWORK;
			}
		}

		/// <summary>
		/// The fallback for every platform property when no branch matches.
		/// </summary>
		public const string NOT_AVAILABLE = "N/A";

		public const string PURCHASE_IOS = "iOSPurchase";

		public const string PURCHASE_ANDROID = "AndroidPurchase";

		/// <summary>
		/// Only the values, not the constant names, appear in sent data; keep each value's exact
		/// text, including its mixed casing, when editing.
		/// </summary>
		public const string NOT_ENOUGH_CHIPS_CREATE_PUBLIC_MIN = "NotEnoughChipsCreatePublicMin";

		public const string NOT_ENOUGH_CHIPS_CREATE_PUBLIC_CUSTOM = "NotEnoughChipsCreatePublicCustom";

		public const string NOT_ENOUGH_CHIPS_CREATE_PRIVATE_MIN = "NotEnoughChipsCreatePrivateMin";

		public const string NOT_ENOUGH_CHIPS_CREATE_PRIVATE_CUSTOM = "NotEnoughChipsCreatePrivateCustom";

		public const string NOT_ENOUGH_CHIPS_NOTIFICATION = "NotEnoughChipsNotification";

		public const string NOT_ENOUGH_CHIPS_AUTO_OPEN_JOIN_FRIEND = "NotEnoughChipsAutoOpenJoinFriend";

		public const string NOT_ENOUGH_CHIPS_AUTO_OPEN_AFTER_LOGIN = "NotEnoughChipsAutoOpenAfterLogin";

		public const string NOT_ENOUGH_CHIPS_AUTO_OPEN_CREATE = "NotEnoughChipsAutoOpenCreate";

		public const string NOT_ENOUGH_CHIPS_AUTO_OPEN_JOIN_ROOM = "NotEnoughChipsAutoOpenJoinRoom";

		public const string PURCHASE_TO_UNLOCK = "PurchaseToUnlock";

		public const string LOBBY_BUY_COINS = "BuyCoinsButtonLobby";

		public const string EMOTICON = "Emoticon";

		public const string INBOX = "INBOX";

		public const string INBOX_COLLECT_ALL = "InboxCollectAll";

		public const string INBOX_SEND_ALL = "InboxSendAll";

		public const string INBOX_EXCLUSIVE_OFFER = "InboxExclusiveOffer";

		public const string CAMPAIGN_BUY_COINS = "BuyCoinsButtonCampaignPopup";

		public const string PLAY_WITH_FRIENDS_BALLOON_VIEW = "PlayWithFriendsBalloonView";

		public const string CHAT = "Chat";

		public const string AUTO_SORT = "AutoSort";

		public const string INBOX_UNLOCK_OFFER = "InboxUnlockOffer";

		public const string NotEnoughCurrencyChest = "chestNotEnough";

		public const string TOURNAMENT = "Tournament";

		public const string TOURNAMENT_POPUP_SINGLE = "TournamentPopupSingleChoice";

		public const string TOURNAMENT_POPUP_DOUBLE = "TournamentPopupDoubleChoice";

		public const string TOURNAMENT_PLAY_BUTTON = "TournamentPlayButton";

		public const string AUTO_SORT_UNLOCK_TRIAL = "auto_card_sort_trial";

		/// <summary>
		/// These use an underscore, unlike the "knock&amp;gin" and "straight" rule names
		/// FeaturesAnalytics builds for private tables.
		/// </summary>
		public const string GIN = "gin";

		public const string KNOCK_GIN = "knock_gin";

		/// <summary>
		/// Several AD_ values share text with constants further down, e.g. AD_PLACEMENT_INBOX and
		/// INBOX2 are both "inbox", and AD_LOBBY_BUTTON and LOBBY are both "lobby", so a received
		/// value alone cannot tell which constant produced it.
		/// </summary>
		public const string AD_BANNED_USER = "banned";

		public const string AD_FORCE_UPDATE = "force_update";

		public const string AD_CONSECUTIVE_GAMES = "consecutive_3_games";

		public const string AD_DAILY_BONUS = "daily_bonus";

		public const string AD_PLACEMENT_INBOX = "inbox";

		public const string AD_LOBBY_BUTTON = "lobby";

		public const string AD_INSUFFICIENT_CHIPS = "insufficient_chips";

		public const string AD_DAILY_WIN = "consecutive_wins";

		public const string AD_LEVEL_UP = "level_up";

		public const string AD_TOURNAMENT = "tournament";

		public const string WOF_CHIPS = "Chips";

		public const string WOF_BOOSTER = "Booster";

		public const string REWARDED = "rewarded";

		public const string INTERSTITIAL = "interstitial";

		public const string CLICK = "click";

		public const string AD_LOADED = "ad_loaded";

		public const string AD_NOT_LOADED = "ad_not_loaded";

		public const string AD_WATCHED = "ad_watch_complete";

		public const string AD_CLOSED = "ad_close_button";

		public const string AD_TRIGGERED = "ad_trigger";

		public const string AD_STARTED = "ad_start";

		public const string REWARD_RECEIVED = "reward_receive";

		public const string UNITY_ADS = "unity_ads";

		public const string LOBBY = "lobby";

		public const string SHOP = "shop";

		public const string NOT_ENOUGH = "not_enough";

		public const string CREATE_TABLE = "create_table";

		public const string TOURNAMENT_LOBBY = "tournament_lobby";

		public const string WinStreakRecover = "win_streak_bring_back";

		public const string RETRY = "retry";

		public const string TABLE = "table";

		public const string OFFER = "offer";

		public const string INBOX2 = "inbox";

		public const string SEE = "see";

		public const string CANCEL = "cancel";

		public const string FIRST = "first";

		public const string SECOND_POPUP = "second_pop_up";

		public const string POPUP = "pop_up";

		public const string RECEIVE = "receive";

		public const string LOBBY_CLICK = "lobby_click";

		public const string POPUP_CLICK = "pop_up_click";

		public const string UNAVAILABLE = "unavailable";

		/// <summary>
		/// FeaturesAnalytics writes "gem" and "coin" as literals for its currency field, so these
		/// must keep that text for the two to agree.
		/// </summary>
		public const string GEM = "gem";

		public const string COIN = "coin";

		public const string LIFE = "life";

		public const string COLLECT_ALL = "collect_all";

		public const string SEND_ALL = "send_all";

		/// <summary>
		/// The app tokens ADJUST_KEY chooses between; each event group below follows the same _IOS,
		/// _ANDROID, _AMAZON triple.
		/// </summary>
		public const string ADJUST_KEY_IOS = "YOUR_ADJUST_APP_TOKEN_IOS";

		public const string ADJUST_KEY_ANDROID = "YOUR_ADJUST_APP_TOKEN_ANDROID";

		public const string ADJUST_KEY_AMAZON = "YOUR_ADJUST_APP_TOKEN_AMAZON";

		public const string ADJUST_FB_LOGIN_IOS = "YOUR_ADJUST_EVENT_FB_LOGIN_IOS";

		public const string ADJUST_FB_LOGIN_ANDROID = "YOUR_ADJUST_EVENT_FB_LOGIN_ANDROID";

		public const string ADJUST_FB_LOGIN_AMAZON = "YOUR_ADJUST_EVENT_FB_LOGIN_AMAZON";

		public const string ADJUST_GUEST_LOGIN_IOS = "YOUR_ADJUST_EVENT_GUEST_LOGIN_IOS";

		public const string ADJUST_GUEST_LOGIN_ANDROID = "YOUR_ADJUST_EVENT_GUEST_LOGIN_ANDROID";

		public const string ADJUST_GUEST_LOGIN_AMAZON = "YOUR_ADJUST_EVENT_GUEST_LOGIN_AMAZON";

		/// <summary>
		/// Unlike its neighbours this key has no per-platform variants and no property.
		/// </summary>
		public const string ADJUST_LOGIN_FB_OR_GUEST = "adjust-login-fb-or-guest";

		public const string ADJUST_FIRST_GAME_END_IOS = "YOUR_ADJUST_EVENT_FIRST_GAME_END_IOS";

		public const string ADJUST_FIRST_GAME_END_ANDROID = "YOUR_ADJUST_EVENT_FIRST_GAME_END_ANDROID";

		public const string ADJUST_FIRST_GAME_END_AMAZON = "YOUR_ADJUST_EVENT_FIRST_GAME_END_AMAZON";

		public const string ADJUST_SECOND_GAME_END_IOS = "YOUR_ADJUST_EVENT_SECOND_GAME_END_IOS";

		public const string ADJUST_SECOND_GAME_END_ANDROID = "YOUR_ADJUST_EVENT_SECOND_GAME_END_ANDROID";

		public const string ADJUST_SECOND_GAME_END_AMAZON = "YOUR_ADJUST_EVENT_SECOND_GAME_END_AMAZON";

		public const string ADJUST_SECOND_WIN_IOS = "YOUR_ADJUST_EVENT_SECOND_WIN_IOS";

		public const string ADJUST_SECOND_WIN_ANDROID = "YOUR_ADJUST_EVENT_SECOND_WIN_ANDROID";

		public const string ADJUST_SECOND_WIN_AMAZON = "YOUR_ADJUST_EVENT_SECOND_WIN_AMAZON";

		public const string ADJUST_FIRST_PURCHASE_IOS = "YOUR_ADJUST_EVENT_FIRST_PURCHASE_IOS";

		public const string ADJUST_FIRST_PURCHASE_ANDROID = "YOUR_ADJUST_EVENT_FIRST_PURCHASE_ANDROID";

		public const string ADJUST_FIRST_PURCHASE_AMAZON = "YOUR_ADJUST_EVENT_FIRST_PURCHASE_AMAZON";

		public const string ADJUST_PURCHASE_IOS = "YOUR_ADJUST_EVENT_PURCHASE_IOS";

		public const string ADJUST_PURCHASE_ANDROID = "YOUR_ADJUST_EVENT_PURCHASE_ANDROID";

		public const string ADJUST_PURCHASE_AMAZON = "YOUR_ADJUST_EVENT_PURCHASE_AMAZON";

		public const string ADJUST_LEVEL_3_REACH_IOS = "YOUR_ADJUST_EVENT_LEVEL_3_REACH_IOS";

		public const string ADJUST_LEVEL_3_REACH_ANDROID = "YOUR_ADJUST_EVENT_LEVEL_3_REACH_ANDROID";

		public const string ADJUST_LEVEL_3_REACH_AMAZON = "YOUR_ADJUST_EVENT_LEVEL_3_REACH_AMAZON";

		private const string ADJUST_TUTORIAL_COMPLETE_IOS = "YOUR_ADJUST_EVENT_TUTORIAL_COMPLETE_IOS";

		private const string ADJUST_TUTORIAL_COMPLETE_ANDROID = "YOUR_ADJUST_EVENT_TUTORIAL_COMPLETE_ANDROID";

		private const string ADJUST_TUTORIAL_COMPLETE_AMAZON = "YOUR_ADJUST_EVENT_TUTORIAL_COMPLETE_AMAZON";

		private const string ADJUST_POST_INSTALL_IOS = "YOUR_ADJUST_EVENT_POST_INSTALL_IOS";

		private const string ADJUST_POST_INSTALL_ANDROID = "YOUR_ADJUST_EVENT_POST_INSTALL_ANDROID";

		private const string ADJUST_POST_INSTALL_AMAZON = "YOUR_ADJUST_EVENT_POST_INSTALL_AMAZON";

		/// <summary>
		/// These three and WellezoId hold the same text that AnalyticsService writes as literals
		/// for its Adjust session callback parameters ("device_id", "cross_device_id", "user_id",
		/// "zid"); renaming one side alone would split the keys.
		/// </summary>
		public const string ADJUST_CALLBACK_DEVICE_ID = "device_id";

		public const string ADJUST_CALLBACK_CROSS_DEVICE_ID = "cross_device_id";

		public const string ADJUST_CALLBACK_USER_ID = "user_id";

		public const string WellezoId = "zid";

		public const string ONE_SIGNAL_ID = "YOUR_ONESIGNAL_APP_ID";

		public const string ONE_SIGNAL_GOOGLE_PROJECT_NUMBER = "YOUR_GOOGLE_PROJECT_NUMBER";

		public const string ONE_SIGNAL_TAG_NOTIFICATION = "Notification";

		public const string ONE_SIGNAL_TAG_NOTIFICATION_DISABLED = "0";

		public const string STARTED_GAME_COUNT_KEY = "StartedGameCount";

		public const int STARTED_GAME_COUNT_LIMIT_FOR_AUTO_PLAY_EVENTS = 3;

		/// <summary>
		/// The labels CONNECTION_TYPE returns; "Wifi" also covers wired LAN, since Unity reports
		/// both as ReachableViaLocalAreaNetwork.
		/// </summary>
		public const string LOCAL_NETWORK = "Wifi";

		public const string MOBILE_NETWORK = "Mobile";

		public const string NO_NETWORK = "NoNetwork";

		public const string ONESIGNAL_CAMPAIGN_ID_KEY = "ref";
	}
}
