// Stand-in of the game's server (not the game's own code): the players it knows, kept in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GinRummy.GameServer
{
    public class Chest
    {
        public string Type;
        public int Level = 1;
        public bool Active;
        public DateTime ReadyAt;
        public long TotalSeconds;
        public bool FromTournament;

        public long RemainingSeconds(DateTime now)
        {
            if (!Active)
            {
                return TotalSeconds;
            }
            return Math.Max(0, (long)Math.Ceiling((ReadyAt - now).TotalSeconds));
        }
    }

    public class InboxItem
    {
        public int Id;
        public int Type;
        public long FromUid;
        public int Chips;
        public string ExtraParams = "{}";
        public DateTime Expires;
        public bool Seen;
    }

    /// <summary>A special offer that the server runs: its popup page, texts and rules, and the
    /// chips pack that it sells for a while once triggered.</summary>
    public class SpecialOffer
    {
        public string Name;
        public string PopupUrl;
        public string Header = "";
        public string Description = "";
        public string Button = "BUY";
        public int SessionLimit = 1;
        public int UseLimit = 1;
        /// <summary>Triggered only for a player with fewer chips (0: any).</summary>
        public long Threshold;
        public long Chips;
        public float Price = 0.99f;
        public int CountdownSeconds = 3600;

        public string StoreId { get { return "offer_" + Name; } }
    }

    public class Account
    {
        public long Uid;
        public string Name;
        public string DeviceId;
        public string FacebookId;
        public bool IsBot;
        public long Chips = 50000;
        public long Gems = 20;
        public int Level = 1;
        public long Exp;
        public int TotalExp;
        public long GameCount;
        public long WinCount;
        public long GinCount;
        public long RoundPlayed;
        public long RoundWin;
        public long Undercut;
        public long BiggestWin;
        public long DailyWinnings;
        public DateTime MemberSince = DateTime.UtcNow;
        public DateTime LastSeen = DateTime.UtcNow;
        public bool NewInstall = true;
        public bool ShowCrown;
        public bool ShowFlag;
        /// <summary>The country whose flag the player shows (null: none).</summary>
        public string Country;
        /// <summary>Games won in a row, and the streak that the last loss ended while it may be
        /// bought back (0: none).</summary>
        public int WinStreak;
        public int LostStreak;

        // Login
        /// <summary>A ban (the client counts codes of 90 and more as bans); 0: none.</summary>
        public int BanCode;
        public int AcceptedTermsVersion;
        public string Hash;
        public string WebToken;
        /// <summary>The player's PIN for the GDPR pages (null: none yet).</summary>
        public string Pin;
        public Session Session;

        // Where the player is
        public int RoomId = -1;
        public GameTable Table;

        // Social
        public HashSet<long> Friends = new HashSet<long>();
        public HashSet<long> FriendRequestsReceived = new HashSet<long>();
        public HashSet<long> PushFriends = new HashSet<long>();
        public List<InboxItem> Inbox = new List<InboxItem>();
        public HashSet<long> ChipsSentToday = new HashSet<long>();
        public int MessagesSentToday;

        // Goods
        public Chest[] Chests = new Chest[3];
        public Dictionary<int, int> Gifts = new Dictionary<int, int>();
        public HashSet<int> NewGifts = new HashSet<int>();
        public int GiftId;
        public DateTime GiftValidTill;
        public long GiftSender;
        public string GiftSenderName;
        public HashSet<string> Features = new HashSet<string>();
        /// <summary>Auto sort trials left to the player, and when the running one ends.</summary>
        public int AutoSortTrials = 3;
        public DateTime AutoSortTrialEnds;
        public DateTime LastDailyBonus = DateTime.MinValue;
        /// <summary>When the time bonus stage began (the account's start or the last claim); the
        /// stand-in counts the wait on the clock, where the client counts only time in games.</summary>
        public DateTime LastTimeBonus = DateTime.UtcNow;
        public int TimeBonusStage;
        public int DailyBonusSequence;
        /// <summary>The chips of the last daily bonus.</summary>
        public long DailyBonusTotal;
        public int AdWatchCount;
        public int AfterWinVideos;
        /// <summary>The lobby button's videos watched on the day of the last one, and when.</summary>
        public int LobbyVideos;
        public DateTime LobbyVideoWatched;
        /// <summary>Level-ups whose video may still add to the reward: event id, level reached.</summary>
        public Dictionary<long, int> LevelUpEvents = new Dictionary<long, int>();
        public bool SpinMade;
        /// <summary>The feature that the wheel's spin won, handed over at the wheel's end call.</summary>
        public string WheelGift;
        public bool PushNotifications = true;
        public string DeviceToken;
        public string PushPlayerId;
        public Tournament Tournament;
        public List<JsonObject> Tracked = new List<JsonObject>();
        public HashSet<string> UsedEventLinks = new HashSet<string>();
        /// <summary>Triggered offers by name, with when they end, and the offers bought.</summary>
        public Dictionary<string, DateTime> ActiveOffers = new Dictionary<string, DateTime>();
        public Dictionary<string, int> OfferUses = new Dictionary<string, int>();

        public bool IsGuest { get { return Uid < 0; } }
        public bool Online { get { return IsBot || Session != null; } }

        public string LevelGroup
        {
            get
            {
                string[] groups = { "Rookie", "Amateur", "Pro", "Hitman", "Master" };
                return groups[Math.Min(groups.Length - 1, (Level - 1) / 10)];
            }
        }

        /// <summary>The client's User as JsonUtility reads it.</summary>
        public JsonObject ToUser(int position)
        {
            JsonObject user = new JsonObject();
            user["uid"] = Uid;
            user["name"] = Name;
            user["email"] = "";
            user["locale"] = "en";
            user["userType"] = IsGuest ? "GUEST" : "FACEBOOK";
            user["chips"] = Chips;
            user["gems"] = Gems;
            user["level"] = Level;
            user["levelGroup"] = LevelGroup;
            user["exp"] = Exp;
            user["status"] = Online ? 1 : 0;
            user["totalExp"] = TotalExp;
            user["last_seen"] = new DateTimeOffset(LastSeen).ToUnixTimeMilliseconds();
            user["position"] = position;
            user["score"] = 0;
            JsonObject statistics = new JsonObject();
            statistics["roundPlayed"] = RoundPlayed;
            statistics["roundWin"] = RoundWin;
            statistics["undercut"] = Undercut;
            statistics["maxSafe"] = 0;
            statistics["totalSafe"] = 0;
            statistics["safeWinCount"] = 0;
            user["statistics"] = statistics;
            user["winCount"] = WinCount;
            user["ginCount"] = GinCount;
            user["gameCount"] = GameCount;
            user["biggestWin"] = BiggestWin;
            user["memberSince"] = (double)new DateTimeOffset(MemberSince).ToUnixTimeMilliseconds();
            user["isInPrivate"] = Table != null && Table.IsPrivate;
            JsonObject accessories = new JsonObject();
            accessories["crown"] = Level >= 10 ? "crown_" + (Level / 10) : "";
            accessories["showCrown"] = ShowCrown;
            accessories["flag"] = Country ?? "";
            accessories["showFlag"] = ShowFlag;
            accessories["lucky_vegas_count"] = 0;
            user["accessories"] = accessories;
            user["isOnFire"] = WinStreak >= 3;
            user["winLoseCount"] = WinStreak;
            user["giftId"] = GiftValidTill > DateTime.UtcNow ? GiftId : 0;
            user["giftValidTill"] = GiftValidTill > DateTime.UtcNow ? (long)(GiftValidTill - DateTime.UtcNow).TotalSeconds : 0;
            user["giftSenderName"] = GiftSenderName ?? "";
            user["giftSender"] = GiftSender;
            return user;
        }

        /// <summary>The client's Friend: a User with where the friend is.</summary>
        public JsonObject ToFriend()
        {
            JsonObject friend = ToUser(-1);
            friend["online"] = Online;
            friend["isInTable"] = Table != null;
            friend["isInTournament"] = Tournament != null && Tournament.Started;
            // The stand-in knows no Facebook friend lists: its friendships are all made in the game.
            friend["fType"] = 1;
            return friend;
        }

        public void AddExperience(int amount)
        {
            Exp += amount;
            TotalExp += amount;
            while (Exp >= ExpForNextLevel())
            {
                Exp -= ExpForNextLevel();
                Level++;
            }
        }

        public long ExpForNextLevel()
        {
            return 100 + 50 * (Level - 1);
        }
    }

    public class Tournament
    {
        public int UserTournamentId;
        public bool Started;
        public int Wins;
        public int Losses;
        public int BestRecord;
        public HashSet<int> ClaimedSteps = new HashSet<int>();
        public DateTime Created = DateTime.UtcNow;
    }
}
