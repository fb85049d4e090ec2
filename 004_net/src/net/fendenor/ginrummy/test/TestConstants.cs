/*
 * Names and slash-separated hierarchy paths that the integration tests pass to their find, click
 * and assert helpers, grouped by screen. Each value must match the scene's object names exactly,
 * including spaces and case, so renaming an object in a scene means updating its string here.
 * Popup entries end in "(Clone)" because Unity adds that suffix to the name of an instantiated
 * prefab copy.
 */
namespace net.fendenor.ginrummy.test
{
    public class TestConstants
    {
        /// <summary>
        /// Every test class in these files passes this to its DynamicTest attribute, so it must
        /// stay const: attribute arguments have to be compile-time constants.
        /// </summary>
        public const string RootScene = "RootScene";

        // Lobby Buttons
        public const string BUTTON_PLAY_NOW = "Rookies/UI Images/Play Now";
        public const string BUTTON_MENU = "MenuButton";
        public const string BUTTON_INBOX_INGAME = "InboxButton";
        public const string BUTTON_BUYCOINS_INGAME = "GetCoinsButton";
        public const string BUTTON_INBOX_COLLECT_ALL = "CollectAll";
        public const string TEXT_LOBBY_INBOX_COUNT = "LobbyCanvas/Footer/Inbox/Indicator/Count";
        public const string BUTTON_NOTIFICATION_DEFAULT_CLOSE = "NotificationView/CloseButton";
        public const string BUTTON_BUYCOINS_EXIT = "Classic/BackButton";
        public const string TEXT_PROFILEVIEW_LEVEL = "LobbyProfileView/LevelText";
        public const string TEXT_PROFILEVIEW_CHIPS = "LobbyProfileView/ChipsText";

        // Rookies
        public const string BUTTON_CREATE_TABLE_ROOKIES = "Rookies/UI Images/Create";
        public const string BUTTON_CREATE_TABLE_CONFIRM = "CreateTableUI/CreateButton";
        public const string GAMEOBJECT_OPPONENT_PLAYER_VIEW = "OpponentPlayerView";
        public const string BUTTON_LOBBY_FRIENDS = "Footer/Friends";
        public const string BUTTON_GAME_ADD_FRIEND = "AddFriendButton";
        public const string BUTTON_GAME_REMOVE_FRIEND = "RemoveFriendButton";

        // End Game
        public const string GAMEOBJECT_GAMEEND_POPUP = "GameEndPopup(Clone)";

        // Game Start
        public const string GAMEOBJECT_GAMESTART_POPUP = "GameStartPopup(Clone)";
        /// <summary>
        /// These paths all start with the popup's root name, so a change to that instantiated name
        /// must be made in each of them as well.
        /// </summary>
        public const string TEXT_GAMESTART_POPUP_PLAYER_CHIPS = "GameStartPopup(Clone)/Inline/Left/Chips";
        public const string TEXT_GAMESTART_POPUP_PLAYER_NAME = "GameStartPopup(Clone)/Inline/Left/Name";
        public const string TEXT_GAMESTART_POPUP_PLAYER_LEVEL = "GameStartPopup(Clone)/Inline/Left/LevelStar/Level";
        public const string TEXT_GAMESTART_POPUP_OPPONENT_CHIPS = "GameStartPopup(Clone)/Inline/Right/Chips";
        public const string TEXT_GAMESTART_POPUP_OPPONENT_NAME = "GameStartPopup(Clone)/Inline/Right/Name";
        public const string TEXT_GAMESTART_POPUP_OPPONENT_LEVEL = "GameStartPopup(Clone)/Inline/Right/LevelStar/Level";

        // Challenges
        public const string GAMEOBJECT_CHALLENGE_POPUP = "ChallengePopup(Clone)";
        public const string BUTTON_CHALLENGE_REJECT = "ChallengePopup(Clone)/LeaveButton";
        public const string BUTTON_CHALLENGE_ACCEPT = "ChallengePopup(Clone)/AcceptButton";

        // Facebook
        public const string BUTTON_SETTINGS = "Settings";
        public const string BUTTON_SETTINGS_FACEBOOK_LOGIN = "FbLoginButton";
        public const string BUTTON_SETTINGS_LOGOUT = "FbLogoutButton";

        // Friend
        public const string GAMEOBJECT_FRIEND_NOTIFICATION_VIEW = "FriendshipNotificationView";
        public const string GAMEOBJECT_FRIEND_NOTIFICATION_REPLY_COMPONENTS = "FriendshipNotificationView/ReplyComponents";
        public const string GAMEOBJECT_FRIEND_NOTIFICATION_REQUEST_COMPONENTS = "FriendshipNotificationView/RequestComponents";

        // Tournament
        public const string TournamentJoinButton = "TournamentImage";
        public const string TournamentPlayButton = "PlayButtonContainer";
        public const string TournamentPlayButtonText = "PlayButtonText_Start";
        public const string TournamentProfile = "Profile";
        public const string TournamentRewardProfile = "RewardProfile";
        public const string TournamentRewardCounter = "RewardCounter";
    }
}
