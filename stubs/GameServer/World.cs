// Stand-in of the game's server (not the game's own code): its in-memory state and the requests
// that the client sends over the socket, each answered from the request and that state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GinRummy.GameServer
{
    /// <summary>Push numbers that the client's constants name and its requests do not carry.</summary>
    public static class ProtocolNumbers
    {
        public const int IncomingFriendship = 3006;
        public const int SentFriendship = 3008;
    }

    public class Room
    {
        public int Id;
        public string Name;
        public long MinBet;
        public long MaxBet;
        public long MinEntry;
    }

    public class ThreadMessage
    {
        public long To;
        public string Text;
        public DateTime Date;
        public bool Read;
    }

    public class MessageThread
    {
        public long Id;
        public long A;
        public long B;
        public List<ThreadMessage> Messages = new List<ThreadMessage>();
    }

    /// <summary>One step of the lobby button's videos: the wait before it (counted from the
    /// step before, or the day's start) and what it pays, chips or gems.</summary>
    public class VideoStep
    {
        public int Seconds;
        public long Amount;
        public bool Gems;
    }

    /// <summary>
    /// Everything the stand-in knows. Requests and timers run one at a time under Sync.
    /// </summary>
    public partial class World
    {
        public readonly object Sync = new object();
        public readonly Random Random = new Random();

        // Pacing of the table (seconds); tests may shorten them. The next round waits out the
        // client's layout of the round, the next game its end-of-game popup.
        public double BotJoinSeconds = 2;
        public double GameStartSeconds = 3;
        public double BotThinkSeconds = 1.5;
        public double NextRoundSeconds = 20;
        public int NextGameSeconds = 30;
        public int TurnSeconds = 30;

        /// <summary>The boosters that the day's wheel offers (a test may narrow them).</summary>
        public string[] WheelBoosters = { "X2", "X3", "PT" };

        /// <summary>The deck of each next deal in the order it is dealt: seat 0's ten cards, seat 1's ten,
        /// the upcard, then the stock from its top (null: shuffled); a test may stack it.</summary>
        public Func<List<int>> NextDeck;

        /// <summary>Clients with a lower build number are told to update (0: none are).</summary>
        public int MinimumBuildNumber;

        /// <summary>The version of the terms in force; a player who accepted an older one must
        /// accept them at login (0: no terms to accept).</summary>
        public int TermsVersion;

        /// <summary>The socket port that the login data lists (set when the socket server started).</summary>
        public int SocketPort;

        public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
        public readonly List<Room> Rooms = new List<Room>();
        public readonly List<GameTable> Tables = new List<GameTable>();
        public readonly Dictionary<long, MessageThread> Threads = new Dictionary<long, MessageThread>();

        /// <summary>Store transactions that a test approved; verification fails for all others.</summary>
        public readonly HashSet<string> ApprovedPurchases = new HashSet<string>();

        /// <summary>The special offers that the server runs, by name (none unless a test adds one).
        /// </summary>
        public readonly Dictionary<string, SpecialOffer> Offers = new Dictionary<string, SpecialOffer>();

        /// <summary>The feedback posts received, each its form fields.</summary>
        public readonly List<Dictionary<string, string>> Feedback = new List<Dictionary<string, string>>();

        // What the server offers and answers; a test may turn each on. Off, each answers as before.
        /// <summary>The web popup that the lobby shows once after login (null: none).</summary>
        public string LobbyPopupUrl;
        /// <summary>The daily bonus popup closed without its video asks again for it.</summary>
        public bool InsistDailyBonusVideo;
        /// <summary>The login video plays as the lobby opens and again every this many games (0: none).</summary>
        public int LoginVideoGames;
        /// <summary>The lobby button's videos of the day, step by step (none: no button).</summary>
        public readonly List<VideoStep> LobbyVideoSteps = new List<VideoStep>();
        /// <summary>The video after a won game adds this percent of the bet (0: none).</summary>
        public int AfterWinVideoPercent;
        /// <summary>The level-up video adds this percent of the level's reward (0: none).</summary>
        public int LevelUpVideoPercent;
        /// <summary>A banned player is shown a video at the refused login.</summary>
        public bool BannedUserVideo;
        /// <summary>GDPR applies to the players (the data request is offered).</summary>
        public bool GdprEnabled;
        /// <summary>The GDPR status that logins answer (0: none; 1: deletion pending; 2: suspended).</summary>
        public int GdprStatus;
        /// <summary>Logins come from a country where the game is not offered.</summary>
        public bool CountryBlocked;

        /// <summary>The device ids saved for each Google account.</summary>
        public readonly Dictionary<string, List<string>> GoogleDevices = new Dictionary<string, List<string>>();

        private readonly HashSet<Timer> timers = new HashSet<Timer>();
        private volatile bool stopped;
        private long nextGuestUid = -1001;
        private long nextUserUid = 100001;
        private long nextBotUid = 900000001;
        private int nextTableId = 4001;
        private int nextGameId = 50001;
        private int nextInboxId = 1;
        private long nextThreadId = 1;
        private int nextTournamentId = 1;

        public static readonly string[] GiftNames = { "Rose", "Coffee", "Cake", "Trophy", "Diamond", "Crown" };
        private static readonly string[] BotNames = { "Alex T.", "Maria K.", "John D.", "Sofia R.", "Tom B.", "Nina P." };

        public Action<string> Logger;

        public World()
        {
            // The lobby finds a room by its type's name (lower case) and by its id counted from 1.
            Rooms.Add(new Room { Id = 1, Name = "beginners", MinBet = 100, MaxBet = 1000, MinEntry = 500 });
            Rooms.Add(new Room { Id = 2, Name = "rookies", MinBet = 1000, MaxBet = 10000, MinEntry = 5000 });
            Rooms.Add(new Room { Id = 3, Name = "sharks", MinBet = 10000, MaxBet = 100000, MinEntry = 50000 });
            Rooms.Add(new Room { Id = 4, Name = "stars", MinBet = 100000, MaxBet = 1000000, MinEntry = 500000 });
        }

        public void Log(string line)
        {
            Action<string> logger = Logger;
            if (logger != null)
            {
                logger(line);
            }
        }

        #region Timers

        /// <summary>Runs the action under Sync after the delay, unless the server stopped.</summary>
        public void Schedule(double seconds, Action action)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                lock (timers)
                {
                    timers.Remove(timer);
                }
                timer.Dispose();
                if (stopped)
                {
                    return;
                }
                lock (Sync)
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Log("timer failed: " + e);
                    }
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
            lock (timers)
            {
                timers.Add(timer);
            }
            timer.Change(TimeSpan.FromSeconds(Math.Max(0, seconds)), Timeout.InfiniteTimeSpan);
        }

        public void StopTimers()
        {
            stopped = true;
            lock (timers)
            {
                foreach (Timer timer in timers)
                {
                    timer.Dispose();
                }
                timers.Clear();
            }
        }

        #endregion

        #region Accounts

        public static string Md5(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        public static string NewSecret()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        public Account FindByDevice(string deviceId)
        {
            return Accounts.Values.FirstOrDefault(a => a.FacebookId == null && !a.IsBot && a.DeviceId == deviceId);
        }

        public Account FindByFacebook(string facebookId)
        {
            return Accounts.Values.FirstOrDefault(a => a.FacebookId == facebookId);
        }

        public Account FindByToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            return Accounts.Values.FirstOrDefault(a => a.WebToken == token);
        }

        public Account Find(long uid)
        {
            Account account;
            return Accounts.TryGetValue(uid, out account) ? account : null;
        }

        public Account Find(string uid)
        {
            long id;
            return long.TryParse(uid, out id) ? Find(id) : null;
        }

        public Account CreateAccount(string deviceId, string facebookId)
        {
            Account account = new Account();
            account.DeviceId = deviceId;
            account.FacebookId = facebookId;
            if (facebookId == null)
            {
                account.Uid = nextGuestUid--;
                account.Name = "Guest";
            }
            else
            {
                account.Uid = nextUserUid++;
                account.Name = "Player " + account.Uid;
            }
            account.Gifts[1] = 3;
            account.Gifts[2] = 1;
            account.NewGifts.Add(1);
            account.NewGifts.Add(2);
            account.Chests[0] = NewChest("FREE", false);
            AddInboxItem(account, 2, 0, 1000, "{\"level\":1,\"watchedAds\":false}");
            Accounts[account.Uid] = account;
            return account;
        }

        public Account CreateBot()
        {
            Account bot = new Account();
            bot.Uid = nextBotUid++;
            bot.IsBot = true;
            bot.Name = BotNames[(int)(bot.Uid % BotNames.Length)];
            bot.Level = 5 + Random.Next(20);
            bot.Chips = 10000000;
            bot.NewInstall = false;
            Accounts[bot.Uid] = bot;
            return bot;
        }

        public Chest NewChest(string type, bool fromTournament)
        {
            Chest chest = new Chest();
            chest.Type = type;
            chest.FromTournament = fromTournament;
            switch (type)
            {
                case "FREE": chest.TotalSeconds = 0; break;
                case "SILVER": chest.TotalSeconds = 3600; break;
                case "GOLD": chest.TotalSeconds = 3 * 3600; break;
                default: chest.TotalSeconds = 900; break;
            }
            return chest;
        }

        public void AddInboxItem(Account account, int type, long fromUid, int chips, string extraParams)
        {
            InboxItem item = new InboxItem();
            item.Id = nextInboxId++;
            item.Type = type;
            item.FromUid = fromUid;
            item.Chips = chips;
            item.ExtraParams = extraParams;
            item.Expires = DateTime.UtcNow.AddDays(7);
            account.Inbox.Add(item);
        }

        public int NextTableId() { return nextTableId++; }
        public int NextGameId() { return nextGameId++; }

        #endregion

        #region Messages

        public static JsonObject Message(int command, string name, int error)
        {
            JsonObject message = new JsonObject();
            message["command"] = command;
            message["command_name"] = name;
            message["error_code"] = error;
            return message;
        }

        public static JsonArray Array<T>(IEnumerable<T> items)
        {
            JsonArray array = new JsonArray();
            foreach (T item in items)
            {
                array.Add(JsonValue.Create(item));
            }
            return array;
        }

        public static JsonArray Objects(IEnumerable<JsonObject> items)
        {
            JsonArray array = new JsonArray();
            foreach (JsonObject item in items)
            {
                array.Add(item);
            }
            return array;
        }

        public static string Str(JsonObject request, string name)
        {
            JsonNode node = request[name];
            if (node == null)
            {
                return null;
            }
            JsonValue value = node as JsonValue;
            if (value == null)
            {
                return node.ToJsonString();
            }
            object raw = value.GetValue<object>();
            return raw is System.Text.Json.JsonElement
                ? ((System.Text.Json.JsonElement)raw).ToString()
                : raw.ToString();
        }

        public static long Long(JsonObject request, string name)
        {
            long result;
            return long.TryParse(Str(request, name), out result) ? result : 0;
        }

        public static int Int(JsonObject request, string name)
        {
            return (int)Long(request, name);
        }

        public static bool Bool(JsonObject request, string name)
        {
            string text = Str(request, name);
            return text != null && (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1");
        }

        public static void Send(Account account, JsonObject message)
        {
            if (account != null && account.Session != null)
            {
                account.Session.Send(message);
            }
        }

        public void SendUserInfo(Account account, string place)
        {
            JsonObject message = Message(1020, "USER_INFO_CHANGE", 0);
            message["user"] = account.ToUser(account.Table != null ? account.Table.PositionOf(account) : -1);
            message["place"] = place;
            message["eventId"] = place == "LEVEL_CHANGE" ? LevelUpEvent(account) : 0;
            Send(account, message);
        }

        /// <summary>The daily bonus video adds this percent of the day's bonus.</summary>
        public const int DailyBonusAdPercent = 100;

        /// <summary>The video offered to a player below LostChipsAdThreshold chips pays
        /// LostChipsAdBonus, up to LostChipsAdLimit times.</summary>
        public const int LostChipsAdThreshold = 1000;
        public const int LostChipsAdBonus = 1000;
        public const int LostChipsAdLimit = 3;

        /// <summary>A level's reward is the level times this many chips.</summary>
        public const int ChipsPerLevel = 100;

        /// <summary>The after-win video is offered after each win, this many times a day.</summary>
        public const int AfterWinVideoLimit = 3;

        private long nextEventId = 1;

        /// <summary>A new level-up event, whose video may add to the level's reward once.</summary>
        private long LevelUpEvent(Account account)
        {
            long id = nextEventId++;
            account.LevelUpEvents[id] = account.Level;
            return id;
        }

        /// <summary>The lobby button's videos that the player watched today.</summary>
        public static int LobbyVideosToday(Account account)
        {
            return account.LobbyVideoWatched.Date == DateTime.UtcNow.Date ? account.LobbyVideos : 0;
        }

        /// <summary>
        /// The ad network's reward callback for a video watched to the end: the custom data the
        /// client gave the video (Base64 of its JSON: the web token, the reward's type and, after a
        /// win, the chips it adds or, at a level-up, its event) names the player and what the video
        /// pays. Returns whether it paid.
        /// </summary>
        public bool RewardVideo(string customData)
        {
            JsonObject data = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(customData))) as JsonObject;
            Account account = FindByToken(Str(data, "token"));
            if (account == null)
            {
                return false;
            }
            string type = Str(data, "type");
            long chips = 0;
            long gems = 0;
            int level;
            int step = LobbyVideosToday(account);
            if (type == "daily_bonus")
            {
                chips = account.DailyBonusTotal * DailyBonusAdPercent / 100;
            }
            else if (type == "lobby_after_lost_chips" && account.Chips < LostChipsAdThreshold && account.AdWatchCount < LostChipsAdLimit)
            {
                account.AdWatchCount++;
                chips = LostChipsAdBonus;
            }
            else if (type == "lobby_after_win" && AfterWinVideoPercent > 0 && account.AfterWinVideos < AfterWinVideoLimit)
            {
                account.AfterWinVideos++;
                chips = Long(data, "chips_bonus");
            }
            else if (type == "level_up" && account.LevelUpEvents.TryGetValue(Long(data, "event_id"), out level))
            {
                account.LevelUpEvents.Remove(Long(data, "event_id"));
                chips = (long)level * ChipsPerLevel * LevelUpVideoPercent / 100;
            }
            else if (type == "lobby_button" && step < LobbyVideoSteps.Count)
            {
                account.LobbyVideos = step + 1;
                account.LobbyVideoWatched = DateTime.UtcNow;
                gems = LobbyVideoSteps[step].Gems ? LobbyVideoSteps[step].Amount : 0;
                chips = LobbyVideoSteps[step].Gems ? 0 : LobbyVideoSteps[step].Amount;
            }
            if (chips == 0 && gems == 0)
            {
                return false;
            }
            account.Chips += chips;
            account.Gems += gems;
            SendUserInfo(account, type == "lobby_after_lost_chips" ? "REWARDED_AD_LOBBY_AFTER_LOST_CHIPS" : "REWARDED_AD");
            return true;
        }

        #endregion

        #region Connection

        public void Handle(Session session, JsonObject request)
        {
            int command = Int(request, "command");
            if (command == 8888)
            {
                JsonObject pong = new JsonObject();
                pong["command"] = 8888;
                session.Send(pong);
                return;
            }
            lock (Sync)
            {
                Log("socket <- " + request.ToJsonString());
                if (command == 1000)
                {
                    Login(session, request);
                    return;
                }
                Account account = session.Account;
                if (account == null || account.Session != session)
                {
                    session.Send(Message(command, "NOT_LOGGED_IN", 1));
                    return;
                }
                account.LastSeen = DateTime.UtcNow;
                try
                {
                    Dispatch(account, command, request);
                }
                catch (Exception e)
                {
                    Log("request " + command + " failed: " + e);
                    session.Send(Message(command, "ERROR", 1));
                }
            }
        }

        public void Disconnected(Session session)
        {
            lock (Sync)
            {
                Account account = session.Account;
                if (account == null || account.Session != session)
                {
                    return;
                }
                account.Session = null;
                account.LastSeen = DateTime.UtcNow;
                NotifyFriendsOfStatus(account);
            }
        }

        /// <summary>The key that a guest's socket login token hashes before its uid (GuestLoginRequest).</summary>
        public const string GuestTokenSecret = "GUEST_SECRET_KEY_PLACEHOLDER";

        private void Login(Session session, JsonObject request)
        {
            Account account = Find(Str(request, "uid"));
            string secret = Str(request, "secret");
            bool guestTokenWrong = account != null && account.IsGuest
                && !string.Equals(Str(request, "guestToken"), Md5(GuestTokenSecret + Str(request, "uid")), StringComparison.OrdinalIgnoreCase);
            if (account == null || account.IsBot || string.IsNullOrEmpty(secret) || secret != account.Hash || guestTokenWrong || account.BanCode > 0)
            {
                JsonObject refused = Message(1000, "LOGIN", account != null && account.BanCode > 0 ? account.BanCode : 1);
                session.Send(refused);
                return;
            }
            if (account.Session != null && account.Session != session)
            {
                account.Session.Send(Message(1990, "SECOND_CONNECTION", 0));
                account.Session.Account = null;
                account.Session.Close();
            }
            account.Session = session;
            session.Account = account;
            account.DeviceToken = Str(request, "deviceToken");

            JsonObject response = Message(1000, "LOGIN", 0);
            response["user"] = account.ToUser(-1);
            response["rooms"] = Objects(Rooms.Select(RoomJson));
            response["friends"] = Objects(FriendsOf(account).Select(f => f.ToFriend()));
            response["notInstalled"] = new JsonArray();
            JsonObject friendsData = new JsonObject();
            friendsData["onlineCount"] = FriendsOf(account).Count(f => f.Online);
            friendsData["uids"] = Array(account.Friends);
            response["friendsData"] = friendsData;
            response["timeBonusInterval"] = TimeBonusStageSeconds[TimeBonusStage(account)] * 1000;
            response["timeForNextEvent"] = SecondsToMidnight();
            response["isInGame"] = account.Table != null;
            response["isInTournament"] = account.Tournament != null && account.Tournament.Started;
            response["tournament"] = TournamentDetails();
            bool termsDue = account.AcceptedTermsVersion < TermsVersion;
            JsonObject legal = new JsonObject();
            legal["tosUpdated"] = termsDue;
            legal["ppUpdated"] = termsDue;
            legal["type"] = termsDue ? "MANDATORY" : "NONE";
            if (termsDue)
            {
                JsonObject text = new JsonObject();
                text["title"] = "TERMS";
                text["message"] = "Our Terms of Service and Privacy Policy have changed.";
                text["button"] = "ACCEPT";
                text["ppButton"] = "Privacy Policy";
                text["tosButton"] = "Terms of Service";
                legal["text"] = text;
            }
            response["legal"] = legal;
            response["userChests"] = ChestsJson(account);
            session.Send(response);
            account.NewInstall = false;
            NotifyFriendsOfStatus(account);
        }

        public JsonObject RoomJson(Room room)
        {
            JsonObject json = new JsonObject();
            json["users"] = Accounts.Values.Count(a => a.Online && !a.IsBot && a.RoomId == room.Id);
            json["roomId"] = room.Id;
            json["name"] = room.Name;
            json["maxBet"] = room.MaxBet;
            json["minBet"] = room.MinBet;
            json["minEntry"] = room.MinEntry;
            json["maxEntryMultiplier"] = 10;
            json["minLevelForMultiplier"] = 5;
            return json;
        }

        public static int SecondsToMidnight()
        {
            DateTime now = DateTime.UtcNow;
            return (int)(now.Date.AddDays(1) - now).TotalSeconds;
        }

        public List<Account> FriendsOf(Account account)
        {
            return account.Friends.Select(Find).Where(f => f != null).ToList();
        }

        private void NotifyFriendsOfStatus(Account account)
        {
            foreach (Account friend in FriendsOf(account))
            {
                JsonObject message = Message(3005, "FRIEND_STATUS_CHANGED", 0);
                message["userId"] = account.Uid.ToString();
                message["online"] = account.Online;
                message["isInTable"] = account.Table != null;
                message["isInTournament"] = account.Tournament != null && account.Tournament.Started;
                message["isOnFire"] = false;
                Send(friend, message);
            }
        }

        #endregion
    }
}
