/*
 * Holds shared values for the game: reference screen sizes, time spans in seconds, scene object
 * tags, string format patterns, webview query keys, A/B test names, and keys stored per user or
 * per feature. Most are compile-time consts; the colour array, the A/B test list, the two vectors
 * and the message id array are static fields built once, when the class is first used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy {
    public class GinRummyConstants {
        /// <summary>
        /// Equals DEFAULT_WIDTH / DEFAULT_HEIGHT: 1280 / 800 = 1.6.
        /// </summary>
        public const float DEFAULT_ASPECT_RATIO = 1.6f;
        public const float DEFAULT_WIDTH = 1280f;
        public const float DEFAULT_HEIGHT = 800f;
        public const int MAX_FRIEND_COUNT = 100;
        public const float SCREEN_SIZE_THRESHOLD = 7.9f;
        /// <summary>
        /// 24 * 60 * 60 = 86400 seconds, held as a float; hourSeconds below is an int (3600).
        /// </summary>
        public const float daySeconds = 24f * 60f * 60f;
        public const int hourSeconds = 3600;

        public const string TOP_CANVAS_TAG = "TopCanvas";
        public const string HELP_CANVAS_TAG = "HelpCanvas";
        public const string LEAVE_TABLE_CONFIRM_POPUP_TAG = "LeaveTableConfirmPopup";
        public const string ANIMATED_EMOTICON_TAG = "AnimatedEmoticon";
        public const string POPUP_TAG = "Popup";
        public const string GIN_RUMMY_PLUS = "Gin Rummy Plus";
        public const string LOADING_WIDGET = "LoadingWidget";
        public const string USER_TYPE_WEB = "WEB";
        public const string SHAKE = "Shake";
        /// <summary>
        /// Each field is padded to two digits, so 5 and 7 give "05:07". The LONG form pads the
        /// first field to three digits, so 125 and 7 give "125:07". The HMS form adds a third
        /// two-digit field.
        /// </summary>
        public const string TIME_DISPLAY_FORMAT = "{0:00}:{1:00}";
        public const string TIME_DISPLAY_FORMAT_LONG = "{0:000}:{1:00}";
        public const string TIME_DISPLAY_FORMAT_HMS = "{0:00}:{1:00}:{2:00}";

        public const int SERVER_RESTART_DURATION = 8;
        public const string SERVER_RESTART_TIME_KEY = "ServerRestartTime";

        /// <summary>
        /// Query-string style keys that begin with '?'; WEBVIEW_BUY_ITEM_KEY ends in '=', so a
        /// value is expected to follow it.
        /// </summary>
        public const string WEBVIEW_OPEN_BUY_COINS_KEY = "?openBuyCoins";
        public const string WEBVIEW_BUY_ITEM_KEY = "?buyItem=";
        public const string WEBVIEW_CLOSE_KEY = "?closePopup";
        public const string WEBVIEW_OPEN_STORE_KEY = "?openStore";
        public const string WEBVIEW_CLOSE_AND_INBOX_KEY = "?closePopupAndPutItInbox";
        public const string WEBVIEW_CLOSE = "close";
        public const string WEBVIEW_MOVE = "move";
        public const string VIDEO_REWARD_CHIP_UPDATE_AB_TEST = "video_reward_chip_update";
        public const string TOURNAMENT_AB_TEST = "tournament";
        public const string AUTO_SORT_AB_TEST = "gem_auto_card_sort";
        public const string AD_PROVIDER_AB_TEST = "ad_network_type";

        public static Color[] BOTTOM_TAB_BG_COLORS = new Color[]{
            new Color32(0x3B, 0x34, 0x4F, 0xFF),
            new Color32(0x27, 0x24, 0x33, 0xFF)
        };

        public const string hashConstant = "HASH_CONSTANT_PLACEHOLDER";

        /// <summary>
        /// Lists three of the four A/B test names declared above; TOURNAMENT_AB_TEST is not
        /// included.
        /// </summary>
        public static readonly List<string> VALID_AB_TESTS = new List<string> {
            VIDEO_REWARD_CHIP_UPDATE_AB_TEST,
            AUTO_SORT_AB_TEST,
            AD_PROVIDER_AB_TEST
        };

        public static readonly Vector3 VECTOR_ONE = new Vector3(1f, 1f, 1f);

        public static readonly Vector3 VECTOR_ZERO = new Vector3(0, 0, 0);
        
        public static readonly int[] FILTERED_NETWORK_MESSAGES = new int[] { 1005, 2004 };

        public const string WheelOfFortuneEventIdKey = "WheelOfFortuneEventIdKey";
        /// <summary>
        /// Private pattern; callers get the filled-in key through
        /// GetWheelOfFortuneExpireDisplayKey.
        /// </summary>
        const string WHEEL_OF_FORTUNE_EXPIRE_DISPLAY_KEY = "WheelOfFortuneExpireDisplayKey-{0}";
        public const string GUEST_AUTHENTICATION_ERROR = "Google Play Authentication: {0}";

        /// <summary>
        /// Fills the uid into the pattern, so uid "42" gives "WheelOfFortuneExpireDisplayKey-42"
        /// and each user gets a separate key. A null uid formats as an empty string.
        /// </summary>
        public static string GetWheelOfFortuneExpireDisplayKey(string uid) {
            return string.Format(WHEEL_OF_FORTUNE_EXPIRE_DISPLAY_KEY, uid);
        }

        public const string PLAY_NOW_TUTORIAL_KEY = "PlayNowTutorialKey";
        public const string WHEEL_OF_FORTUNE_TUTORIAL_KEY = "WheelOfFortuneTutorialKey";
        public const string TOURNAMENT_TUTORIAL_KEY = "TournamentTutorialKey";
        public const string CHEST_TUTORIAL_KEY = "ChestTutorialKey";
        public const string LegalWarningShownPlayerPrefsKey = "LegalWarningShownPlayerPrefsKey";
    }
}
