// Stand-in of the game's server (not the game's own code): tournaments, answered from each
// player's tournament state (wins towards the steps, losses against the hearts).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GinRummy.GameServer
{
    public partial class World
    {
        public const int TournamentSteps = 12;
        public const int TournamentHearts = 3;
        public const long TournamentEntryChips = 5000;
        private const int TournamentPointsToWin = 10;

        public JsonObject TournamentDetails()
        {
            DateTime now = DateTime.UtcNow;
            DateTime start = now.Date;
            JsonObject details = new JsonObject();
            details["tournamentId"] = now.DayOfYear;
            details["tournamentStartDate"] = new DateTimeOffset(start).ToUnixTimeSeconds();
            details["tournamentEndDate"] = new DateTimeOffset(start.AddDays(1)).ToUnixTimeSeconds();
            details["pointsToWin"] = TournamentPointsToWin;
            details["gameWinType"] = "KNOCK_AND_GIN";
            details["remainingTime"] = SecondsToMidnight();
            return details;
        }

        public string TournamentStatus(Tournament tournament)
        {
            if (tournament == null || !tournament.Started)
            {
                return "NOTSTARTED";
            }
            if (tournament.Wins >= TournamentSteps)
            {
                return "WON";
            }
            if (tournament.Losses >= TournamentHearts)
            {
                return "LOST";
            }
            return "ACTIVE";
        }

        public JsonObject TournamentInfoJson(Account account)
        {
            Tournament tournament = account.Tournament;
            JsonObject info = new JsonObject();
            info["userTournamentId"] = tournament != null ? tournament.UserTournamentId : 0;
            info["winsCount"] = tournament != null ? tournament.Wins : 0;
            info["lostCount"] = tournament != null ? tournament.Losses : 0;
            info["startingChips"] = TournamentEntryChips;
            info["chipsToEarn"] = TournamentEntryChips * 20;
            info["startingGems"] = 0;
            info["gemsToEarn"] = 50;
            JsonArray steps = new JsonArray();
            foreach (int step in new[] { 3, 6, 9, 12 })
            {
                JsonObject gift = new JsonObject();
                gift["step"] = step;
                gift["remainingTime"] = 0;
                gift["isClaimed"] = tournament != null && tournament.ClaimedSteps.Contains(step);
                gift["type"] = step == 12 ? "GOLD_CHEST" : "CHIPS";
                steps.Add(gift);
            }
            info["giftSteps"] = steps;
            info["status"] = TournamentStatus(tournament);
            info["bestRecord"] = tournament != null ? tournament.BestRecord : 0;
            info["createTime"] = tournament != null ? new DateTimeOffset(tournament.Created).ToUnixTimeSeconds() : 0;
            return info;
        }

        private void SendTournamentInfo(Account account)
        {
            JsonObject info = Message(6001, "TOURNAMENT_INFO", 0);
            info["tournamentInfo"] = TournamentInfoJson(account);
            Send(account, info);
        }

        private void TournamentJoin(Account account)
        {
            if (account.Tournament == null)
            {
                account.Tournament = new Tournament { UserTournamentId = nextTournamentId++ };
            }
            JsonObject response = Message(6000, "TOURNAMENT_JOIN", 0);
            response["userTournamentInfo"] = TournamentInfoJson(account);
            response["tournament"] = TournamentDetails();
            Send(account, response);
        }

        private void TournamentStart(Account account)
        {
            Tournament tournament = account.Tournament;
            // The client's TournamentError codes: 3 no user tournament, 6 already started, 5 not
            // enough to pay (chips here, gems for lives).
            int error = tournament == null ? 3 : tournament.Started ? 6 : account.Chips < TournamentEntryChips ? 5 : 0;
            if (error == 0)
            {
                account.Chips -= TournamentEntryChips;
                tournament.Started = true;
            }
            JsonObject response = Message(6002, "TOURNAMENT_START", error);
            response["tournamentInfo"] = TournamentInfoJson(account);
            Send(account, response);
            if (error == 0)
            {
                SendUserInfo(account, "TOURNAMENT");
            }
        }

        private void TournamentEnd(Account account, int command, string name, bool refund)
        {
            Tournament tournament = account.Tournament;
            if (tournament == null)
            {
                Send(account, Message(command, name, 3));
                return;
            }
            if (refund && tournament.Started && tournament.Wins == 0 && tournament.Losses == 0)
            {
                account.Chips += TournamentEntryChips;
            }
            account.Tournament = null;
            Send(account, Message(command, name, 0));
        }

        private void TournamentPlay(Account account)
        {
            Tournament tournament = account.Tournament;
            if (tournament == null || TournamentStatus(tournament) != "ACTIVE")
            {
                Send(account, Message(6022, "TOURNAMENT_PLAY_NOW", 1));
                return;
            }
            if (account.Table != null)
            {
                account.Table.Leave(account, false);
            }
            Send(account, Message(6022, "TOURNAMENT_PLAY_NOW", 0));
            GameTable table = new GameTable(this, -1, 0, 3, false, false, true);
            table.PointsToWin = TournamentPointsToWin;
            Tables.Add(table);
            // The tournament's join answer names the opponent found (the client's matchmaker
            // shows it), so the opponent sits down first.
            table.Seat(CreateBot());
            table.Seat(account);
        }

        private void TournamentPlayNowCancel(Account account)
        {
            GameTable table = account.Table;
            bool canCancel = table != null && table.IsTournament && table.State == GameTable.StateStarting;
            if (canCancel)
            {
                table.Leave(account, false);
            }
            // Nothing to cancel (the game has begun) is no fault of the tournament: the client's
            // view ignores 7 (invalid status) and goes on to the table.
            Send(account, Message(6033, "TOURNAMENT_PLAY_NOW_CANCEL", canCancel ? 0 : 7));
        }

        private void TournamentChanceToContinue(Account account)
        {
            Tournament tournament = account.Tournament;
            bool lost = tournament != null && TournamentStatus(tournament) == "LOST";
            JsonObject response = Message(6030, "TOURNAMENT_CHANCE_TO_CONTINUE", tournament == null ? 1 : 0);
            response["canGetThreeLives"] = lost;
            response["canGetOneLive"] = lost;
            response["canContinueByAds"] = false;
            JsonObject one = new JsonObject();
            one["type"] = "GEMS";
            one["amount"] = 10;
            response["forOneLife"] = one;
            JsonObject three = new JsonObject();
            three["type"] = "GEMS";
            three["amount"] = 25;
            response["forThreeLives"] = three;
            response["discountRate"] = 0f;
            Send(account, response);
        }

        private void TournamentContinue(Account account, int lives)
        {
            Tournament tournament = account.Tournament;
            long cost = lives >= 3 ? 25 : 10;
            int error = tournament == null ? 3 : account.Gems < cost ? 5 : 0;
            if (error == 0)
            {
                account.Gems -= cost;
                tournament.Losses = Math.Max(0, tournament.Losses - Math.Max(1, lives));
            }
            Send(account, Message(6031, "TOURNAMENT_CONTINUE", error));
            if (error == 0)
            {
                SendTournamentInfo(account);
                SendUserInfo(account, "TOURNAMENT");
            }
        }

        private void TournamentClaimGift(Account account, int step)
        {
            Tournament tournament = account.Tournament;
            bool ok = tournament != null && step > 0 && step % 3 == 0 && step <= TournamentSteps
                && tournament.Wins >= step && !tournament.ClaimedSteps.Contains(step);
            JsonObject response = Message(6032, "TOURNAMENT_CLAIM_GIFT", ok ? 0 : 1);
            response["step"] = step;
            if (ok)
            {
                tournament.ClaimedSteps.Add(step);
                if (step == TournamentSteps)
                {
                    Chest chest = AwardChest(account, true, 0);
                    response["isChest"] = chest != null;
                    response["type"] = chest != null ? chest.Type + "_CHEST" : "CHIPS";
                }
                else
                {
                    long chips = TournamentEntryChips * step / 3;
                    account.Chips += chips;
                    response["isChest"] = false;
                    response["chips"] = chips;
                    response["type"] = "CHIPS";
                }
            }
            Send(account, response);
            if (ok)
            {
                SendUserInfo(account, "TOURNAMENT");
            }
        }

        private void TournamentFriends(Account account)
        {
            JsonObject response = Message(6034, "TOURNAMENT_FRIEND", 0);
            response["friendInfo"] = Objects(FriendsOf(account).Where(f => f.Tournament != null).Select(f =>
            {
                JsonObject json = f.ToFriend();
                json["currentWinsCount"] = f.Tournament.Wins;
                json["isOnBestRecord"] = f.Tournament.Wins >= f.Tournament.BestRecord;
                return json;
            }));
            Send(account, response);
        }

        /// <summary>A tournament game ended: the step or heart counts, and the player hears of it.</summary>
        public void TournamentGameEnded(Account account, bool won)
        {
            Tournament tournament = account.Tournament;
            if (tournament == null || !tournament.Started)
            {
                return;
            }
            if (won)
            {
                tournament.Wins++;
                tournament.BestRecord = Math.Max(tournament.BestRecord, tournament.Wins);
            }
            else
            {
                tournament.Losses++;
            }
            SendTournamentInfo(account);
        }
    }
}
