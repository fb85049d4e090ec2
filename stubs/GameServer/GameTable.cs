// Stand-in of the game's server (not the game's own code): a table of two seats, a shuffled deck
// and a simple opponent that plays a real hand of gin rummy; it deals, takes draws and discards,
// knocks or gins, lays off, scores the rounds and ends the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GinRummy.GameServer
{
    public class GameTable
    {
        public const string StateStarting = "GAME_STARTING";
        public const string StateStarted = "GAME_STARTED";
        public const string StateEnd = "GAME_END";
        private const int FromDeck = 1;
        private const int FromPile = -1;
        private static readonly int[] GameTypePoints = { 100, 50, 10, 1 };
        // The client's deal (Deck): ten rounds of a card to each hand, 0.25 s apart, then 0.5 s
        // for the upcard to reach the pile.
        private const double DealSeconds = 10 * 2 * 0.25 + 0.5;

        private readonly World world;
        public readonly int TableId;
        public readonly int RoomId;
        public readonly long Bet;
        public readonly int GameType;
        public readonly bool IsPrivate;
        public readonly bool IsOnlyGin;
        public readonly bool IsTournament;
        public int PointsToWin;
        public string State = StateStarting;

        public readonly Account[] Seats = new Account[2];
        private readonly bool[] ready = new bool[2];
        private readonly int[] autoPlays = new int[2];
        private int[] scores = new int[2];
        private JsonArray roundResults = new JsonArray();
        private List<int>[] hands = { new List<int>(), new List<int>() };
        private List<int> stock = new List<int>();
        private List<int> discard = new List<int>();
        private int gameId;
        private int roundId;
        private int dealer = 1;
        private int current;
        private int turnId;
        private bool firstTake;
        private bool roundOver = true;
        private bool awaitingMeld;
        private int knocker = -1;
        private int epoch;

        public GameTable(World world, int roomId, long bet, int gameType, bool isPrivate, bool isOnlyGin, bool isTournament)
        {
            this.world = world;
            TableId = world.NextTableId();
            RoomId = roomId;
            Bet = bet;
            GameType = gameType;
            IsPrivate = isPrivate;
            IsOnlyGin = isOnlyGin;
            IsTournament = isTournament;
        }

        #region Seats

        public int PositionOf(Account account)
        {
            return System.Array.IndexOf(Seats, account);
        }

        public int FreeSeat()
        {
            return System.Array.IndexOf(Seats, null);
        }

        public int HumanCount()
        {
            return Seats.Count(s => s != null && !s.IsBot);
        }

        private IEnumerable<Account> Humans()
        {
            return Seats.Where(s => s != null && !s.IsBot);
        }

        public bool HasSeatFor(Account account)
        {
            return FreeSeat() >= 0 || (State == StateStarting && Seats.Any(s => s != null && s.IsBot));
        }

        public void Broadcast(JsonObject message)
        {
            foreach (Account human in Humans())
            {
                World.Send(human, message);
            }
        }

        public void Seat(Account account)
        {
            int position = FreeSeat();
            if (position < 0)
            {
                position = System.Array.FindIndex(Seats, s => s.IsBot);
                RemoveBot(position);
            }
            Seats[position] = account;
            ready[position] = account.IsBot;
            account.Table = this;
            epoch++;
            if (!account.IsBot)
            {
                World.Send(account, JoinTableJson(position));
            }
            JsonObject joined = World.Message(2009, "USER_JOINED", 0);
            joined["player"] = account.ToUser(position);
            foreach (Account other in Humans().Where(h => h != account))
            {
                World.Send(other, joined);
                // The new opponent may change whether the game counts for the streak.
                JsonObject streak = World.Message(6052, "WIN_STREAK_DATA_UPDATE", 0);
                streak["winLoseInfo"] = WinStreakJson(other);
                World.Send(other, streak);
                if (account.IsBot && IsPrivate)
                {
                    World.Send(other, World.Message(2027, "OPPONENT_IS_READY_TO_START", 0));
                }
            }
            if (FreeSeat() >= 0)
            {
                BotJoinLater();
            }
            else if (!IsPrivate)
            {
                StartGameLater(world.GameStartSeconds);
            }
        }

        /// <summary>Runs the action after the delay unless the table moved on (a seat, round,
        /// turn or state changed) in between.</summary>
        private void Later(double seconds, Action action)
        {
            int e = epoch;
            world.Schedule(seconds, () =>
            {
                if (e == epoch)
                {
                    action();
                }
            });
        }

        private void BotJoinLater()
        {
            Later(world.BotJoinSeconds, () =>
            {
                if (State == StateStarting && FreeSeat() >= 0 && HumanCount() > 0)
                {
                    Seat(world.CreateBot());
                }
            });
        }

        private void StartGameLater(double seconds)
        {
            Later(seconds, () =>
            {
                if (State == StateStarting && FreeSeat() < 0)
                {
                    StartGame();
                }
            });
        }

        private void AnnounceLeft(Account account, int position)
        {
            JsonObject left = World.Message(2008, "USER_LEFT", 0);
            left["player"] = account.ToUser(position);
            Broadcast(left);
        }

        private void RemoveBot(int position)
        {
            Account bot = Seats[position];
            Seats[position] = null;
            bot.Table = null;
            world.Accounts.Remove(bot.Uid);
            AnnounceLeft(bot, position);
        }

        /// <summary>The player leaves; a game in progress is lost to the opponent.</summary>
        public void Leave(Account account, bool respond, bool autoKick = false, bool noChips = false)
        {
            int position = PositionOf(account);
            if (position < 0)
            {
                return;
            }
            bool beforeStart = State == StateStarting;
            if (State == StateStarted)
            {
                Settle(1 - position, false);
            }
            Seats[position] = null;
            account.Table = null;
            epoch++;
            if (respond)
            {
                JsonObject response = World.Message(2002, "LEAVE_TABLE", 0);
                response["autoKick"] = autoKick;
                response["noChips"] = noChips;
                response["beforeStart"] = beforeStart;
                response["tableId"] = TableId;
                World.Send(account, response);
            }
            AnnounceLeft(account, position);
            if (HumanCount() == 0)
            {
                Close();
                return;
            }
            State = StateStarting;
            roundOver = true;
            for (int i = 0; i < Seats.Length; i++)
            {
                if (Seats[i] != null && Seats[i].IsBot)
                {
                    RemoveBot(i);
                }
            }
            BotJoinLater();
        }

        private void Close()
        {
            epoch++;
            for (int i = 0; i < Seats.Length; i++)
            {
                if (Seats[i] != null)
                {
                    if (Seats[i].IsBot)
                    {
                        world.Accounts.Remove(Seats[i].Uid);
                    }
                    Seats[i].Table = null;
                    Seats[i] = null;
                }
            }
            world.Tables.Remove(this);
        }

        public void ReadyToStart(Account account)
        {
            int position = PositionOf(account);
            if ((State != StateStarting && State != StateEnd) || position < 0)
            {
                return;
            }
            // After a game the start popup's Ready asks for the next one.
            if (State == StateEnd && account.Chips < Bet)
            {
                Leave(account, true, false, true);
                return;
            }
            ready[position] = true;
            foreach (Account other in Humans().Where(h => h != account))
            {
                World.Send(other, World.Message(2027, "OPPONENT_IS_READY_TO_START", 0));
            }
            StartIfAllReady();
        }

        public void ReadyToNewGame(Account account)
        {
            int position = PositionOf(account);
            if (State != StateEnd || position < 0)
            {
                return;
            }
            if (account.Chips < Bet)
            {
                Leave(account, true, false, true);
                return;
            }
            ready[position] = true;
            StartIfAllReady();
        }

        private void ResetReady()
        {
            for (int i = 0; i < Seats.Length; i++)
            {
                ready[i] = Seats[i] != null && Seats[i].IsBot;
            }
        }

        private void StartIfAllReady()
        {
            if (FreeSeat() >= 0 || !ready.All(r => r))
            {
                return;
            }
            State = StateStarting;
            epoch++;
            StartGameLater(1);
        }

        #endregion

        #region Messages

        public JsonObject TableInfoJson()
        {
            JsonObject info = new JsonObject();
            info["bet"] = Bet;
            info["gameType"] = GameType;
            info["tableId"] = TableId;
            info["tableState"] = State;
            info["gameStartTime"] = (int)Math.Ceiling(world.GameStartSeconds);
            info["safeChips"] = (int)(Bet / 10);
            info["isPrivate"] = IsPrivate;
            info["isOnlyGin"] = IsOnlyGin;
            info["tableType"] = IsTournament ? "TOURNAMENT" : "STANDARD";
            return info;
        }

        public JsonArray PlayersJson()
        {
            JsonArray players = new JsonArray();
            for (int i = 0; i < Seats.Length; i++)
            {
                if (Seats[i] != null)
                {
                    JsonObject user = Seats[i].ToUser(i);
                    user["score"] = scores[i];
                    players.Add(user);
                }
            }
            return players;
        }

        private JsonObject JoinTableJson(int position)
        {
            JsonObject message = World.Message(2001, "SERVER_JOIN_TABLE", 0);
            message["position"] = position;
            message["roomId"] = RoomId;
            message["tableInfo"] = TableInfoJson();
            message["spectators"] = new JsonArray();
            message["players"] = PlayersJson();
            if (State == StateStarted)
            {
                message["game"] = OngoingGameJson(Seats[position]);
            }
            message["timeBonusRemainingTime"] = World.TimeBonusRemaining(Seats[position]);
            message["timeBonusStage"] = World.TimeBonusStageSeconds[World.TimeBonusStage(Seats[position])] * 1000;
            message["winLoseInfo"] = WinStreakJson(Seats[position]);
            return message;
        }

        /// <summary>Whether this game counts for the player's win streak, and why not: 5 a
        /// tournament, 3 a friend as the opponent, 6 (counts, but no chest) no free chest slot.
        /// </summary>
        private JsonObject WinStreakJson(Account player)
        {
            Account opponent = Seats.FirstOrDefault(s => s != null && s != player);
            JsonObject info = new JsonObject();
            info["minLevel"] = 1;
            info["minBet"] = 0;
            info["reasonCode"] = IsTournament ? 5
                : opponent != null && player.Friends.Contains(opponent.Uid) ? 3
                : player.Chests.All(c => c != null) ? 6 : 0;
            info["chipsAvgOnWin"] = Bet;
            info["chestOnWin"] = "BRONZE";
            return info;
        }

        private JsonObject DesktopJson()
        {
            JsonObject desktop = new JsonObject();
            desktop["stackCount"] = stock.Count;
            desktop["discardedCards"] = World.Array(discard);
            desktop["topCard"] = stock.Count > 0 ? stock[0] : 0;
            return desktop;
        }

        private JsonObject TurnInfoJson()
        {
            JsonObject turn = new JsonObject();
            turn["turnId"] = turnId;
            turn["firstDrawCards"] = firstTake ? World.Array(new[] { discard[0] }) : new JsonArray();
            turn["currentPlayerId"] = Seats[current].Uid;
            turn["remainingSeconds"] = world.TurnSeconds;
            // The client offers the upcard on turn 1 by this state and on turn 2 by the turn id.
            turn["turnState"] = firstTake && turnId == 1 ? "FIRST_CARD_TAKE" : "PLAY_TIME";
            return turn;
        }

        public JsonObject OngoingGameJson(Account account)
        {
            int position = PositionOf(account);
            JsonObject game = new JsonObject();
            game["desktop"] = DesktopJson();
            game["gameId"] = gameId;
            game["gameState"] = awaitingMeld ? "WAITING_MELD" : roundOver ? "PREPARING_NEXT_ROUND" : "PLAYING";
            game["roundId"] = roundId;
            if (!roundOver && Seats[current] != null)
            {
                game["turnInfo"] = TurnInfoJson();
            }
            JsonObject hand = new JsonObject();
            hand["validPiles"] = new JsonArray();
            hand["leftCards"] = World.Array(position >= 0 ? hands[position] : new List<int>());
            hand["removedCards"] = new JsonArray();
            hand["sum"] = position >= 0 ? GinRules.DeadwoodOf(hands[position]) : 0;
            game["userHand"] = hand;
            game["gameScores"] = World.Array(scores);
            return game;
        }

        #endregion

        #region Game and rounds

        private void StartGame()
        {
            State = StateStarted;
            foreach (Account player in Seats)
            {
                // A lost streak not bought back by the next game is gone.
                player.LostStreak = 0;
            }
            gameId = world.NextGameId();
            scores = new int[2];
            roundResults = new JsonArray();
            roundId = 0;
            autoPlays[0] = autoPlays[1] = 0;
            ResetReady();
            StartRound();
        }

        private void StartRound()
        {
            roundId++;
            epoch++;
            dealer = 1 - dealer;
            List<int> deck = world.NextDeck != null ? world.NextDeck() : GinRules.ShuffledDeck(world.Random);
            hands[0] = deck.GetRange(0, GinRules.HandSize);
            hands[1] = deck.GetRange(GinRules.HandSize, GinRules.HandSize);
            discard = new List<int> { deck[2 * GinRules.HandSize] };
            stock = deck.GetRange(2 * GinRules.HandSize + 1, deck.Count - 2 * GinRules.HandSize - 1);
            current = 1 - dealer;
            turnId = 1;
            firstTake = true;
            roundOver = false;
            awaitingMeld = false;
            knocker = -1;
            for (int i = 0; i < Seats.Length; i++)
            {
                if (Seats[i].IsBot)
                {
                    continue;
                }
                JsonObject start = World.Message(4000, "CLIENT_GAME_START", 0);
                start["gameId"] = gameId;
                start["roundId"] = roundId;
                start["tableId"] = TableId;
                start["safeChips"] = (int)(Bet / 10);
                start["userHand"] = World.Array(hands[i]);
                start["desktop"] = DesktopJson();
                start["winLoseInfo"] = WinStreakJson(Seats[i]);
                World.Send(Seats[i], start);
            }
            Later(0.5, TurnChange);
        }

        private void TurnChange()
        {
            epoch++;
            JsonObject message = World.Message(4001, "TURN_CHANGE", 0);
            message["turnInfo"] = TurnInfoJson();
            message["desktop"] = DesktopJson();
            Broadcast(message);
            int position = current;
            if (Seats[position].IsBot)
            {
                // A round's first turn comes as the client starts its deal: the opponent waits it
                // out, as a player at the table would.
                Later((turnId == 1 ? DealSeconds : 0) + world.BotThinkSeconds, BotTurn);
            }
            else
            {
                Later(world.TurnSeconds + 2, () => AutoPlay(position));
            }
        }

        private int Limit
        {
            get { return IsOnlyGin ? 0 : GinRules.KnockLimit; }
        }

        /// <summary>0 when the play is allowed, else the client's play error code.</summary>
        private int CheckPlay(int position, int from, int cardId, int requestTurnId, bool isMeld)
        {
            if (State != StateStarted || roundOver)
            {
                return 2;
            }
            if (awaitingMeld)
            {
                return 4;
            }
            if (position != current || requestTurnId != turnId)
            {
                return -1;
            }
            if ((from != FromDeck && from != FromPile) || (firstTake && from == FromDeck) || (from == FromDeck && stock.Count == 0))
            {
                return -2;
            }
            int drawn = from == FromDeck ? stock[0] : discard[0];
            List<int> hand = new List<int>(hands[position]) { drawn };
            if (!hand.Contains(cardId))
            {
                return -101;
            }
            if (from == FromPile && cardId == drawn)
            {
                return -3;
            }
            hand.Remove(cardId);
            if (isMeld && GinRules.DeadwoodOf(hand) > Limit)
            {
                return -2;
            }
            return 0;
        }

        public void Play(Account account, int from, int cardId, int requestTurnId, bool isMeld)
        {
            int position = PositionOf(account);
            if (awaitingMeld && isMeld && position == 1 - knocker)
            {
                FinishRound();
                return;
            }
            int error = CheckPlay(position, from, cardId, requestTurnId, isMeld);
            if (error != 0)
            {
                JsonObject refused = World.Message(4004, "PLAY", error);
                refused["from"] = from;
                refused["uid"] = account.Uid;
                refused["throwCard"] = cardId;
                World.Send(account, refused);
                return;
            }
            autoPlays[position] = 0;
            DoPlay(position, from, cardId, isMeld);
        }

        private void DoPlay(int position, int from, int cardId, bool isMeld)
        {
            int drawn = from == FromDeck ? stock[0] : discard[0];
            if (from == FromDeck)
            {
                stock.RemoveAt(0);
            }
            else
            {
                discard.RemoveAt(0);
            }
            hands[position].Add(drawn);
            hands[position].Remove(cardId);
            discard.Insert(0, cardId);
            // Turns 1 and 2 are the upcard turns; taking the upcard on turn 1 ends them.
            if (firstTake && turnId == 1)
            {
                turnId++;
            }
            firstTake = false;

            JsonObject played = World.Message(4004, "PLAY", 0);
            played["from"] = from;
            played["uid"] = Seats[position].Uid;
            played["throwCard"] = cardId;
            played["isMelded"] = isMeld;
            played["autoPlayCount"] = autoPlays[position];
            Broadcast(played);

            if (!isMeld)
            {
                NextTurn();
                return;
            }
            knocker = position;
            awaitingMeld = true;
            epoch++;
            Account defender = Seats[1 - position];
            Later(defender.IsBot ? world.BotThinkSeconds : world.TurnSeconds, () =>
            {
                if (awaitingMeld)
                {
                    FinishRound();
                }
            });
        }

        public void Pass(Account account, int requestTurnId)
        {
            int position = PositionOf(account);
            if (State != StateStarted || roundOver || awaitingMeld || !firstTake || position != current || requestTurnId != turnId)
            {
                JsonObject refused = World.Message(4003, "PASS", 1);
                refused["uid"] = account.Uid;
                World.Send(account, refused);
                return;
            }
            autoPlays[position] = 0;
            DoPass(position);
        }

        private void DoPass(int position)
        {
            JsonObject passed = World.Message(4003, "PASS", 0);
            passed["uid"] = Seats[position].Uid;
            Broadcast(passed);
            if (turnId == 2)
            {
                firstTake = false;
            }
            turnId++;
            current = 1 - current;
            TurnChange();
        }

        private void NextTurn()
        {
            if (stock.Count <= 2)
            {
                roundOver = true;
                epoch++;
                JsonObject finished = World.Message(4009, "DECK_FINISH", 0);
                finished["nextRound"] = (uint)world.NextRoundSeconds;
                Broadcast(finished);
                ScheduleNextRound();
                return;
            }
            turnId++;
            current = 1 - current;
            TurnChange();
        }

        private void ScheduleNextRound()
        {
            Later(world.NextRoundSeconds, () =>
            {
                if (State == StateStarted)
                {
                    StartRound();
                }
            });
        }

        /// <summary>A player who lets the turn run out draws from the deck and throws that card.</summary>
        private void AutoPlay(int position)
        {
            Account account = Seats[position];
            autoPlays[position]++;
            if (firstTake)
            {
                DoPass(position);
            }
            else
            {
                DoPlay(position, FromDeck, stock[0], false);
            }
            if (autoPlays[position] >= 3 && account.Table == this)
            {
                Leave(account, true, true, false);
            }
        }

        /// <summary>The opponent: takes the upcard only when it lowers its deadwood, throws the card
        /// that leaves the least deadwood, and knocks as soon as it may.</summary>
        private void BotTurn()
        {
            int position = current;
            List<int> hand = hands[position];
            int now = GinRules.DeadwoodOf(hand);
            int upcard = discard[0];
            int withUpcard;
            int upcardDiscard = GinRules.BestDiscard(new List<int>(hand) { upcard }, upcard, out withUpcard);
            if (withUpcard < now)
            {
                DoPlay(position, FromPile, upcardDiscard, withUpcard <= Limit);
                return;
            }
            if (firstTake)
            {
                DoPass(position);
                return;
            }
            int drawn = stock[0];
            int after;
            int card = GinRules.BestDiscard(new List<int>(hand) { drawn }, -1, out after);
            DoPlay(position, FromDeck, card, after <= Limit);
        }

        private JsonObject HandJson(Arrangement arrangement, List<int> removed, int sum)
        {
            JsonObject hand = new JsonObject();
            JsonArray piles = new JsonArray();
            foreach (Meld meld in arrangement.Melds)
            {
                JsonObject pile = new JsonObject();
                pile["cards"] = World.Array(meld.Cards);
                pile["attachedCards"] = World.Array(meld.Attached);
                pile["sequenceType"] = meld.IsRun ? 1 : 0;
                piles.Add(pile);
            }
            hand["validPiles"] = piles;
            hand["leftCards"] = World.Array(arrangement.Deadwood);
            hand["removedCards"] = World.Array(removed);
            hand["sum"] = sum;
            return hand;
        }

        private void FinishRound()
        {
            awaitingMeld = false;
            roundOver = true;
            epoch++;
            int defender = 1 - knocker;
            Arrangement knockerHand = GinRules.Best(hands[knocker]);
            Arrangement defenderHand = GinRules.Best(hands[defender]);
            bool gin = knockerHand.DeadwoodValue == 0;
            List<int> laidOff = gin ? new List<int>() : GinRules.LayOff(knockerHand.Melds, defenderHand.Deadwood);
            int defenderSum = defenderHand.Deadwood.Where(c => !laidOff.Contains(c)).Sum(GinRules.Value);
            int knockerSum = knockerHand.DeadwoodValue;

            int[] round = new int[2];
            string scoreType;
            int winner;
            if (gin)
            {
                winner = knocker;
                round[knocker] = GinRules.GinBonus + defenderSum;
                scoreType = "GIN";
            }
            else if (defenderSum <= knockerSum)
            {
                winner = defender;
                round[defender] = GinRules.UndercutBonus + knockerSum - defenderSum;
                scoreType = "UNDERCUT";
            }
            else
            {
                winner = knocker;
                round[knocker] = defenderSum - knockerSum;
                scoreType = "NORMAL";
            }
            scores[0] += round[0];
            scores[1] += round[1];
            foreach (Account seat in Seats)
            {
                seat.RoundPlayed++;
            }
            Seats[winner].RoundWin++;
            if (gin)
            {
                Seats[knocker].GinCount++;
            }
            else if (winner == defender)
            {
                Seats[defender].Undercut++;
            }

            JsonArray handsJson = new JsonArray();
            for (int i = 0; i < 2; i++)
            {
                handsJson.Add(i == knocker
                    ? HandJson(knockerHand, new List<int>(), knockerSum)
                    : HandJson(defenderHand, laidOff, defenderSum));
            }
            JsonObject scoresJson = new JsonObject();
            scoresJson["scores"] = World.Array(round);
            scoresJson["scoreType"] = scoreType;
            JsonObject result = new JsonObject();
            result["scores"] = scoresJson;
            result["hands"] = handsJson;
            result["meltUser"] = Seats[knocker].Uid;
            roundResults.Add(result.DeepClone());

            int target = PointsToWin > 0 ? PointsToWin : GameTypePoints[GameType % GameTypePoints.Length];
            bool gameOver = scores[winner] >= target;
            JsonObject finished = World.Message(4005, "CLIENT_ROUND_FINISH", 0);
            finished["roundResult"] = result;
            finished["nextRound"] = gameOver ? 0 : (int)world.NextRoundSeconds;
            Broadcast(finished);

            if (!gameOver)
            {
                ScheduleNextRound();
                return;
            }
            Later(1, () => EndGame(winner));
        }

        public void ForceWin(Account account)
        {
            int position = PositionOf(account);
            if (State == StateStarted && position >= 0)
            {
                EndGame(position);
            }
        }

        private void EndGame(int winner)
        {
            Settle(winner, true);
            if (IsTournament)
            {
                Close();
            }
            else if (!IsPrivate)
            {
                // The next game starts when the end message says, unless both are ready before;
                // a player short of the bet leaves.
                Later(world.NextGameSeconds, () =>
                {
                    foreach (Account player in Humans().Where(h => h.Chips < Bet).ToList())
                    {
                        Leave(player, true, false, true);
                    }
                    if (State == StateEnd)
                    {
                        StartGame();
                    }
                });
            }
        }

        /// <summary>Ends the game: chips change hands, the counts and experience go up, each
        /// player hears the end of the game and its new balance.</summary>
        private void Settle(int winner, bool announce)
        {
            State = StateEnd;
            roundOver = true;
            awaitingMeld = false;
            epoch++;
            ResetReady();
            Account won = Seats[winner];
            Account lost = Seats[1 - winner];
            if (!IsTournament)
            {
                long stake = Math.Min(Bet, lost.Chips);
                lost.Chips -= stake;
                won.Chips += stake;
                won.BiggestWin = Math.Max(won.BiggestWin, stake);
                won.DailyWinnings += stake;
            }
            won.WinCount++;
            won.GameCount++;
            lost.GameCount++;
            if (!IsTournament)
            {
                won.WinStreak++;
                world.BreakWinStreak(lost);
            }
            Chest chest = won.IsBot ? null : world.AwardChest(won, IsTournament, gameId);
            foreach (Account player in new[] { won, lost })
            {
                if (player.IsBot)
                {
                    continue;
                }
                int level = player.Level;
                player.AddExperience(player == won ? 50 : 20);
                if (announce)
                {
                    JsonObject end = World.Message(4008, "END_GAME", 0);
                    end["nextGameTime"] = world.NextGameSeconds;
                    end["winner"] = won.Uid.ToString();
                    end["winSafe"] = false;
                    JsonObject earned = player == won && chest != null
                        ? world.ChestJson(chest, System.Array.IndexOf(won.Chests, chest))
                        : new JsonObject();
                    end["earnedChest"] = earned;
                    end["roundResults"] = roundResults.DeepClone();
                    end["gameId"] = gameId;
                    World.Send(player, end);
                }
                world.SendUserInfo(player, player.Level > level ? "LEVEL_CHANGE" : "GAME_END");
                if (IsTournament)
                {
                    world.TournamentGameEnded(player, player == won);
                }
            }
        }

        #endregion
    }
}
