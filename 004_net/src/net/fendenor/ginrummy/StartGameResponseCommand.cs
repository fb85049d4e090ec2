/*
 * Applies a start-of-round response from the server to the game model and announces it. Execute
 * copies the game and round ids, safe chips, hand and deck, and clears results from the previous
 * round. It also refreshes win-streak data, zeroes player scores on the first round, restarts the
 * time-bonus countdown and plays the start sound. Only then does it dispatch the start-game
 * signal, with the model already updated. On the first round it also sends a game-start tracking
 * event built from five taxonomy strings.
 */
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.signals;

using strange.extensions.command.impl;

using UnityEngine;

namespace net.fendenor.ginrummy
{
    using System;
    using net.fendenor.ginrummy.analytics;
    using net.fendenor.ginrummy.director;

    using Util;
    using Wellezo.Dravalin.Services.Track;

    public class StartGameResponseCommand : Command
    {
        #region Injected members
        [Inject]
        public StartGameResponse startGameResponse { get; set; }

        [Inject]
        public StartGameSignal startGameSignal { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public ITimeBonusManager timeBonusManager { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public SettingsModel settingsModel { get; set; }

        [Inject]
        public IZTrackManager ZTrackManager { get; set; }

        [Inject]
        public LobbyModel LobbyModel { get; set; }

        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            gameModel.gameId = startGameResponse.gameId;
            gameModel.roundId = startGameResponse.roundId;
            gameModel.safeChips = startGameResponse.safeChips;
            gameModel.userHand = startGameResponse.userHand;
            gameModel.deck = startGameResponse.desktop;
            // The first card is the first entry of the discard pile, so the response must carry at
            // least one discarded card.
            gameModel.firstCard = startGameResponse.desktop.discardedCards [0];
            gameModel.gameStartedInThisTable = startGameResponse.tableId;
            // The previous opponent, end-game and round-finish data are cleared at every round
            // start.
            gameModel.previouslyPlayedOpponent = null;
            gameModel.endGameResponse = null;
            gameModel.roundFinishResponse = null;

            gameModel.WinStreakData = startGameResponse.winLoseInfo;

            if (gameModel.IsGameEligibleForWinStreak)
            {
                gameModel.UpdateWinLoseInfos(userModel.user, gameModel.Opponent);
            }
            
            // Scores are reset only at the start of a game's first round, so later rounds keep the
            // running totals.
            if (gameModel.IsFirstRound() && gameModel.players != null)
            {
                foreach (User user in gameModel.players)
                {
                    user.score = 0;
                }
            }

            if (timeBonusManager != null)
            {
                timeBonusManager.StartCountdown(DateTime.Now);
            }

            gameModel.audioParamTurnStartSetCount = 0;

            this.audioManager.PlaySfx("Game start", true);

            this.startGameSignal.Dispatch(startGameResponse);

            // Tournament tables send the same tracking event inline and return, which skips the
            // started-game counter. Other tables send it through SendAnalyticsEvent and then count
            // the game.
            if (this.gameModel.IsFirstRound())
            {
                if (this.gameModel.IsTournamentTable)
                {
                    var taxonomy0 = new Taxonomy (GetTableType (), GetRoomName (),
                        GetTableJoinType (), GetTableInfo (), GetUserInfo ());
                    this.ZTrackManager.SendGameStartEvent ((int)gameModel.TableInfo.bet, taxonomy0, gameModel.gameId.ToString());
                    return;
                }
                
                SendAnalyticsEvent ();
                IncrementStartedGameCount();
            }
        }

        private void SendAnalyticsEvent()
        {
            var taxonomy = new Taxonomy (GetTableType(), GetRoomName(), 
                GetTableJoinType(), GetTableInfo(), GetUserInfo());
            this.ZTrackManager.SendGameStartEvent ((int)gameModel.TableInfo.bet, taxonomy, gameModel.gameId.ToString());
        }

        private string GetTableType()
        {
            // Tournament is checked first, so a tournament table reports "event" even if its table
            // info is marked private.
            if (this.gameModel.IsTournamentTable)
            {
                return "event";
            }
            if (this.gameModel.TableInfo != null && this.gameModel.TableInfo.isPrivate)
            {
                return "private";
            }
            return "classic";
        }

        private string GetRoomName()
        {
            if (this.gameModel.IsTournamentTable)
            {
                return "tournament";
            }
            // Returns an empty string when no lobby room matches the game's room id.
            foreach (Room room in this.LobbyModel.Rooms)
            {
                if (this.gameModel.roomId == room.roomId)
                {
                    return room.name;
                }
            }
            return string.Empty;
        }

        private string GetTableJoinType()
        {
            return this.gameModel.IsTournamentTable ? "play_now" : this.gameModel.tableJoinType;
        }

        /// <summary>
        /// Worked example with 500 safe chips: a tournament gives "&lt;game
        /// type&gt;-straight_gin-500", a private knock-and-gin table gives "&lt;game
        /// type&gt;-knock&amp;gin-500", and any other table gives "&lt;game type&gt;-500". The game
        /// type text comes from Table.GetGameType.
        /// </summary>
        private string GetTableInfo()
        {
            if (this.gameModel.TableInfo == null)
            {
                return string.Empty;
            }
            if (this.gameModel.IsTournamentTable)
            {
                return string.Format(
                    "{0}-{1}-{2}",
                    (object)Table.GetGameType(this.gameModel.TableInfo.gameType),
                    (object)"straight_gin",
                    (object)this.gameModel.safeChips);
            }
            if (this.gameModel.TableInfo.isPrivate)
            {
                return string.Format(
                    "{0}-{1}-{2}",
                    (object)Table.GetGameType(this.gameModel.TableInfo.gameType),
                    (object)(this.gameModel.TableInfo.isOnlyGin ? "straight_gin" : "knock&gin"),
                    (object)this.gameModel.safeChips);
            }
            return string.Format(
                "{0}-{1}",
                (object)Table.GetGameType(this.gameModel.TableInfo.gameType),
                (object)this.gameModel.safeChips);
        }

        private string GetUserInfo()
        {
            if (this.userModel.user == null)
            {
                return string.Empty;
            }
            // The first part adds the table bet to the user's chips, so 900 chips at a 100 bet
            // report "1000-<gems>-<level>".
            return string.Format(
                "{0}-{1}-{2}",
                (object)(this.userModel.user.chips + this.gameModel.TableInfo.bet),
                (object)this.userModel.user.gems,
                (object)this.userModel.user.level);
        }

        private void IncrementStartedGameCount()
        {
            // The counter only grows while it is at most 3, so it stops at 4: a stored 3 becomes
            // 4, and a stored 4 stays 4.
            int startedGameCount = PlayerPrefs.GetInt("StartedGameCount", 0);
            if (startedGameCount <= 3)
            {
                startedGameCount++;
                PlayerPrefs.SetInt("StartedGameCount", startedGameCount);
            }
        }

        #endregion
    }
}
