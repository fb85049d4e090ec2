// Stand-in of the game's server (not the game's own code): the socket requests other than login
// and ping, each answered from the request and the in-memory state.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GinRummy.GameServer
{
    public partial class World
    {
        private void Dispatch(Account account, int command, JsonObject request)
        {
            GameTable table = account.Table;
            switch (command)
            {
                case 1001: JoinRoom(account, Int(request, "room")); break;
                case 1006: AutoPickRoom(account); break;
                case 1011: Chat(account, Str(request, "message")); break;
                case 1022: PlayNow(account); break;
                case 1100: UserProfile(account, Str(request, "userId")); break;
                case 1101: SendUserInfo(account, ""); break;
                case 2000: CreateTable(account, request); break;
                case 2002: LeaveTable(account); break;
                case 2004: InvitableUsers(account); break;
                case 2005: InviteUser(account, Str(request, "userId")); break;
                case 2012: JoinFriendTable(account, Str(request, "userId"), Bool(request, "isInvited")); break;
                case 2014: if (table != null) { table.ReadyToNewGame(account); } break;
                case 2015: Inbox(account); break;
                case 2016: InboxCount(account); break;
                case 2022: Emoticon(account, Int(request, "id")); break;
                case 2023: Restore(account); break;
                case 2024: Friends(account, 2024, "GET_FRIENDS", false); break;
                case 2025: Friends(account, 2025, "GET_ONLINE_FRIENDS", true); break;
                case 2026: if (table != null) { table.ReadyToStart(account); } break;
                case 2028: account.ShowCrown = Bool(request, "showCrown"); break;
                case 2029: account.ShowFlag = Bool(request, "showFlag"); break;
                case 3001: QuestEvent(account); break;
                case 3003: QuestSpin(account); break;
                case 3004: QuestInfo(account); break;
                case 3006: AddFriend(account, Str(request, "userId")); break;
                case 3007: RemoveFriend(account, Str(request, "userId")); break;
                case 3008: FriendshipReply(account, Find(Str(request, "userId")), Int(request, "result") == 1); break;
                case 4003:
                    if (table != null) { table.Pass(account, Int(request, "turnId")); }
                    else { Send(account, Message(4003, "PASS", 1)); }
                    break;
                case 4004:
                    if (table != null)
                    {
                        table.Play(account, Int(request, "from"), Int(request, "cardId"), Int(request, "turnId"), Bool(request, "isMeld"));
                    }
                    else
                    {
                        Send(account, Message(4004, "PLAY", 1));
                    }
                    break;
                case 4011:
                    // The player's feedback arrived: the server asks for the logs of the same
                    // feedback group (4010 echoes the uuid), which the client uploads on its own.
                    JsonObject logRequest = Message(4010, "FEEDBACK", 0);
                    logRequest["uuid"] = Str(request, "uuid");
                    Send(account, logRequest);
                    break;
                case 6000: TournamentJoin(account); break;
                case 6002: TournamentStart(account); break;
                case 6003: TournamentEnd(account, 6003, "TOURNAMENT_CANCEL", true); break;
                case 6010: TournamentEnd(account, 6010, "TOURNAMENT_LEAVE", false); break;
                case 6022: TournamentPlay(account); break;
                case 6030: TournamentChanceToContinue(account); break;
                case 6031: TournamentContinue(account, Int(request, "lives")); break;
                case 6032: TournamentClaimGift(account, Int(request, "step")); break;
                case 6033: TournamentPlayNowCancel(account); break;
                case 6034: TournamentFriends(account); break;
                case 6051: RecoverWinStreak(account); break;
                case 6100: ChestOpen(account, Int(request, "chestIndex"), Bool(request, "clientCooldownEnded")); break;
                case 6102: ChestActivate(account, Int(request, "chestIndex")); break;
                case 6104: ChestInfo(account); break;
                case 6200: MessageCount(account); break;
                case 6201: SendPrivateMessage(account, Long(request, "toUid"), Str(request, "text")); break;
                case 6202: MessageThreads(account); break;
                case 6203: MessageThreadContent(account, Long(request, "threadId")); break;
                case 6205: MarkThreadRead(account, Long(request, "threadId")); break;
                case 6300: GiftSend(account, Long(request, "targetUid"), Int(request, "giftId")); break;
                case 6302: GiftGetAll(account); break;
                case 6303: GiftGained(account); break;
                case 6304: GiftRemove(account); break;
                case 6969: TimeBonus(account); break;
                case 7685: Cheat(account, request); break;
                case 9000:
                    if (Bool(request, "updateTOS") && Bool(request, "updatePP"))
                    {
                        account.AcceptedTermsVersion = TermsVersion;
                    }
                    Send(account, Message(9000, "TOURNAMENT_USER_AGREEMENT", 0));
                    break;
                default:
                    Log("socket: no handler for command " + command);
                    Send(account, Message(command, "UNKNOWN_COMMAND", 1));
                    break;
            }
        }

        #region Rooms and tables

        private void JoinRoom(Account account, int roomId)
        {
            Room room = Rooms.FirstOrDefault(r => r.Id == roomId);
            JsonObject response = Message(1001, "CONNECT_ROOM", room == null ? 1 : 0);
            if (room != null)
            {
                account.RoomId = room.Id;
            }
            response["roomId"] = roomId;
            Send(account, response);
        }

        private void AutoPickRoom(Account account)
        {
            Room room = Rooms.Where(r => r.MinEntry <= account.Chips).OrderByDescending(r => r.MinEntry).FirstOrDefault();
            if (room == null)
            {
                Send(account, Message(1006, "AUTO_PICK_ROOM", 4));
                return;
            }
            JoinRoom(account, room.Id);
            Send(account, Message(1006, "AUTO_PICK_ROOM", 0));
        }

        public Room RoomOf(Account account)
        {
            return Rooms.FirstOrDefault(r => r.Id == account.RoomId) ?? Rooms[0];
        }

        private void PlayNow(Account account)
        {
            Room room = RoomOf(account);
            if (account.Chips < room.MinBet)
            {
                Send(account, Message(1022, "PLAY_NOW", 4));
                return;
            }
            if (account.Table != null)
            {
                account.Table.Leave(account, false);
            }
            Send(account, Message(1022, "PLAY_NOW", 0));
            GameTable waiting = Tables.FirstOrDefault(t => !t.IsPrivate && !t.IsTournament && t.RoomId == room.Id
                && t.State == GameTable.StateStarting && t.FreeSeat() >= 0 && t.HumanCount() > 0);
            if (waiting != null)
            {
                waiting.Seat(account);
                return;
            }
            long bet = Math.Max(room.MinBet, Math.Min(room.MaxBet, account.Chips / 10 / room.MinBet * room.MinBet));
            GameTable table = new GameTable(this, room.Id, bet, 0, false, false, false);
            Tables.Add(table);
            table.Seat(account);
        }

        private void CreateTable(Account account, JsonObject request)
        {
            long bet = Long(request, "bet");
            int gameType = Int(request, "gameType");
            Room room = Rooms.FirstOrDefault(r => r.Id == account.RoomId);
            int error = 0;
            if (room == null)
            {
                error = 1;
            }
            else if (account.Table != null)
            {
                error = 2;
            }
            else if (bet < room.MinBet || bet > room.MaxBet || gameType < 0 || gameType > 3)
            {
                error = 3;
            }
            else if (account.Chips < bet)
            {
                error = 4;
            }
            Send(account, Message(2000, "CREATE_TABLE", error));
            if (error != 0)
            {
                return;
            }
            GameTable table = new GameTable(this, room.Id, bet, gameType, Bool(request, "isPrivate"), Bool(request, "isOnlyGin"), false);
            Tables.Add(table);
            table.Seat(account);
        }

        private void LeaveTable(Account account)
        {
            if (account.Table == null)
            {
                JsonObject response = Message(2002, "LEAVE_TABLE", 1);
                response["tableId"] = 0;
                Send(account, response);
                return;
            }
            account.Table.Leave(account, true);
        }

        private void InvitableUsers(Account account)
        {
            JsonObject response = Message(2004, "INVITABLE_USER_LIST", 0);
            long bet = account.Table != null ? account.Table.Bet : 0;
            response["users"] = Objects(Accounts.Values
                .Where(a => a != account && a.Session != null && a.Table == null)
                .Select(a =>
                {
                    JsonObject user = a.ToFriend();
                    user["containsSufficientChips"] = a.Chips >= bet;
                    return user;
                }));
            Send(account, response);
        }

        private void InviteUser(Account account, string userId)
        {
            Account target = Find(userId);
            if (account.Table == null || target == null || target.Session == null)
            {
                return;
            }
            JsonObject invitation = Message(2005, "INVITE_USER", 0);
            invitation["invitingUser"] = account.ToUser(account.Table.PositionOf(account));
            invitation["players"] = account.Table.PlayersJson();
            invitation["isAuto"] = false;
            invitation["table"] = account.Table.TableInfoJson();
            Send(target, invitation);
        }

        private void JoinFriendTable(Account account, string userId, bool invited)
        {
            Account friend = Find(userId);
            GameTable table = friend != null ? friend.Table : null;
            int error = 0;
            if (table == null || table.State != GameTable.StateStarting || !table.HasSeatFor(account))
            {
                error = 1;
            }
            else if (account.Chips < table.Bet)
            {
                error = 3;
            }
            Send(account, Message(2012, "JOIN_FRIEND_TABLE", error));
            if (error != 0)
            {
                return;
            }
            if (account.Table != null)
            {
                account.Table.Leave(account, false);
            }
            table.Seat(account);
        }

        private void Restore(Account account)
        {
            JsonObject response = Message(2023, "RESTORE_GAME", account.Table == null ? 1 : 0);
            if (account.Table != null)
            {
                response["game"] = account.Table.OngoingGameJson(account);
            }
            Send(account, response);
        }

        private void Chat(Account account, string text)
        {
            if (account.Table == null || string.IsNullOrEmpty(text))
            {
                return;
            }
            JsonObject message = Message(1011, "CHAT", 0);
            message["message"] = text;
            message["fromUser"] = FromUser(account);
            account.Table.Broadcast(message);
        }

        private void Emoticon(Account account, int id)
        {
            if (account.Table == null)
            {
                return;
            }
            JsonObject message = Message(2022, "EMOTICON", 0);
            message["id"] = id;
            message["fromUser"] = FromUser(account);
            account.Table.Broadcast(message);
        }

        private static JsonObject FromUser(Account account)
        {
            JsonObject from = new JsonObject();
            from["uid"] = account.Uid;
            from["name"] = account.Name;
            return from;
        }

        /// <summary>
        /// The client's time bonus ladder (TimeBonusManager): each stage's wait in seconds and the
        /// chips it pays. A claim after the stage's wait pays it and moves to the next stage; the
        /// last stage is kept, and a new day starts the ladder again.
        /// </summary>
        public static readonly uint[] TimeBonusStageSeconds = { 300, 600, 1200, 2700, 5400, 7200, 10800 };
        public static readonly uint[] TimeBonusStageChips = { 100, 250, 500, 1000, 2500, 5000, 10000 };

        public static int TimeBonusStage(Account account)
        {
            return account.LastTimeBonus.Date < DateTime.UtcNow.Date ? 0 : account.TimeBonusStage;
        }

        /// <summary>Milliseconds until the stage is due (0 once it is).</summary>
        public static uint TimeBonusRemaining(Account account)
        {
            double waited = (DateTime.UtcNow - account.LastTimeBonus).TotalSeconds;
            return (uint)(Math.Max(0, TimeBonusStageSeconds[TimeBonusStage(account)] - waited) * 1000);
        }

        private void TimeBonus(Account account)
        {
            JsonObject response = Message(6969, "TIME_BONUS", 0);
            uint added = 0;
            int stage = TimeBonusStage(account);
            if (TimeBonusRemaining(account) == 0)
            {
                added = TimeBonusStageChips[stage];
                account.Chips += added;
                account.TimeBonusStage = Math.Min(stage + 1, TimeBonusStageChips.Length - 1);
                account.LastTimeBonus = DateTime.UtcNow;
            }
            response["result"] = added > 0 ? 1 : 0;
            response["addedChips"] = added;
            Send(account, response);
            if (added > 0)
            {
                SendUserInfo(account, "TIME_BONUS");
            }
        }

        private void Cheat(Account account, JsonObject request)
        {
            if (Bool(request, "winGame") && account.Table != null)
            {
                account.Table.ForceWin(account);
            }
            if (Bool(request, "addChests"))
            {
                for (int i = 0; i < account.Chests.Length; i++)
                {
                    if (account.Chests[i] == null)
                    {
                        account.Chests[i] = NewChest("BRONZE", false);
                    }
                }
                SendChestUpdate(account);
            }
            if (Bool(request, "refreshChests"))
            {
                foreach (Chest chest in account.Chests.Where(c => c != null))
                {
                    chest.Active = true;
                    chest.ReadyAt = DateTime.UtcNow;
                }
                SendChestUpdate(account);
            }
            if (account.Tournament != null && (Bool(request, "winTournament") || Bool(request, "loseTournament")))
            {
                if (Bool(request, "winTournament"))
                {
                    account.Tournament.Wins = TournamentSteps;
                }
                else
                {
                    account.Tournament.Losses = TournamentHearts;
                }
                SendTournamentInfo(account);
            }
        }

        #endregion

        #region Users and friends

        private void UserProfile(Account account, string userId)
        {
            Account user = Find(userId);
            JsonObject response = Message(1100, "USER_PROFILE", user == null ? 1 : 0);
            if (user != null)
            {
                response["user"] = user.ToUser(user.Table != null ? user.Table.PositionOf(user) : -1);
                response["auto"] = false;
            }
            Send(account, response);
        }

        private void Friends(Account account, int command, string name, bool onlineOnly)
        {
            JsonObject response = Message(command, name, 0);
            response["friends"] = Objects(FriendsOf(account).Where(f => !onlineOnly || f.Online).Select(f => f.ToFriend()));
            Send(account, response);
        }

        private void AddFriend(Account account, string userId)
        {
            Account target = Find(userId);
            if (target == null || target == account || account.Friends.Contains(target.Uid))
            {
                return;
            }
            if (target.IsBot)
            {
                Schedule(BotThinkSeconds, () => FriendshipReply(target, account, true));
                target.FriendRequestsReceived.Add(account.Uid);
                return;
            }
            target.FriendRequestsReceived.Add(account.Uid);
            JsonObject incoming = Message(ProtocolNumbers.IncomingFriendship, "INCOMING_FRIENDSHIP", 0);
            incoming["user"] = account.ToFriend();
            Send(target, incoming);
        }

        /// <summary>The replier answers the friendship request that the requester sent.</summary>
        private void FriendshipReply(Account replier, Account requester, bool accept)
        {
            if (requester == null || !replier.FriendRequestsReceived.Remove(requester.Uid))
            {
                return;
            }
            if (accept)
            {
                replier.Friends.Add(requester.Uid);
                requester.Friends.Add(replier.Uid);
            }
            JsonObject sent = Message(ProtocolNumbers.SentFriendship, "SENT_FRIENDSHIP", 0);
            sent["user"] = replier.ToFriend();
            sent["result"] = accept ? 1 : 0;
            Send(requester, sent);
        }

        private void RemoveFriend(Account account, string userId)
        {
            Account target = Find(userId);
            if (target == null || !account.Friends.Remove(target.Uid))
            {
                Send(account, Message(3007, "REMOVE_FRIEND", 1));
                return;
            }
            target.Friends.Remove(account.Uid);
            JsonObject response = Message(3007, "REMOVE_FRIEND", 0);
            response["userId"] = target.Uid.ToString();
            Send(account, response);
            JsonObject pushed = Message(3007, "REMOVE_FRIEND", 0);
            pushed["userId"] = account.Uid.ToString();
            Send(target, pushed);
        }

        #endregion

        #region Inbox and private messages

        public JsonObject InboxItemJson(InboxItem item)
        {
            JsonObject json = new JsonObject();
            json["expireDate"] = (int)new DateTimeOffset(item.Expires).ToUnixTimeSeconds();
            json["extraParams"] = item.ExtraParams;
            json["avatarUid"] = (uint)Math.Max(0, item.FromUid);
            json["seen"] = item.Seen;
            json["chips"] = item.Chips;
            json["id"] = item.Id;
            json["type"] = item.Type;
            return json;
        }

        private void Inbox(Account account)
        {
            account.Inbox.RemoveAll(i => i.Expires < DateTime.UtcNow);
            JsonObject response = Message(2015, "INBOX", 0);
            response["inbox"] = Objects(account.Inbox.Select(InboxItemJson));
            response["processedItems"] = new JsonArray();
            Send(account, response);
            foreach (InboxItem item in account.Inbox)
            {
                item.Seen = true;
            }
        }

        private void InboxCount(Account account)
        {
            JsonObject response = Message(2016, "INBOX_COUNT", 0);
            response["inboxCount"] = account.Inbox.Count(i => !i.Seen && i.Expires >= DateTime.UtcNow);
            response["messageCount"] = Threads.Values.Sum(t => t.Messages.Count(m => m.To == account.Uid && !m.Read));
            Send(account, response);
        }

        private void MessageCount(Account account)
        {
            JsonObject response = Message(6200, "INBOX_MESSAGE_COUNT", 0);
            response["count"] = account.MessagesSentToday;
            response["maxMessagesPerDay"] = MaxMessagesPerDay;
            Send(account, response);
        }

        public const int MaxMessagesPerDay = 20;

        private MessageThread ThreadBetween(long a, long b)
        {
            MessageThread thread = Threads.Values.FirstOrDefault(t => (t.A == a && t.B == b) || (t.A == b && t.B == a));
            if (thread == null)
            {
                thread = new MessageThread { Id = nextThreadId++, A = a, B = b };
                Threads[thread.Id] = thread;
            }
            return thread;
        }

        private void SendPrivateMessage(Account account, long toUid, string text)
        {
            Account target = Find(toUid);
            if (target == null || string.IsNullOrEmpty(text) || !account.Friends.Contains(toUid)
                || account.MessagesSentToday >= MaxMessagesPerDay)
            {
                return;
            }
            account.MessagesSentToday++;
            MessageThread thread = ThreadBetween(account.Uid, toUid);
            ThreadMessage message = new ThreadMessage { To = toUid, Text = text, Date = DateTime.UtcNow };
            thread.Messages.Add(message);
            JsonObject pushed = Message(6204, "INBOX_MESSAGE_RECEIVE", 0);
            pushed["text"] = text;
            pushed["fromUid"] = account.Uid;
            pushed["toUid"] = toUid;
            pushed["threadId"] = thread.Id;
            pushed["receivedDate"] = new DateTimeOffset(message.Date).ToUnixTimeSeconds();
            pushed["fromName"] = account.Name;
            pushed["lockedUntil"] = 0;
            Send(target, pushed);
            // The sender's client adds its own message to the thread from the same push.
            Send(account, pushed);
        }

        private void MessageThreads(Account account)
        {
            JsonObject response = Message(6202, "INBOX_MESSAGE_THREADS", 0);
            response["messageThreads"] = Objects(Threads.Values
                .Where(t => t.A == account.Uid || t.B == account.Uid)
                .Select(t =>
                {
                    JsonObject json = new JsonObject();
                    json["toUid"] = t.A == account.Uid ? t.B : t.A;
                    json["threadId"] = t.Id;
                    json["unreadCount"] = t.Messages.Count(m => m.To == account.Uid && !m.Read);
                    json["latestMessageDate"] = t.Messages.Count == 0 ? 0 : new DateTimeOffset(t.Messages.Last().Date).ToUnixTimeSeconds();
                    json["lockedUntil"] = 0;
                    return json;
                }));
            Send(account, response);
        }

        /// <summary>A thread of the account's own, else null.</summary>
        private MessageThread OwnThread(Account account, long threadId)
        {
            MessageThread thread;
            return Threads.TryGetValue(threadId, out thread) && (thread.A == account.Uid || thread.B == account.Uid) ? thread : null;
        }

        private void MessageThreadContent(Account account, long threadId)
        {
            MessageThread thread = OwnThread(account, threadId);
            JsonObject response = Message(6203, "INBOX_MESSAGE_THREAD_CONTENT", thread == null ? 1 : 0);
            response["threadId"] = threadId;
            if (thread != null)
            {
                response["messages"] = Objects(thread.Messages.Select(m =>
                {
                    JsonObject json = new JsonObject();
                    json["toUid"] = m.To;
                    json["fromUid"] = m.To == thread.A ? thread.B : thread.A;
                    json["isRead"] = m.Read;
                    json["text"] = m.Text;
                    json["messageDate"] = new DateTimeOffset(m.Date).ToUnixTimeSeconds();
                    return json;
                }));
            }
            Send(account, response);
        }

        private void MarkThreadRead(Account account, long threadId)
        {
            MessageThread thread = OwnThread(account, threadId);
            if (thread == null)
            {
                return;
            }
            foreach (ThreadMessage message in thread.Messages.Where(m => m.To == account.Uid))
            {
                message.Read = true;
            }
        }

        #endregion

        #region Gifts

        private void GiftGetAll(Account account)
        {
            JsonObject response = Message(6302, "GIFT_GET_ALL", 0);
            response["gifts"] = Objects(GiftNames.Select((name, i) =>
            {
                JsonObject json = new JsonObject();
                json["id"] = i + 1;
                json["description"] = name;
                // Group 0 is the panel's tab of all gifts.
                json["group"] = 1 + i / 2;
                return json;
            }));
            Send(account, response);
        }

        private void GiftGained(Account account)
        {
            JsonObject response = Message(6303, "GIFT_GAINED", 0);
            response["gifts"] = Objects(account.Gifts.Where(g => g.Value > 0).Select(g =>
            {
                JsonObject json = new JsonObject();
                json["id"] = g.Key;
                json["quantity"] = g.Value;
                json["isNewlyGained"] = account.NewGifts.Contains(g.Key);
                return json;
            }));
            account.NewGifts.Clear();
            Send(account, response);
        }

        private void GiftSend(Account account, long targetUid, int giftId)
        {
            Account target = Find(targetUid);
            int owned;
            account.Gifts.TryGetValue(giftId, out owned);
            bool ok = target != null && owned > 0 && account.Table != null && target.Table == account.Table;
            Send(account, Message(6300, "GIFT_SEND", ok ? 0 : 1));
            if (!ok)
            {
                return;
            }
            account.Gifts[giftId] = owned - 1;
            target.GiftId = giftId;
            target.GiftSender = account.Uid;
            target.GiftSenderName = account.Name;
            target.GiftValidTill = DateTime.UtcNow.AddHours(1);
            account.Table.Broadcast(GiftReceived(giftId, account, target));
            SendUserInfo(target, "GIFT_RECEIVED");
        }

        private static JsonObject GiftReceived(int giftId, Account sender, Account target)
        {
            JsonObject received = Message(6301, "GIFT_RECEIVED", 0);
            received["giftId"] = giftId;
            received["senderUid"] = sender.Uid;
            received["targetUid"] = target.Uid;
            received["isReadyMessage"] = false;
            received["senderName"] = sender.Name;
            return received;
        }

        private void GiftRemove(Account account)
        {
            account.GiftId = 0;
            account.GiftValidTill = DateTime.MinValue;
            account.GiftSender = 0;
            account.GiftSenderName = null;
            if (account.Table != null)
            {
                // Gift 0 at a seat: the table's players take the gift off it.
                account.Table.Broadcast(GiftReceived(0, account, account));
            }
            SendUserInfo(account, "GIFT_DELETED");
        }

        #endregion

        #region Chests

        public JsonArray ChestsJson(Account account)
        {
            JsonArray array = new JsonArray();
            for (int i = 0; i < account.Chests.Length; i++)
            {
                if (account.Chests[i] != null)
                {
                    array.Add(ChestJson(account.Chests[i], i));
                }
            }
            return array;
        }

        public JsonObject ChestJson(Chest chest, int order)
        {
            JsonObject json = new JsonObject();
            json["chestOrder"] = order;
            json["remainingSeconds"] = chest.RemainingSeconds(DateTime.UtcNow);
            json["totalTime"] = chest.TotalSeconds;
            json["chestType"] = chest.Type;
            json["isActive"] = chest.Active;
            json["maxChipsReward"] = ChestMaxChips(chest);
            json["maxXPReward"] = 20 * chest.Level;
            json["randomRewardsCount"] = 1;
            json["gemsToUnlock"] = GemsToUnlock(chest);
            json["isFirstTimeChest"] = false;
            json["isTournament"] = chest.FromTournament;
            json["level"] = chest.Level;
            return json;
        }

        private static long ChestMaxChips(Chest chest)
        {
            switch (chest.Type)
            {
                case "FREE": return 500;
                case "SILVER": return 5000 * chest.Level;
                case "GOLD": return 20000 * chest.Level;
                default: return 2000 * chest.Level;
            }
        }

        private static int GemsToUnlock(Chest chest)
        {
            return (int)Math.Ceiling(chest.RemainingSeconds(DateTime.UtcNow) / 600.0);
        }

        public void SendChestUpdate(Account account)
        {
            JsonObject update = Message(6101, "CHEST_UPDATE", 0);
            update["userChests"] = ChestsJson(account);
            Send(account, update);
        }

        private void ChestInfo(Account account)
        {
            JsonObject response = Message(6104, "CHEST_INFO", 0);
            response["chests"] = Objects(new[] { "FREE", "BRONZE", "SILVER", "GOLD" }.Select(type =>
            {
                Chest sample = NewChest(type, false);
                JsonObject json = new JsonObject();
                json["chestType"] = type;
                json["maxChips"] = ChestMaxChips(sample);
                json["maxXP"] = 20;
                json["rewardCount"] = 1;
                return json;
            }));
            Send(account, response);
        }

        private void ChestActivate(Account account, int index)
        {
            Chest chest = index >= 0 && index < account.Chests.Length ? account.Chests[index] : null;
            // The client's ChestError codes: 2 no chest at the index, 6 another chest active.
            int error = chest == null ? 2 : chest.Active || account.Chests.Any(c => c != null && c.Active && c.RemainingSeconds(DateTime.UtcNow) > 0) ? 6 : 0;
            JsonObject response = Message(6102, "CHEST_ACTIVATE", error);
            response["chestIndex"] = index;
            if (error == 0)
            {
                chest.Active = true;
                chest.ReadyAt = DateTime.UtcNow.AddSeconds(chest.TotalSeconds);
                response["activatedChest"] = ChestJson(chest, index);
            }
            Send(account, response);
            if (error == 0)
            {
                SendChestUpdate(account);
            }
        }

        private void ChestOpen(Account account, int index, bool cooldownEnded)
        {
            Chest chest = index >= 0 && index < account.Chests.Length ? account.Chests[index] : null;
            JsonObject response;
            if (chest == null)
            {
                Send(account, Message(6100, "CHEST_OPEN", 2));
                return;
            }
            long remaining = chest.Active || chest.TotalSeconds == 0 ? chest.RemainingSeconds(DateTime.UtcNow) : chest.TotalSeconds;
            // The client takes a chest as ready in its last second (ChestModel) and then opens it
            // for free; one with longer to run is not ready (5). Too few gems is 4.
            if (cooldownEnded && remaining > 1)
            {
                Send(account, Message(6100, "CHEST_OPEN", 5));
                return;
            }
            int gemsCost = remaining > 0 && !cooldownEnded ? Math.Max(1, (int)Math.Ceiling(remaining / 600.0)) : 0;
            if (gemsCost > account.Gems)
            {
                Send(account, Message(6100, "CHEST_OPEN", 4));
                return;
            }
            account.Gems -= gemsCost;
            long chips = ChestMaxChips(chest) / 2 + Random.Next((int)(ChestMaxChips(chest) / 2) + 1);
            int xp = 10 * chest.Level;
            account.Chips += chips;
            account.AddExperience(xp);
            int gems = 1 + Random.Next(3);
            account.Gems += gems;
            account.Chests[index] = chest.Type == "FREE" ? NewChest("FREE", false) : null;
            response = Message(6100, "CHEST_OPEN", 0);
            response["chipsReward"] = chips;
            response["xpReward"] = xp;
            JsonObject reward = new JsonObject();
            reward["type"] = "GEMS";
            reward["amount"] = gems;
            reward["flag"] = "";
            reward["giftType"] = 0;
            reward["isReadyMessage"] = false;
            JsonArray rewards = new JsonArray();
            rewards.Add(reward);
            response["randomRewards"] = rewards;
            response["chestType"] = chest.Type;
            response["level"] = chest.Level;
            response["gemsCost"] = gemsCost;
            response["remainingTime"] = 0;
            response["totalTime"] = chest.TotalSeconds;
            Send(account, response);
            SendChestUpdate(account);
            SendUserInfo(account, "CHEST");
        }

        /// <summary>A won game fills the first free chest slot; returns the chest or null.</summary>
        public Chest AwardChest(Account account, bool fromTournament, int gameId)
        {
            for (int i = 0; i < account.Chests.Length; i++)
            {
                if (account.Chests[i] == null)
                {
                    string[] types = { "BRONZE", "BRONZE", "SILVER", "GOLD" };
                    Chest chest = NewChest(types[Random.Next(types.Length)], fromTournament);
                    account.Chests[i] = chest;
                    JsonObject won = Message(6105, "CHEST_WON", 0);
                    won["chest"] = ChestJson(chest, i);
                    won["status"] = "THIS_GAME_COUNTS";
                    won["gameId"] = gameId;
                    Send(account, won);
                    // The client keeps its chests from the chest update.
                    SendChestUpdate(account);
                    return chest;
                }
            }
            return null;
        }

        #endregion

        #region Win streak

        /// <summary>The gems that bring back a lost streak of this many wins.</summary>
        public static int GemsToRecover(int wins)
        {
            return 5 * wins;
        }

        /// <summary>The player lost a game: a streak of two wins or more is offered back for gems
        /// until the next game starts.</summary>
        public void BreakWinStreak(Account account)
        {
            if (account.WinStreak >= 2 && !account.IsBot)
            {
                account.LostStreak = account.WinStreak;
                JsonObject offer = Message(6050, "WIN_STREAK_SHOW_RECOVER", 0);
                offer["winsCount"] = account.LostStreak;
                offer["gemsToContinue"] = GemsToRecover(account.LostStreak);
                Send(account, offer);
            }
            account.WinStreak = 0;
        }

        private void RecoverWinStreak(Account account)
        {
            int error = account.LostStreak == 0 ? 1 : account.Gems < GemsToRecover(account.LostStreak) ? 2 : 0;
            Send(account, Message(6051, "WIN_STREAK_RECOVER", error));
            if (error != 0)
            {
                return;
            }
            account.Gems -= GemsToRecover(account.LostStreak);
            account.WinStreak = account.LostStreak;
            account.LostStreak = 0;
            SendUserInfo(account, "WIN_LOSE_RESET");
        }

        #endregion

        #region Quests (wheel of fortune)

        private static readonly int[] SpinnerValues = { 500, 1000, 2000, 5000, 10000, 25000 };

        private JsonObject QuestJson(int order, int missionId, string text, long value, long target)
        {
            JsonObject quest = new JsonObject();
            quest["bonusType"] = order < 3 ? "CHIP" : "BOOSTER";
            quest["id"] = order + 1;
            quest["isCompleted"] = value >= target;
            quest["missionData"] = "{}";
            quest["missionId"] = missionId;
            quest["missionText"] = text;
            quest["questOrder"] = order + 1;
            quest["rivals"] = new JsonArray();
            quest["value"] = Math.Min(value, target);
            quest["valueToReach"] = target;
            return quest;
        }

        /// <summary>The day's quests: the first three earn the spin, the other three its booster.
        /// </summary>
        private JsonObject[] Quests(Account account)
        {
            return new[]
            {
                QuestJson(0, 604, "Play 1 game", account.GameCount, 1),
                QuestJson(1, 605, "Win 1 game", account.WinCount, 1),
                QuestJson(2, 606, "Make a gin", account.GinCount, 1),
                QuestJson(3, 607, "Play 3 games", account.GameCount, 3),
                QuestJson(4, 608, "Win 3 games", account.WinCount, 3),
                QuestJson(5, 609, "Play 5 games", account.GameCount, 5)
            };
        }

        private bool QuestsCompleted(Account account)
        {
            return Quests(account).All(q => (bool)q["isCompleted"]);
        }

        private void QuestEvent(Account account)
        {
            JsonObject wheel = new JsonObject();
            wheel["eventId"] = DateTime.UtcNow.DayOfYear;
            wheel["boosterValues"] = Array(WheelBoosters);
            wheel["remainingTime"] = SecondsToMidnight();
            wheel["isCompleted"] = QuestsCompleted(account);
            wheel["isSpinMade"] = account.SpinMade;
            wheel["fk"] = false;
            wheel["quests"] = Objects(Quests(account));
            wheel["spinnerValues"] = Array(SpinnerValues);
            JsonObject response = Message(3001, "QUEST_EVENT", 0);
            response["WOFEvent"] = wheel;
            Send(account, response);
        }

        /// <summary>The day's one spin, once every quest is done (before the day ends, when the
        /// event would expire): 3 the spin was made, 1 not earned. A multiplier booster (Xn)
        /// multiplies the chips; PT is private tables, given at the wheel's end call.</summary>
        private void QuestSpin(Account account)
        {
            int error = account.SpinMade ? 3 : QuestsCompleted(account) ? 0 : 1;
            JsonObject response = Message(3003, "QUEST_EVENT_SPIN", error);
            if (error == 0)
            {
                long chips = SpinnerValues[Random.Next(SpinnerValues.Length)];
                string booster = WheelBoosters[Random.Next(WheelBoosters.Length)];
                int multiplier;
                long earned = booster.StartsWith("X") && int.TryParse(booster.Substring(1), out multiplier) ? chips * multiplier : chips;
                if (booster == "PT")
                {
                    account.WheelGift = "private_table";
                }
                account.SpinMade = true;
                account.Chips += earned;
                account.AddExperience(25);
                response["boosterResult"] = booster;
                response["chipResult"] = chips;
                response["earnedChips"] = earned;
                response["earnedExperience"] = 25;
                response["isBoosterActive"] = true;
            }
            Send(account, response);
            if (error == 0)
            {
                SendUserInfo(account, "WHEEL_OF_FORTUNE");
            }
        }

        private void QuestInfo(Account account)
        {
            JsonObject response = Message(3004, "QUEST_INFO", 0);
            response["missionDetails"] = Objects(Quests(account).Select(quest =>
            {
                JsonObject json = new JsonObject();
                json["missionId"] = (int)quest["missionId"];
                json["text"] = (string)quest["missionText"] + " in any room.";
                return json;
            }));
            Send(account, response);
        }

        #endregion
    }
}
