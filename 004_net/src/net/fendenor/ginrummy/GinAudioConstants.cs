/*
 * String keys naming sounds, grouped by screen or feature in the comments. When one is passed to
 * AudioManager, its value, not the constant's name, is looked up in a Dictionary with the default
 * ordinal, case-sensitive comparer. It must therefore equal an AudioConfig key in the audio config
 * JSON character for character, and a key with no entry logs a warning and plays nothing.
 */
namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Only const fields. C# copies their values into calling code at compile time, so changing a
    /// value needs a rebuild of every assembly that uses it.
    /// </summary>
    public class GinAudioConstants
    {
        //Button
        public const string BUTTON_CLICK = "Button click";

        //Music & Announcer
        public const string LOBBY_MUSIC = "Lobby music";
        /// <summary>
        /// Each key needs its own config entry with a loadable clip. If an entry's clip fails to
        /// load, the key logs a warning on every call.
        /// </summary>
        public const string CHALLENGE_RECEIVED = "Challenge received";
        public const string CHALLENGE_NOT_ACCEPTED = "Challenge not accepted";
        public const string DAILY_BONUS = "Daily bonus";
        public const string DAILY_BONUS_TEXT_APPEAR = "Daily bonus text appear";
        /// <summary>
        /// "Card deal" here and "Deal card" below are different keys and need separate entries.
        /// </summary>
        public const string DEAL_CARDS = "Card deal";
        public const string CARD_FACE_UP = "Card face up";

        //Start Game
        public const string OPEN_POPUP = "Popup open";
        public const string CLOSE_POPUP = "Popup close";
        public const string GAME_START_POPUP = "Game start popup";
        /// <summary>
        /// Case matters in the lookup: "Offer Popup" would not match a config key written "Offer
        /// popup".
        /// </summary>
        public const string OFFER_POPUP = "Offer Popup";
        public const string ROOMS_CAROUSEL = "Rooms Carousel";

        public const string CREATE_TABLE_OPEN = "Create Table Open";
        public const string CREATE_TABLE_CLOSE = "Create Table Close";
        public const string CREATE_TABLE_BUTTONS = "Create Table Buttons";

        //In Game
        //Notifications
        public const string DISPLAY_GIN_BUTTON_1 = "Display Gin Button 1";
        /// <summary>
        /// Numbered variants are separate keys. If they are passed together to PlayRandomSfx, each
        /// is picked with equal chance.
        /// </summary>
        public const string DISPLAY_GIN_BUTTON_2 = "Display Gin Button 2";
        public const string DISPLAY_PASS_BUTTON = "Display Pass Button";
        public const string DISPLAY_NOTIFICATION = "Header Notification";
        public const string RIVAL_PASSED = "Rival passed";
        public const string SHUFFLE_CARDS = "Shuffle cards";
        public const string SORT_CARDS = "Sort cards";
        public const string DEAL_CARD = "Deal card";
        public const string OPPONENT_THROW_CARD = "Opponent throw card";
        public const string FINAL_THROW_CARD = "Final throw card";
        public const string PICK_FROM_DECK = "Pick from deck";
        public const string THROW_CARD = "Throw card";
        /// <summary>
        /// With all three keys given to PlayRandomSfx, Random.Range(0, 3) picks index 0, 1 or 2.
        /// The chosen sound plays as a one-shot that can overlap others.
        /// </summary>
        public const string BIGGEST_CARD_THROWN_1 = "Biggest card thrown 1";
        public const string BIGGEST_CARD_THROWN_2 = "Biggest card thrown 2";
        public const string BIGGEST_CARD_THROWN_3 = "Biggest card thrown 3";
        public const string MADE_SECOND_SET_FROM_PILE = "Made second set from pile";
        public const string MADE_THIRD_SET_FROM_PILE = "Made third set from pile";
        /// <summary>
        /// A missing entry for one variant only silences the calls that pick it; the others still
        /// play.
        /// </summary>
        public const string MADE_SECOND_SET_FROM_DECK_1 = "Made second set from deck 1";
        public const string MADE_SECOND_SET_FROM_DECK_2 = "Made second set from deck 2";
        public const string MADE_THIRD_SET_FROM_DECK_1 = "Made third set from deck 1";
        public const string MADE_THIRD_SET_FROM_DECK_2 = "Made third set from deck 2";

        public const string JACKPOT_LOST = "Jackpot lost";
        public const string JACKPOT_WON = "Jackpot won";
        public const string GAME_START = "Game start";
        public const string GAME_START_POPOP_LAST_5_SECS = "Game start popup last 5 secs";
        public const string GIN_ANIMATION = "Gin animation";
        public const string BUY_COINS_SUCCESS = "Buy coins success";
        /// <summary>
        /// If passed to PlayMusic, a key loops on the single music source and replaces the track
        /// playing, unless the source is muted. Calling it again while the same clip name plays is
        /// ignored with a warning.
        /// </summary>
        public const string BUY_COINS_MUSIC = "Buy coins music";
        public const string BUY_COINS_BUTTON = "Buy coins button";
        public const string LAST_SECONDS = "Last seconds";
        public const string UNDERCUT = "Undercut animation";
        public const string USER_JOINED = "User joined";
        public const string MELD_CARD_1 = "Meld card 1";
        public const string MELD_CARD_2 = "Meld card 2";
        public const string MELD_CARD_3 = "Meld card 3";
        public const string LAYOFF_CARD_PART_1 = "Layoff card part 1";
        public const string LAYOFF_CARD_PART_2 = "Layoff card part 2";
        public const string LEAVE_TABLE = "Leave table";
        public const string PICK_FROM_PILE = "Pick from pile";
        public const string RESULT_POINTS_APPEAR = "Result points appear";
        public const string RESULT_POINTS_MERGE_WINNER = "Result points merge winner";
        public const string RESULT_POINTS_MERGE_LOSER = "Result points merge loser";
        /// <summary>
        /// Keys played with the default PlaySfx arguments go to the shared one-shot source, so
        /// several, such as these three, can sound at once.
        /// </summary>
        public const string TIME_BONUS_COLLECT = "Time bonus collect";
        public const string TIME_BONUS_CLICK = "Time bonus click";
        public const string TIME_BONUS_READY = "Time bonus ready";
        public const string PASS_BUTTON_VOICE = "Pass button voice";

        public const string INBOX_CLOSE = "Inbox close";
        public const string INBOX_TAB_CHANGE = "Inbox tab change";
        public const string INBOX_COLLECT_COINS = "Inbox collect coins";
        public const string INBOX_COLLECT_ALL_COINS = "Inbox collect all coins";
        public const string INBOX_SEND_ALL_COINS = "Inbox send all coins";

        public const string SCOREBOARD = "Scoreboard";
        public const string WIN_POPUP_CROWN = "Win popup crown";
        /// <summary>
        /// Only the value reaches the lookup, so this constant's naming style does not matter.
        /// </summary>
        public const string WinPopupMusic = "Win Popup Music";

        public const string CAROUSEL_SCROLL_START = "Carousel start scroll";
        public const string CAROUSEL_SNAP = "Carousel snap";

        public const string LEADERBOARD_OPEN = "Leaderboard Open";
        public const string LEADERBOARD_CHANGE_TAB = "Leaderboard Tab Change";

        public const string FRIEND_LIST_SEND_CHIPS = "Friend List Send Chips";

        /// <summary>
        /// When played through PlayMusic, switching between music keys first cancels any fade-out
        /// in progress and resets the music volume to 1.
        /// </summary>
        public const string TUTORIAL_MUSIC = "Tutorial music";
        public const string GAME_MUSIC = "Game music";
        public const string LEVEL_UP_POPUP_OPEN = "LevelUp popup open";

        //Switching game
        public const string SEND_CHALLENGE_BUTTON = "Send challenge button";

        //Emoticons
        public const string CHAT_OPEN_BUTTON = "Chat open button";
        public const string CHAT_CLOSEN_BUTTON = "Chat close button";
        public const string CHALLENGE_TAB_CLICK = "Challenge tab click";
        public const string EMOTICON_SEND = "Emoticon send";

        //Free Reward
        public const string FIREWORK = "Firework";
        public const string FIREWORK_SIZZLE = "Firework sizzle";
        public const string PWF_LINE_1 = "PWF line 1";
        public const string PWF_LINE_2 = "PWF line 2";
        public const string PWF_LINE_3 = "PWF line 3";
        public const string PWF_EXTRA_LINE_1 = "PWF Extra line 1";
        public const string PWF_EXTRA_LINE_2 = "PWF Extra line 2";
        public const string PWF_OPEN_FIRST_TIME = "PWF open first time";
        public const string PWF_BOTTOM_TEXT_APPEAR = "PWF buttom text appear";
        public const string PWF_BALLOON_BUTTON = "PWF balloon button";
        public const string PWF_BALLOON_OVER = "PWF balloon over";

        /// <summary>
        /// Spaces and hyphens are part of the key and must appear the same way in the config.
        /// </summary>
        public const string HOW_TO_PLAY_PLAYNOW = "How to play - Play Now";
        public const string HOW_TO_PLAY_FIRST_TURN = "How to play - First Turn";
        public const string HOW_TO_PLAY_CARD_PICK = "How to play - Card Pick";
        public const string HOW_TO_PLAY_CARD_THROW = "How to play - Card Throw";
        public const string HOW_TO_PLAY_CARD_DRAG = "How to play - Card Drag";

        //Wheel Of Fortune
        public const string WOF_CURTAIN = "WOF curtain";
        public const string WOF_WHEEL_CLOSE = "WOF wheel close";
        public const string WOF_BLUE_ARROW = "WOF blue arrow";
        public const string WOF_COLLECT_CLICK = "WOF collect click";
        public const string WOF_CHAIN = "WOF chain";
        public const string WOF_SIDEBAR = "WOF sidebar";
        public const string WOF_SIDEBAR_BLIP = "WOF sidebar blip";
        public const string WOF_SIDEBAR_SHINE = "WOF sidebar shine";
        public const string WOF_REWARD = "WOF reward";
        /// <summary>
        /// If played as stoppable sounds, this key and WOF_SPIN_END share one source, so starting
        /// the second stops the first.
        /// </summary>
        public const string WOF_SPIN = "WOF spin";
        public const string WOF_SPIN_END = "WOF spin end";
        public const string WOF_SPARK = "WOF spark";
        public const string WOF_REWARD_MERGE = "WOF reward merge";
        public const string WOF_BOOSTER_SMOKE = "WOF booster smoke";
        public const string WOF_MISSED_SPIN = "WOF missed spin";
        public const string WOF_SPIN_BLOCKED = "WOF spin blocked";
        /// <summary>
        /// If faded out with StopMusicByDecreasingVolume, the ramp runs from volume 1 down. It then
        /// stops the track only if this key's clip is still playing.
        /// </summary>
        public const string WOF_MUSIC = "WOF music";

        //Tournament
        public const string TournamentJoin = "Tournament Join";
        public const string TournamentMatchmakerStart = "Tournament Matchmaker Start";
        /// <summary>
        /// Played with loop true, a key goes to the stoppable source. It repeats until StopSfx with
        /// the same key stops it or another stoppable sound replaces it.
        /// </summary>
        public const string TournamentMatchmakerLoop = "Tournament Matchmaker Loop";
        /// <summary>
        /// StopSfx on the loop key stops it only while its clip is still on that source. Starting
        /// this key as a stoppable sound replaces the loop directly.
        /// </summary>
        public const string TournamentMatchmakerFinish = "Tournament Matchmaker Finish";
        public const string TournamentMusic = "Tournament Music";
        public const string TournamentWinGame = "Tournament Win Game";
        public const string TournamentLostGame = "Tournament Lost Game";
        public const string TournamentContinuePopupOpening = "Tournament Continue Popup Opening";
        public const string TournamentRefillOne = "Tournament Refill One";
        public const string TournamentRefillAll = "Tournament Refill All";
        public const string TournamentTransitionOpen = "Tournament Transition Open";
        public const string TournamentTransitionClose = "Tournament Transition Close";
        public const string TournamentVictoryStart = "Tournament Victory Start";
        public const string TournamentVictoryLoop = "Tournament Victory Loop";
        public const string TournamentVictoryFinish = "Tournament Victory Finish";
        public const string TournamentRewardCoin = "Tournament Reward Coin";


        //Chests
        public const string ChestDrop = "Chest Drop";
        /// <summary>
        /// One-shot keys such as these chest sounds overlap freely on the shared source and cannot
        /// be stopped one by one.
        /// </summary>
        public const string ChestTryingToOpen = "Chest Trying To Open";
        public const string ChestOpen = "Chest Open";
        public const string ChestFanfare = "Chest Fanfare";
        public const string ChestOrbit = "Chest Orbit";
        public const string ChestGift = "Chest Gift";
        public const string ChestGiftSlide = "Chest Gift Slide";
        public const string ChestMissedFanfare = "Chest Missed Fanfare";
        public const string ChestMissedDrop = "Chest Missed Drop";
        public const string ChestMissedMeltAway="Chest Missed Melt Away";
        public const string ChestLobbyFanfare="Chest Lobby Fanfare";
        public const string ChestLobbyFlying="Chest Lobby Flying";
        public const string ChestLobbyDrop="Chest Lobby Drop";

        //Win Streak Feature
        public const string WinStreakFlameStart="WinStreak Flame Start";
        /// <summary>
        /// Muting does not restart a looping key. While the stoppable source is muted, PlaySfx
        /// returns before setting the clip, so nothing plays after unmuting until PlaySfx is called
        /// again.
        /// </summary>
        public const string WinStreakFlameLoop="WinStreak Flame Loop";
    }
}
