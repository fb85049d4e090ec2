/*
 * Holds the client-side state of the current table and game: seats, hand and deck, turn, scores,
 * quest-event data and win-streak data. It reads the injected UserModel to tell the local user
 * apart from the others. Player and Opponent match by uid when the local user is seated, and by
 * seat position (0 and 1) when spectating. The embedded state machine holds the game phase shown
 * through GameState. Restoring after a reconnect goes through UpdateGameModelWithOngoingGame,
 * which needs players and TableInfo set first; Reset clears per-game fields but keeps the table
 * and players.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using net.fendenor.gaminglib.fsm;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util.statemachine;
using net.fendenor.ginrummy.wheeloffortune;

namespace net.fendenor.ginrummy
{
    public class GameModel
    {
        /// <summary>
        /// gameId value meaning no game is running; IsGameInProgress and
        /// UpdateGameModelWithOngoingGame compare against it.
        /// </summary>
        public const int DEFAULT_ID = 0;
        public const int AUTO_PLAY_LIMIT = 3;

        public bool reconnectedGame;
        public bool isTutorialActive;

        public int gameId;
        public int roundId;
        public int safeChips;
        /// <summary>
        /// Card values of the local hand; replaced from the ongoing game on reconnect.
        /// </summary>
        public List<int> userHand;
        public DeckModel deck;
        public TurnInfo turnInfo;
        /// <summary>
        /// Set from the first entry of the deck's discardedCards when a game is restored.
        /// </summary>
        public int firstCard;
        public int roomId;
        public List<User> spectators;
        public List<User> players;
        public Card unthrowable;
        public Card pickedCardFromDeck;
        public Card selectedCard;
        public int autoPlayCount;
        public int opponentAutoPlayCount;
        public bool isAutoPlayed;
        public int throwCard;
        public Card cardForGin;
        public OnGoingGameState onGoingGameState;
        public int gameStartedInThisTable;
        public int lastPlayedTableId;
        public LastPlayRequest lastPlayRequest;
        public User previouslyPlayedOpponent;
        public long lastJoinedFriendId;
        public string tableJoinType;
        public int audioParamTurnStartSetCount;
        public bool audioParamWheeSoundPlayedInCurrentTurn;
        public EndGameResponse endGameResponse;
        public RoundFinishResponse roundFinishResponse;
        /// <summary>
        /// MinValue means no start time is known yet.
        /// </summary>
        public DateTime nextQuestEventStartTime = DateTime.MinValue;
        public QuestEventResponse questEventResponse;
        public QuestInfoResponse questInfoResponse;
        public bool questEventRewardIsPrivateTable;
        public IEnumerator questEventCountdown;
        public IEnumerator questEventLastHourCountdown;
        public bool chatMessageReceived;
        public WinStreakData WinStreakData;
        public bool shouldLogClicks;
        public bool DidOpponentRecoverWinStreak;

        private int lastTournamentGameResult;
        private bool isOpponentLeft;
        private int deadwoodValue;
        private HandState handState;
        private Table tableInfo;
        /// <summary>
        /// Created once and never replaced, so references taken through StateMachine stay valid;
        /// Reset leaves its state alone.
        /// </summary>
        private FiniteStateMachine<FsmState, FsmEvent> fsm = new FiniteStateMachine<FsmState, FsmEvent>();

        public int LastTournamentGameResult
        {
            get { return lastTournamentGameResult; }
            set
            {
                lastTournamentGameResult = value;
            }
        }

        public bool IsOpponentLeft
        {
            get { return isOpponentLeft; }
            set { isOpponentLeft = value; }
        }

        public bool IsTournamentTable
        {
            get
            {
                return tableInfo != null && tableInfo.IsTournament;
            }
        }

        public bool IsGameEligibleForWinStreak
        {
            get
            {
                // Eligible when there is no warning or only the inventory-full one. False when no
                // data is present, as after Reset.
                return WinStreakData != null && (WinStreakData.reasonCode == WinStreakData.WinStreakWarning.None ||
                                                 WinStreakData.reasonCode == WinStreakData.WinStreakWarning.InventoryFull);
            }
        }

        [Inject]
        public UserModel userModel { get; set; }

        /// <summary>
        /// Win-lose counts captured by UpdateWinLoseInfos: index 0 holds the local player's count
        /// and index 1 the opponent's. They are copied as ints, so later changes to the User
        /// objects do not alter them.
        /// </summary>
        private int[] WinLoseInfos = new int[2];

        /// <summary>
        /// Falls back to the last recorded opponent, for example after the current one has been
        /// removed from players.
        /// </summary>
        public User GetCurrentOrPreviousOpponent()
        {
            return Opponent ?? previouslyPlayedOpponent;
        }

        /// <summary>
        /// When the local user is seated, returns the first entry whose uid differs from the local
        /// uid. When spectating, or when there is no user, returns the entry at position 1. Returns
        /// null when players is null or nothing matches.
        /// </summary>
        public User Opponent
        {
            get
            {
                if (players == null)
                {
                    return null;
                }

                if (userModel.user != null && userModel.user.IsPlayer)
                {
                    for (var i = 0; i < players.Count; i++)
                    {
                        var player = players[i];
                        if (player.uid != userModel.user.uid)
                        {
                            return player;
                        }
                    }
                }
                else
                {
                    // Spectator
                    for (var i = 0; i < players.Count; i++)
                    {
                        var player = players[i];
                        if (player.position == 1)
                        {
                            return player;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Mirror of Opponent: the entry matching the local uid when seated, otherwise the entry at
        /// position 0.
        /// </summary>
        public User Player
        {
            get
            {
                if (players == null)
                {
                    return null;
                }

                if (userModel.user != null && userModel.user.IsPlayer)
                {
                    for (var i = 0; i < players.Count; i++)
                    {
                        var player = players[i];
                        if (player.uid == userModel.user.uid)
                        {
                            return player;
                        }
                    }
                }
                else
                {
                    // Spectator
                    for (var i = 0; i < players.Count; i++)
                    {
                        var player = players[i];
                        if (player.position == 0)
                        {
                            return player;
                        }
                    }
                }

                return null;
            }
        }

        public FsmState GameState
        {
            get
            {
                return fsm.State;
            }
            set
            {
                fsm.State = value;
            }
        }

        /// <summary>
        /// The setter raises OnDeadwoodValueChange on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public int DeadwoodValue
        {
            get
            {
                return deadwoodValue;
            }
            set
            {
                deadwoodValue = value;

                if (this.OnDeadwoodValueChange != null)
                {
                    this.OnDeadwoodValueChange(deadwoodValue);
                }
            }
        }

        public event OnDeadwoodValueChange OnDeadwoodValueChange;

        public HandState HandState
        {
            get
            {
                return handState;
            }
            set
            {
                handState = value;
            }
        }

        /// <summary>
        /// The setter also copies safeChips and records lastPlayedTableId from the new table, so
        /// the value must not be null.
        /// </summary>
        public Table TableInfo
        {
            get
            {
                return tableInfo;
            }
            set
            {
                tableInfo = value;
                safeChips = tableInfo.safeChips;
                lastPlayedTableId = value.tableId;
            }
        }
            
        public FiniteStateMachine<FsmState, FsmEvent> StateMachine
        {
            get
            {
                return fsm;
            }
        }

        /// <summary>
        /// Scans the whole list and keeps the last entry with that uid, then removes it after the
        /// loop so the list is not changed during iteration. Nothing happens when players is null
        /// or the uid is absent.
        /// </summary>
        public void RemovePlayer(long uid)
        {
            if (players == null)
            {
                return;
            }

            User user = null;
            for (var i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (player.uid == uid)
                {
                    user = player;
                }
            }

            if (user != null)
            {
                players.Remove(user);
            }
        }

        /// <summary>
        /// Removes the first entry whose uid differs from the local uid and stops at once, so
        /// iteration never continues over the changed list. Needs players and userModel.user to be
        /// set.
        /// </summary>
        public void RemoveOpponentPlayer()
        {
            for (var i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (player.uid != userModel.user.uid)
                {
                    players.Remove(player);
                    break;
                }
            }
        }

        /// <summary>
        /// Compares both scores with the limit from Table.GetGameType. Example: with a limit of 100
        /// and scores of 95 and 102, it returns true. Returns false when the player, every opponent
        /// or the table is missing.
        /// </summary>
        public bool GameEndedWithScore()
        {
            var player = Player;
            if (player == null)
            {
                return false;
            }

            var opponent = Opponent ?? previouslyPlayedOpponent;
            if (opponent == null)
            {
                return false;
            }

            if (tableInfo == null)
            {
                return false;
            }

            var max = Table.GetGameType(tableInfo.gameType);
            if (player.score >=  max || opponent.score >= max)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears per-game fields, zeroes the win-lose snapshot and sets every seated player's
        /// score to 0. Players, tableInfo, roundId, roomId, quest data and the state machine are
        /// kept.
        /// </summary>
        public void Reset()
        {
            gameId = DEFAULT_ID;
            turnInfo = null;
            userHand = null;
            deck = null;
            firstCard = 0;
            reconnectedGame = false;
            autoPlayCount = 0;
            isAutoPlayed = false;
            isTutorialActive = false;
            HandState = HandState.STABLE;
            WinStreakData = null;

            UpdateWinLoseInfos(null, null);

            if (players != null)
            {
                for (var i = 0; i < players.Count; i++)
                {
                    players[i].score = 0;
                }
            }
        }

        public bool IsGameInProgress()
        {
            return gameId != DEFAULT_ID;
        }

        public bool IsFirstRound()
        {
            return roundId == 1;
        }

        /// <summary>
        /// Compares the current turn holder with the local uid; userModel.user must be set whenever
        /// turnInfo is.
        /// </summary>
        public bool IsMyTurn()
        {
            if (turnInfo == null)
            {
                return false;
            }

            return turnInfo.currentPlayerId == userModel.user.uid;
        }

        /// <summary>
        /// True when either card field is set.
        /// </summary>
        public bool IsPlayerPickedCard()
        {
            return unthrowable != null || pickedCardFromDeck != null;
        }

        /// <summary>
        /// True only when the table id recorded at game start matches the current table.
        /// </summary>
        public bool AnyGameStartedInThisTable()
        {
            return tableInfo != null && gameStartedInThisTable == tableInfo.tableId;
        }

        /// <summary>
        /// Ignores a null game or one whose id equals DEFAULT_ID. Scores are read from gameScores
        /// at each seat's position, so Player, Opponent and tableInfo must all be set. Example:
        /// with Player at 0, Opponent at 1 and gameScores [40, 15], the scores become 40 and 15.
        /// </summary>
        public void UpdateGameModelWithOngoingGame(OngoingGame game)
        {
            if (game == null || game.gameId == DEFAULT_ID)
            {
                return;
            }

            deck = game.desktop;
            userHand = game.userHand.GetUserCards();
            firstCard = game.desktop.discardedCards[0];
            gameId = game.gameId;
            roundId = game.roundId;
            turnInfo = game.turnInfo;
            reconnectedGame = true;
            Player.score = (uint) game.gameScores[Player.position];
            Opponent.score = (uint) game.gameScores[Opponent.position];
            gameStartedInThisTable = tableInfo.tableId;
            onGoingGameState = OnGoingGameStateFromString(game.gameState);
        }

        /// <summary>
        /// Uses the same fallback as GetCurrentOrPreviousOpponent and returns 0 when neither
        /// opponent is known.
        /// </summary>
        public uint GetOpponentScore()
        {
            if (Opponent != null)
            {
                return Opponent.score;
            }
            if (previouslyPlayedOpponent != null)
            {
                return previouslyPlayedOpponent.score;
            }
            return 0;
        }

        /// <summary>
        /// Any other string, including null, maps to PREPARING_NEXT_ROUND.
        /// </summary>
        OnGoingGameState OnGoingGameStateFromString(String state)
        {
            if ("PLAYING".Equals(state))
            {
                return OnGoingGameState.PLAYING;
            }
            if ("WAITING_MELD".Equals(state))
            {
                return OnGoingGameState.WAITING_MELD;
            }
            return OnGoingGameState.PREPARING_NEXT_ROUND;
        }

        /// <summary>
        /// A null side records 0; Reset passes null for both.
        /// </summary>
        public void UpdateWinLoseInfos(User player, User opponent)
        {
            WinLoseInfos[0] = player == null ? 0 : player.winLoseCount;
            WinLoseInfos[1] = opponent == null ? 0 : opponent.winLoseCount;
        }

        public int GetPlayerWinCountOnGameStart()
        {
            return WinLoseInfos[0];
        }

        public int GetOpponentWinCountOnGameStart()
        {
            return WinLoseInfos[1];
        }
    }
}
