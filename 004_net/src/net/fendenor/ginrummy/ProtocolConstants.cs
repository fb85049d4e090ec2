/*
 * Defines integer command codes as public constants on one class so other code can use each code
 * by name; the class holds no state or behavior and does not link a code to a payload or handler.
 */
namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Every value here is distinct, so keep new codes distinct too: a switch over these constants
    /// with two equal case labels will not compile, and any lookup keyed by code would collide.
    /// </summary>
    public class ProtocolConstants
    {
        /// <summary>
        /// Because these are const, their values are copied into each compiled caller, so a changed
        /// value only takes effect in assemblies rebuilt against this class.
        /// </summary>
        public const int loginCommand = 1000;
        public const int JoinRoomCommand = 1001;
        public const int autoPickRoomCommand = 1006;
        public const int userInfoChangeCommand = 1020;
        public const int playNowCommand = 1022;
        public const int userProfileCommand = 1100;
        public const int userUpdateCommand = 1101;
        /// <summary>
        /// Declaration order is not numeric order, since 1011 comes after 1101, so check whether a
        /// code is taken by searching for its value rather than by its position.
        /// </summary>
        public const int chatCommand = 1011;
        public const int CustomNotificationCommand = 1983;
        public const int userSecondConnection = 1990;
        public const int createTableCommand = 2000;
        public const int joinTableCommand = 2001;
        public const int leaveTableCommand = 2002;
        public const int invitableUserCommand = 2004;
        public const int inviteUserCommand = 2005;
        public const int userLeftCommand = 2008;
        public const int userJoinedCommand = 2009;
        public const int joinFriendTableCommand = 2012;
        public const int ReadyToNewGameCommand = 2014;
        public const int InboxCommand = 2015;
        public const int InboxCountCommand = 2016;
        public const int emoticonCommand = 2022;
        public const int RestoreGameCommand = 2023;
        public const int GetFriendsCommand = 2024;
        public const int GetOnlineFriendsCommand = 2025;
        public const int readyToStartCommand = 2026;
        public const int opponentReadyToStartCommand = 2027;
        public const int showCrownCommand = 2028;
        public const int showFlagCommand = 2029;
        public const int QuestEventCommand = 3001;
        public const int QuestEventSpinCommand = 3003;
        public const int QuestInfoCommand = 3004;
        public const int friendStatusChangeCommand = 3005;
        public const int addFriendCommand = 3006;
        public const int removeFriendCommand = 3007;
        public const int incomingFriendshipReplyCommand = 3008;
        public const int startGameCommand = 4000;
        public const int turnChangeCommand = 4001;
        public const int passCommand = 4003;
        public const int playCommand = 4004;
        public const int roundFinishCommand = 4005;
        public const int endGameCommand = 4008;
        public const int deckFinishCommand = 4009;
        public const int feedbackResponseCommand = 4010;
        public const int feedbackRequestCommand = 4011;
        /// <summary>
        /// These four codes sit apart from the numbering of their neighbours, for example 8888 and
        /// 6969 between the 4000 and 6000 blocks.
        /// </summary>
        public const int pingCommand = 8888;
        public const int timeBonusCommand = 6969;
        public const int cheatCommand = 7685;
        public const int userAgreementCommand = 9000;
        /// <summary>
        /// From here the codes are grouped by hundreds: 6000s tournament, 6050s win streak, 6100s
        /// chest, 6200s inbox message and 6300s gift, with gaps inside groups such as 6003 to 6010.
        /// </summary>
        public const int TournamentJoinCommand = 6000;
        public const int TournamentInfoCommand = 6001;
        public const int TournamentStartCommand = 6002;
        public const int TournamentCancelCommand = 6003;
        public const int TournamentLeaveCommand = 6010;
        public const int TournamentPlayNowCommand = 6022;
        public const int TournamentChanceToContinueCommand = 6030;
        public const int TournamentClaimGiftCommand = 6032;
        public const int TournamentPlayNowCancelCommand = 6033;
        /// <summary>
        /// 6031 is declared after 6033, out of numeric order, and 6030 to 6034 form an unbroken
        /// run.
        /// </summary>
        public const int TournamentContinueCommand = 6031;
        public const int TournamentFriendsCommand = 6034;
        public const int TournamentStartedCommand = 6040;
        public const int ChestOpenCommand = 6100;
        public const int ChestUpdateCommand = 6101;
        public const int ChestActivateCommand = 6102;
        public const int ChestInfoCommand = 6104;
        public const int ChestWonCommand = 6105;
        public const int GiftSendCommand = 6300;
        public const int GiftReceivedCommand = 6301;
        public const int GiftGetAllCommand = 6302;
        public const int GiftGainedCommand = 6303;
        public const int GiftRemoveCommand = 6304;
        public const int WinStreakShowRecoverCommand = 6050;
        public const int WinStreakRecoverCommand = 6051;
        public const int WinStreakDataUpdateCommand = 6052;
        /// <summary>
        /// These 6200-series values differ from InboxCommand (2015) and InboxCountCommand (2016),
        /// so the two sets are not interchangeable.
        /// </summary>
        public const int InboxMessageCountCommand = 6200;
        public const int InboxMessageSendCommand = 6201;
        public const int InboxMessageThreadsCommand = 6202;
        public const int InboxMessageThreadContentCommand = 6203;
        public const int InboxMessageReceiveCommand = 6204;
        public const int InboxMessageReadCommand = 6205;
    }
}
