/*
 * Each name is a const copied from a ProtocolConstants member, so editing a number there changes
 * it here at the next compile. Being compile-time constants, the names can serve as switch case
 * labels, but two names with the same value could not both label cases in one switch. Many names
 * differ from their source, so to find a command's definition, search ProtocolConstants for the
 * name on the right, not the left.
 */
namespace net.fendenor.ginrummy
{
    /// <summary>
    /// The command numbers of the server messages that ResponseFactory reads, under the names it
    /// switches on. The numbers are those of ProtocolConstants, which the request classes send.
    /// An incoming friendship carries the add-friend number and a sent friendship's answer the
    /// friendship-reply number: the server hands each on to the other user.
    /// </summary>
    public static class GinRummyNetworkCommandConstants
    {
        /// <summary>
        /// PING and LOGIN keep their source names, while CONNECT_ROOM reads JoinRoomCommand, a name
        /// with no "connect" in it.
        /// </summary>
        public const int PING = ProtocolConstants.pingCommand;
        public const int LOGIN = ProtocolConstants.loginCommand;
        public const int CONNECT_ROOM = ProtocolConstants.JoinRoomCommand;
        public const int AUTO_PICK_ROOM = ProtocolConstants.autoPickRoomCommand;
        public const int CHAT = ProtocolConstants.chatCommand;
        public const int USER_INFO_CHANGE = ProtocolConstants.userInfoChangeCommand;
        public const int PLAY_NOW = ProtocolConstants.playNowCommand;
        public const int USER_PROFILE = ProtocolConstants.userProfileCommand;
        /// <summary>
        /// RESTART_MESSAGE holds the number of CustomNotificationCommand, so searching
        /// ProtocolConstants for "restart" finds nothing.
        /// </summary>
        public const int RESTART_MESSAGE = ProtocolConstants.CustomNotificationCommand;
        /// <summary>
        /// userSecondConnection is the only source member read here that lacks the Command suffix.
        /// </summary>
        public const int SECOND_CONNECTION = ProtocolConstants.userSecondConnection;
        public const int CREATE_TABLE = ProtocolConstants.createTableCommand;
        public const int JOIN_TABLE = ProtocolConstants.joinTableCommand;
        public const int LEAVE_TABLE = ProtocolConstants.leaveTableCommand;
        /// <summary>
        /// INVITABLE_USER_LIST reads invitableUserCommand; the word "list" exists only on this
        /// side.
        /// </summary>
        public const int INVITABLE_USER_LIST = ProtocolConstants.invitableUserCommand;
        public const int INVITE_USER = ProtocolConstants.inviteUserCommand;
        public const int USER_LEFT = ProtocolConstants.userLeftCommand;
        public const int USER_JOINED = ProtocolConstants.userJoinedCommand;
        public const int JOIN_FRIEND_TABLE = ProtocolConstants.joinFriendTableCommand;
        /// <summary>
        /// INBOX and INBOX_COUNT read different members from the INBOX_MESSAGE names further down,
        /// so they are not interchangeable with them.
        /// </summary>
        public const int INBOX = ProtocolConstants.InboxCommand;
        public const int INBOX_COUNT = ProtocolConstants.InboxCountCommand;
        public const int EMOTICON = ProtocolConstants.emoticonCommand;
        public const int RESTORE_GAME = ProtocolConstants.RestoreGameCommand;
        public const int GET_FRIENDS = ProtocolConstants.GetFriendsCommand;
        public const int GET_ONLINE_FRIENDS = ProtocolConstants.GetOnlineFriendsCommand;
        public const int OPPONENT_IS_READY_TO_START = ProtocolConstants.opponentReadyToStartCommand;
        public const int QUEST_EVENT = ProtocolConstants.QuestEventCommand;
        public const int QUEST_EVENT_SPIN = ProtocolConstants.QuestEventSpinCommand;
        public const int QUEST_INFO = ProtocolConstants.QuestInfoCommand;
        /// <summary>
        /// REMOVE_FRIEND keeps its source name, while its two neighbours take other names as the
        /// summary notes.
        /// </summary>
        public const int FRIEND_STATUS_CHANGED = ProtocolConstants.friendStatusChangeCommand;
        public const int INCOMING_FRIENDSHIP = ProtocolConstants.addFriendCommand;
        public const int REMOVE_FRIEND = ProtocolConstants.removeFriendCommand;
        public const int SENT_FRIENDSHIP = ProtocolConstants.incomingFriendshipReplyCommand;
        /// <summary>
        /// START_GAME through DECK_FINISH map word for word onto lower camel case members of the
        /// same words.
        /// </summary>
        public const int START_GAME = ProtocolConstants.startGameCommand;
        public const int TURN_CHANGE = ProtocolConstants.turnChangeCommand;
        public const int PASS = ProtocolConstants.passCommand;
        public const int PLAY = ProtocolConstants.playCommand;
        public const int ROUND_FINISH = ProtocolConstants.roundFinishCommand;
        public const int END_GAME = ProtocolConstants.endGameCommand;
        public const int DECK_FINISH = ProtocolConstants.deckFinishCommand;
        /// <summary>
        /// FEEDBACK drops the "Response" part of feedbackResponseCommand.
        /// </summary>
        public const int FEEDBACK = ProtocolConstants.feedbackResponseCommand;
        public const int TIME_BONUS = ProtocolConstants.timeBonusCommand;
        /// <summary>
        /// The source member userAgreementCommand has no Tournament prefix, unlike every other
        /// member this tournament group reads.
        /// </summary>
        public const int TOURNAMENT_USER_AGREEMENT = ProtocolConstants.userAgreementCommand;
        public const int TOURNAMENT_JOIN = ProtocolConstants.TournamentJoinCommand;
        public const int TOURNAMENT_INFO = ProtocolConstants.TournamentInfoCommand;
        public const int TOURNAMENT_START = ProtocolConstants.TournamentStartCommand;
        public const int TOURNAMENT_CANCEL = ProtocolConstants.TournamentCancelCommand;
        public const int TOURNAMENT_LEAVE = ProtocolConstants.TournamentLeaveCommand;
        public const int TOURNAMENT_PLAY_NOW = ProtocolConstants.TournamentPlayNowCommand;
        public const int TOURNAMENT_CHANCE_TO_CONTINUE = ProtocolConstants.TournamentChanceToContinueCommand;
        public const int TOURNAMENT_CONTINUE = ProtocolConstants.TournamentContinueCommand;
        public const int TOURNAMENT_CLAIM_GIFT = ProtocolConstants.TournamentClaimGiftCommand;
        public const int TOURNAMENT_PLAY_NOW_CANCEL = ProtocolConstants.TournamentPlayNowCancelCommand;
        /// <summary>
        /// TOURNAMENT_FRIEND is singular, while its source TournamentFriendsCommand is plural.
        /// </summary>
        public const int TOURNAMENT_FRIEND = ProtocolConstants.TournamentFriendsCommand;
        public const int TOURNAMENT_STARTED = ProtocolConstants.TournamentStartedCommand;
        /// <summary>
        /// The win streak, chest, inbox message and gift names from here on map word for word onto
        /// Pascal case members ending in Command.
        /// </summary>
        public const int WIN_STREAK_SHOW_RECOVER = ProtocolConstants.WinStreakShowRecoverCommand;
        public const int WIN_STREAK_RECOVER = ProtocolConstants.WinStreakRecoverCommand;
        public const int WIN_STREAK_DATA_UPDATE = ProtocolConstants.WinStreakDataUpdateCommand;
        public const int CHEST_OPEN = ProtocolConstants.ChestOpenCommand;
        public const int CHEST_UPDATE = ProtocolConstants.ChestUpdateCommand;
        public const int CHEST_ACTIVATE = ProtocolConstants.ChestActivateCommand;
        public const int CHEST_INFO = ProtocolConstants.ChestInfoCommand;
        public const int CHEST_WON = ProtocolConstants.ChestWonCommand;
        public const int INBOX_MESSAGE_COUNT = ProtocolConstants.InboxMessageCountCommand;
        public const int INBOX_MESSAGE_THREADS = ProtocolConstants.InboxMessageThreadsCommand;
        public const int INBOX_MESSAGE_THREAD_CONTENT = ProtocolConstants.InboxMessageThreadContentCommand;
        public const int INBOX_MESSAGE_RECEIVE = ProtocolConstants.InboxMessageReceiveCommand;
        public const int GIFT_SEND = ProtocolConstants.GiftSendCommand;
        public const int GIFT_RECEIVED = ProtocolConstants.GiftReceivedCommand;
        public const int GIFT_GET_ALL = ProtocolConstants.GiftGetAllCommand;
        public const int GIFT_GAINED = ProtocolConstants.GiftGainedCommand;
    }
}
