// Stand-in of the game's HTTP backend (not the game's own code): the endpoints that the client's
// commands call, on loopback, each answered from the request and the in-memory state.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GinRummy.GameServer
{
    /// <summary>One HTTP request as the endpoints see it.</summary>
    public class HttpCall
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public string Host;
        public string Token;
        public string Body;
        public Account Account;

        public string Param(string name)
        {
            string value;
            if (Form.TryGetValue(name, out value))
            {
                return value;
            }
            return Query[name];
        }
    }

    public class HttpBackend
    {
        /// <summary>The secret the client hashes a guest's login with.</summary>
        public const string GuestLoginSecret = "GUEST_LOGIN_SECRET_PLACEHOLDER";

        /// <summary>The chips that a campaign or notification link gives.</summary>
        public const int EventLinkChips = 1000;

        private readonly World world;
        private HttpListener listener;
        private Thread thread;
        private volatile bool running;
        private readonly HashSet<string> creditedPurchases = new HashSet<string>();

        public HttpBackend(World world)
        {
            this.world = world;
        }

        public int Port { get; private set; }

        public void Start(int port)
        {
            for (int attempt = 0; ; attempt++)
            {
                int chosen = port != 0 ? port : FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
                listener.Prefixes.Add("http://localhost:" + chosen + "/");
                try
                {
                    listener.Start();
                    Port = chosen;
                    break;
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 10)
                    {
                        throw;
                    }
                }
            }
            running = true;
            thread = new Thread(Loop);
            thread.IsBackground = true;
            thread.Name = "GameServer HTTP";
            thread.Start();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Stop()
        {
            running = false;
            if (listener != null)
            {
                try
                {
                    listener.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private void Loop()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            string body;
            try
            {
                HttpCall call = Read(context.Request);
                lock (world.Sync)
                {
                    call.Account = world.FindByToken(call.Token) ?? (call.Param("device_id") != null ? world.FindByDevice(call.Param("device_id")) : null);
                    world.Log("http <- " + call.Method + " " + call.Path + " " + context.Request.Url.Query);
                    body = Answer(call, ref status).ToJsonString();
                    world.Log("http -> " + status + " " + body);
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = "{\"success\":false,\"error\":\"" + e.GetType().Name + "\"}";
                world.Log("http failed: " + e);
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private static HttpCall Read(HttpListenerRequest request)
        {
            HttpCall call = new HttpCall();
            call.Method = request.HttpMethod;
            call.Path = request.Url.AbsolutePath.Trim('/');
            call.Query = request.QueryString;
            call.Host = request.Url.Host;
            call.Token = request.Headers["token"];
            string bearer = request.Headers["Authorization"];
            if (call.Token == null && bearer != null && bearer.StartsWith("Bearer ", StringComparison.Ordinal))
            {
                // The tracking service's calls carry the wellezo token, which is the web token.
                call.Token = bearer.Substring(7);
            }
            else if (call.Token == null && bearer != null && bearer.StartsWith("token ", StringComparison.Ordinal))
            {
                // So do the PIN service's.
                call.Token = bearer.Substring(6);
            }
            if (request.HasEntityBody)
            {
                byte[] data;
                using (MemoryStream buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    data = buffer.ToArray();
                }
                string type = request.ContentType ?? "";
                call.Body = Encoding.UTF8.GetString(data);
                if (type.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
                {
                    return call;
                }
                if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                {
                    ReadMultipart(Encoding.UTF8.GetString(data), type, call.Form);
                }
                else
                {
                    NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(data));
                    foreach (string key in form.AllKeys.Where(k => k != null))
                    {
                        call.Form[key] = form[key];
                    }
                }
            }
            return call;
        }

        private static void ReadMultipart(string body, string contentType, Dictionary<string, string> form)
        {
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return;
            }
            string boundary = "--" + contentType.Substring(at + 9).Trim('"');
            foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0)
                {
                    continue;
                }
                string headers = part.Substring(0, split);
                int nameAt = headers.IndexOf("name=\"", StringComparison.Ordinal);
                if (nameAt < 0)
                {
                    continue;
                }
                int nameEnd = headers.IndexOf('"', nameAt + 6);
                string name = headers.Substring(nameAt + 6, nameEnd - nameAt - 6);
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    value = value.Substring(0, value.Length - 2);
                }
                form[name] = value;
            }
        }

        private static JsonObject Success(bool success)
        {
            JsonObject json = new JsonObject();
            json["success"] = success;
            return json;
        }

        private static JsonObject Failure(string error)
        {
            JsonObject json = Success(false);
            json["error"] = error;
            return json;
        }

        private JsonObject Answer(HttpCall call, ref int status)
        {
            string path = call.Path;
            if (path == "mobile/login")
            {
                return Login(call, ref status);
            }
            if (path == "ad/get/pre_login")
            {
                JsonObject json = new JsonObject();
                json["banned_user_ad"] = world.BannedUserVideo;
                json["force_update_ad"] = IsOutdated(call);
                return json;
            }
            if (path.StartsWith("payment/get_products/", StringComparison.Ordinal))
            {
                return Products();
            }
            if (path.StartsWith("payment/verify/", StringComparison.Ordinal))
            {
                return VerifyPayment(call);
            }
            if (path == "mobile/get_device_information_by_idfa" || path == "mobile/device_information/idfa")
            {
                JsonObject data = new JsonObject();
                data["device_id"] = call.Account != null ? call.Account.DeviceId : "";
                data["idfa"] = call.Param("idfa");
                JsonObject json = new JsonObject();
                json["data"] = data;
                return json;
            }
            if (path == "leaderboard")
            {
                return Leaderboard(call.Account);
            }
            string[] parts = path.Split('/');
            if (call.Method == "POST" && parts.Length == 5 && parts[0] == "apps" && parts[2] == "players" && parts[4] == "pin")
            {
                return Pin(call, parts[1], parts[3]);
            }
            Account account = call.Account;
            if (account == null)
            {
                status = 401;
                return Failure("unknown user");
            }
            switch (path)
            {
                case "ad/get": return VideoAds(account);
                case "feature/get_list": return LockedFeatures(account);
                case "feature/buy": return BuyFeature(account, call.Param("id"));
                case "feature/trigger":
                    StartTrial(account, call.Param("events"));
                    goto case "feature/get_user_features";
                case "feature/get_user_features":
                case "game_event/feature_purchase":
                case "game_event/wheel_of_fortune_end":
                    if (account.WheelGift != null)
                    {
                        account.Features.Add(account.WheelGift);
                        account.WheelGift = null;
                    }
                    goto case "game_event/purchase";
                case "game_event/level_up":
                case "game_event/purchase":
                    JsonObject wrapper = new JsonObject();
                    wrapper["features"] = Features(account);
                    return wrapper;
                case "mobile/popup/login":
                    JsonObject popup = new JsonObject();
                    JsonObject popupData = new JsonObject();
                    popupData["show_in_lobby"] = world.LobbyPopupUrl != null;
                    popupData["popup_url"] = world.LobbyPopupUrl;
                    popup["data"] = popupData;
                    return popup;
                case "dailybonus/collect": return DailyBonus(account);
                case "mobile/device_information":
                    account.DeviceToken = call.Param("device_token") ?? account.DeviceToken;
                    account.PushPlayerId = call.Param("onesignal_player_id") ?? account.PushPlayerId;
                    return Success(true);
                case "mobile_client_configuration/save":
                    if (call.Param("push_notification") != null)
                    {
                        account.PushNotifications = call.Param("push_notification") == "1";
                    }
                    return Success(true);
                case "mobile/get_device_information_by_google_id": return GoogleDevices(call.Param("google_id"));
                case "mobile/get_user_info_by_device_id": return UsersOfDevices(call.Param("ids"));
                case "mobile/device_information/google_id": return SaveGoogleDevice(call.Param("google_id"), call.Param("device_id"));
                case "mobile/get_device_information_by_game_center_id":
                    JsonObject devices = new JsonObject();
                    devices["data"] = new JsonArray();
                    return devices;
                case "mobile/device_information/game_center_id":
                    JsonObject saved = new JsonObject();
                    saved["success"] = "true";
                    return saved;
                case "offer/get": return SpecialOffers(account);
                case "offer/event_complete": return TriggerOffer(account, call.Param("offer_name"), call.Param("params"));
                case "offer/purchase": return OfferPurchased(account, call.Param("offer_name"));
                case "mobile/sent_chips_friends":
                    JsonObject unsendable = Success(true);
                    unsendable["data"] = World.Array(account.ChipsSentToday.Select(u => u.ToString()));
                    return unsendable;
                case "fb_request/send": return SendChips(account, call.Param("uids"), call.Param("request_id"));
                case "inbox/collect": return Collect(account, call.Param("ids"));
                case "feedback": return Feedback(call);
                case "event": return Event(account, call.Param("data"));
                case "track/batch": return Track(account, call.Body);
                case "push_notification/friends/get": return PushFriends(account);
                case "push_notification/friends/save":
                    account.PushFriends = new HashSet<long>(Ids(call.Param("uids")));
                    return Success(true);
            }
            status = 404;
            return Failure("unknown endpoint " + path);
        }

        private static IEnumerable<long> Ids(string list)
        {
            long id;
            return (list ?? "").Split(',').Where(s => long.TryParse(s.Trim(), out id)).Select(s => long.Parse(s.Trim()));
        }

        #region Login

        private JsonObject Login(HttpCall call, ref int status)
        {
            string deviceId = call.Param("device_id");
            string uid = call.Param("uid");
            string accessToken = call.Param("access_token");
            JsonObject json = new JsonObject();
            if (string.IsNullOrEmpty(deviceId) || string.IsNullOrEmpty(uid))
            {
                json["status"] = "error";
                json["message"] = "device_id and uid are required";
                return json;
            }
            if (world.CountryBlocked)
            {
                json["status"] = "blocked_country";
                json["message"] = "The game is not offered in this country.";
                return json;
            }
            Account account;
            if (!string.IsNullOrEmpty(accessToken))
            {
                account = world.FindByFacebook(uid) ?? world.CreateAccount(deviceId, uid);
            }
            else
            {
                string expected = World.Md5(GuestLoginSecret + uid + deviceId);
                if (!string.Equals(expected, call.Param("hash"), StringComparison.OrdinalIgnoreCase))
                {
                    status = 400;
                    json["status"] = "error";
                    json["message"] = "bad request: guest hash does not match";
                    return json;
                }
                account = world.FindByDevice(deviceId) ?? world.CreateAccount(deviceId, null);
            }
            account.Hash = World.NewSecret();
            account.WebToken = World.NewSecret();

            json["status"] = "ok";
            json["hash"] = account.Hash;
            json["message"] = "";
            json["web_token"] = account.WebToken;
            JsonObject server = new JsonObject();
            server["url"] = LoopbackHost(call.Host);
            server["port"] = world.SocketPort.ToString();
            JsonArray servers = new JsonArray();
            servers.Add(server);
            json["servers"] = servers;
            json["ab_test"] = new JsonArray();
            JsonObject user = new JsonObject();
            user["id"] = account.Uid.ToString();
            user["is_paid"] = false;
            user["new_install"] = account.NewInstall;
            JsonObject payment = new JsonObject();
            payment["is_paid"] = false;
            payment["total_coin_amount"] = 0;
            user["payment_info"] = payment;
            json["user"] = user;
            json["force_update"] = IsOutdated(call);
            json["new_version"] = false;
            json["features"] = Features(account);
            JsonObject gdpr = new JsonObject();
            gdpr["can_auth"] = true;
            gdpr["enabled"] = world.GdprEnabled;
            gdpr["current_status"] = world.GdprStatus;
            gdpr["popup_url"] = "";
            json["gdpr"] = gdpr;
            JsonObject wellezo = new JsonObject();
            wellezo["zid"] = Math.Abs(account.Uid);
            wellezo["ztoken"] = account.WebToken;
            wellezo["app_id"] = 1;
            wellezo["cs_site_url"] = "";
            wellezo["pin_generate_url"] = "http://" + LoopbackHost(call.Host) + ":" + Port + "/";
            wellezo["privacy_site_url"] = "";
            json["wellezo"] = wellezo;
            JsonObject config = new JsonObject();
            config["chips_coefficient_per_level"] = World.ChipsPerLevel;
            config["min_level_for_chest"] = 1;
            config["wellezo_iap_blacklist_request"] = false;
            config["min_bet_for_chest"] = 100;
            json["config"] = config;
            json["payload"] = "";
            return json;
        }

        /// <summary>The PIN service: the player's PIN, the current one again when the body asks
        /// for it (send_current_if_exists), else a new one; only with the player's web token.
        /// </summary>
        private JsonObject Pin(HttpCall call, string appId, string zid)
        {
            JsonObject json = new JsonObject();
            Account account = call.Account;
            if (account == null || Math.Abs(account.Uid).ToString() != zid)
            {
                JsonObject error = new JsonObject();
                error["code"] = 401;
                error["category"] = "auth";
                error["message"] = "the token is not this player's";
                json["status_code"] = 401;
                json["error_data"] = error;
                return json;
            }
            JsonNode body = string.IsNullOrEmpty(call.Body) ? null : JsonNode.Parse(call.Body);
            bool current = body != null && body["send_current_if_exists"] != null && (bool)body["send_current_if_exists"];
            if (account.Pin == null || !current)
            {
                account.Pin = world.Random.Next(100000, 1000000).ToString();
            }
            JsonObject data = new JsonObject();
            data["app_id"] = long.Parse(appId);
            data["pin"] = account.Pin;
            data["player_id"] = Math.Abs(account.Uid);
            json["status_code"] = 0;
            json["data"] = data;
            return json;
        }

        /// <summary>A client whose build number is below the world's minimum must update.</summary>
        private bool IsOutdated(HttpCall call)
        {
            int build;
            return int.TryParse(call.Param("version"), out build) && build < world.MinimumBuildNumber;
        }

        /// <summary>The host the client reached us by, when it is loopback; else loopback.</summary>
        private static string LoopbackHost(string host)
        {
            IPAddress address;
            if (host == "localhost" || (IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address)))
            {
                return host;
            }
            return IPAddress.Loopback.ToString();
        }

        /// <summary>A guest's link to a Google account: the device id is kept for the account.</summary>
        private JsonObject SaveGoogleDevice(string googleId, string deviceId)
        {
            JsonObject json = new JsonObject();
            if (string.IsNullOrEmpty(googleId) || string.IsNullOrEmpty(deviceId))
            {
                json["success"] = "false";
                json["error"] = "google_id and device_id are required";
                return json;
            }
            List<string> devices;
            if (!world.GoogleDevices.TryGetValue(googleId, out devices))
            {
                world.GoogleDevices[googleId] = devices = new List<string>();
            }
            if (!devices.Contains(deviceId))
            {
                devices.Add(deviceId);
            }
            json["success"] = "true";
            return json;
        }

        /// <summary>The device ids kept for a Google account.</summary>
        private JsonObject GoogleDevices(string googleId)
        {
            List<string> devices;
            world.GoogleDevices.TryGetValue(googleId ?? "", out devices);
            JsonObject json = new JsonObject();
            json["data"] = World.Objects((devices ?? new List<string>()).Select(d =>
            {
                JsonObject pair = new JsonObject();
                pair["device_id"] = d;
                pair["google_id"] = googleId;
                return pair;
            }));
            return json;
        }

        /// <summary>The guest accounts of the devices named (ids separated by commas).</summary>
        private JsonObject UsersOfDevices(string ids)
        {
            JsonArray users = new JsonArray();
            foreach (string id in (ids ?? "").Split(','))
            {
                Account account = world.FindByDevice(id);
                if (account != null)
                {
                    JsonObject user = new JsonObject();
                    user["device_id"] = id;
                    user["user"] = account.ToUser(-1);
                    users.Add(user);
                }
            }
            JsonObject json = new JsonObject();
            json["data"] = users;
            return json;
        }

        #endregion

        #region Features, ads, bonus

        private static JsonObject Feature(bool active)
        {
            JsonObject feature = new JsonObject();
            feature["active"] = active;
            feature["countdown"] = 0;
            return feature;
        }

        public static JsonObject Features(Account account)
        {
            JsonObject features = new JsonObject();
            JsonObject search = Feature(true);
            JsonObject searchRules = new JsonObject();
            searchRules["minimum_amount"] = 0;
            search["rules"] = searchRules;
            features["search_table"] = search;
            JsonObject privateTable = Feature(account.Features.Contains("private_table") || account.Level >= 5);
            JsonObject trial = new JsonObject();
            trial["active"] = false;
            trial["countdown"] = 0;
            trial["trial_time"] = 0;
            privateTable["trial"] = trial;
            JsonObject privateRules = new JsonObject();
            privateRules["minimum_level"] = 5;
            privateRules["minimum_package_amount"] = 0;
            privateTable["rules"] = privateRules;
            features["private_table"] = privateTable;
            JsonObject doubleCoins = Feature(false);
            doubleCoins["order"] = 0;
            JsonObject coinRules = new JsonObject();
            coinRules["min_level"] = 1;
            coinRules["max_level"] = 100;
            doubleCoins["rules"] = coinRules;
            features["double_coins"] = doubleCoins;
            JsonObject doubleBonus = Feature(false);
            doubleBonus["remaining_time"] = 0;
            features["double_daily_bonus"] = doubleBonus;
            features["chat"] = Feature(account.Features.Contains("chat") || account.Level >= 3);
            bool bought = account.Features.Contains("auto_card_sort");
            bool onTrial = !bought && account.AutoSortTrialEnds > DateTime.UtcNow;
            JsonObject autoSort = Feature(bought || onTrial);
            autoSort["countdown"] = onTrial ? (long)Math.Ceiling((account.AutoSortTrialEnds - DateTime.UtcNow).TotalSeconds) : 0;
            autoSort["is_trial"] = onTrial;
            // The client may offer a trial while the player has neither the feature nor a trial.
            autoSort["trigger"] = !bought && !onTrial && account.AutoSortTrials > 0;
            autoSort["trial_count"] = account.AutoSortTrials;
            features["auto_card_sort"] = autoSort;
            JsonObject sort = new JsonObject();
            sort["type"] = 0;
            features["card_sort"] = sort;
            JsonObject message = new JsonObject();
            message["active"] = true;
            features["private_message"] = message;
            return features;
        }

        /// <summary>How long an auto sort trial lasts.</summary>
        public const int AutoSortTrialSeconds = 3600;

        /// <summary>A trial that the client asks for (auto sort's): it starts when the player has
        /// neither the feature nor a running trial, and has trials left.</summary>
        private static void StartTrial(Account account, string name)
        {
            if (name == "auto_card_sort_trial" && !account.Features.Contains("auto_card_sort")
                && account.AutoSortTrialEnds <= DateTime.UtcNow && account.AutoSortTrials > 0)
            {
                account.AutoSortTrials--;
                account.AutoSortTrialEnds = DateTime.UtcNow.AddSeconds(AutoSortTrialSeconds);
            }
        }

        private static readonly string[] LockedFeatureNames = { "private_table", "chat", "auto_card_sort", "private_message" };

        private static JsonObject LockedFeatures(Account account)
        {
            JsonObject data = new JsonObject();
            foreach (string name in LockedFeatureNames)
            {
                JsonArray offers = new JsonArray();
                foreach (int days in new[] { 7, 30 })
                {
                    JsonObject offer = new JsonObject();
                    offer["gems"] = days == 7 ? 10 : 30;
                    offer["expire_time"] = days * 86400L;
                    offer["id"] = name + "_" + days;
                    offers.Add(offer);
                }
                data[name] = offers;
            }
            JsonObject json = new JsonObject();
            json["data"] = data;
            return json;
        }

        private JsonObject BuyFeature(Account account, string id)
        {
            string name = LockedFeatureNames.FirstOrDefault(n => id != null && id.StartsWith(n + "_", StringComparison.Ordinal));
            int days;
            JsonObject json = new JsonObject();
            if (name == null || !int.TryParse(id.Substring(name.Length + 1), out days) || (days != 7 && days != 30))
            {
                json["error"] = "unknown_feature";
                return json;
            }
            int gems = days == 7 ? 10 : 30;
            if (account.Features.Contains(name))
            {
                json["error"] = "ALREADY_TAKEN";
                return json;
            }
            if (account.Gems < gems)
            {
                json["error"] = "not_enough_gems";
                return json;
            }
            account.Gems -= gems;
            account.Features.Add(name);
            // The client's balance moves only on the user info push, as with every gem spend.
            world.SendUserInfo(account, "FEATURE_PURCHASE");
            JsonObject data = new JsonObject();
            data["feature_name"] = name;
            data["gems"] = gems;
            data["expire_time"] = days * 86400L;
            data["id"] = id;
            json["error"] = "";
            json["data"] = data;
            return json;
        }

        private JsonObject VideoAds(Account account)
        {
            JsonObject data = new JsonObject();
            JsonObject dailyBonus = new JsonObject();
            dailyBonus["show"] = true;
            dailyBonus["should_insist_ad"] = world.InsistDailyBonusVideo;
            dailyBonus["bonus_percent"] = World.DailyBonusAdPercent;
            data["daily_bonus"] = dailyBonus;
            JsonObject login = new JsonObject();
            login["show"] = world.LoginVideoGames > 0;
            login["first_show"] = world.LoginVideoGames > 0;
            login["cycle_count"] = world.LoginVideoGames;
            // 3: after any game, won or lost.
            login["trigger_type"] = world.LoginVideoGames > 0 ? 3 : 0;
            data["login"] = login;
            data["lobby_button"] = LobbyVideos(account);
            JsonObject afterWin = new JsonObject();
            afterWin["show"] = world.AfterWinVideoPercent > 0;
            afterWin["bonus_percent"] = world.AfterWinVideoPercent;
            afterWin["win_game_count"] = world.AfterWinVideoPercent > 0 ? 1 : 0;
            afterWin["max_watch_limit"] = world.AfterWinVideoPercent > 0 ? World.AfterWinVideoLimit : 0;
            afterWin["watch_count"] = account.AfterWinVideos;
            afterWin["max_bet"] = 0;
            data["lobby_after_win"] = afterWin;
            JsonObject lostChips = new JsonObject();
            lostChips["show"] = account.Chips < World.LostChipsAdThreshold;
            lostChips["max_watch_limit"] = World.LostChipsAdLimit;
            lostChips["watch_count"] = account.AdWatchCount;
            lostChips["threshold"] = World.LostChipsAdThreshold;
            lostChips["bonus"] = World.LostChipsAdBonus;
            data["lobby_after_lost_chips"] = lostChips;
            JsonObject levelUp = new JsonObject();
            levelUp["show"] = world.LevelUpVideoPercent > 0;
            levelUp["bonus_percent"] = world.LevelUpVideoPercent;
            data["level_up"] = levelUp;
            JsonObject json = new JsonObject();
            json["data"] = data;
            return json;
        }

        /// <summary>The lobby button's videos of the day: the step the player is on (from 1) and
        /// how long until it may be watched, until the day ends.</summary>
        private JsonObject LobbyVideos(Account account)
        {
            int watched = World.LobbyVideosToday(account);
            JsonObject button = new JsonObject();
            button["show"] = world.LobbyVideoSteps.Count > 0;
            button["is_completed"] = watched >= world.LobbyVideoSteps.Count;
            button["current_step"] = world.LobbyVideoSteps.Count > 0 ? watched + 1 : 0;
            DateTime since = watched > 0 ? account.LobbyVideoWatched : DateTime.UtcNow.Date;
            button["remaining_time_to_next_step"] = watched < world.LobbyVideoSteps.Count
                ? Math.Max(0, (long)(since.AddSeconds(world.LobbyVideoSteps[watched].Seconds) - DateTime.UtcNow).TotalSeconds) : 0;
            button["remaining_time_to_reset"] = World.SecondsToMidnight();
            button["total_duration"] = world.LobbyVideoSteps.Count > 0 ? 86400 : 0;
            JsonArray steps = new JsonArray();
            foreach (VideoStep step in world.LobbyVideoSteps)
            {
                JsonObject reward = new JsonObject();
                reward["type"] = step.Gems ? "gems" : "chips";
                reward["amount"] = step.Amount;
                JsonObject json = new JsonObject();
                json["duration"] = step.Seconds;
                json["reward"] = reward;
                steps.Add(json);
            }
            button["steps"] = steps;
            return button;
        }

        private JsonObject DailyBonus(Account account)
        {
            JsonObject json = new JsonObject();
            DateTime today = DateTime.UtcNow.Date;
            if (account.LastDailyBonus.Date == today)
            {
                return json;
            }
            account.DailyBonusSequence = account.LastDailyBonus.Date == today.AddDays(-1) ? Math.Min(account.DailyBonusSequence + 1, 5) : 1;
            account.LastDailyBonus = DateTime.UtcNow;
            uint levelBonus = (uint)(100 * account.Level);
            uint sequenceBonus = (uint)(500 * account.DailyBonusSequence);
            uint friendBonus = (uint)(100 * account.Friends.Count);
            uint total = levelBonus + sequenceBonus + friendBonus;
            account.Chips += total;
            account.DailyBonusTotal = total;
            JsonObject data = new JsonObject();
            data["level_bonus"] = levelBonus;
            data["sequence"] = account.DailyBonusSequence;
            data["sequence_bonus"] = sequenceBonus;
            data["total_bonus"] = total;
            data["user_level"] = (uint)account.Level;
            data["friend_count"] = (uint)account.Friends.Count;
            data["friend_count_bonus"] = friendBonus;
            data["extra_bonus"] = 0;
            data["double_bonus_remaining_time"] = 0;
            json["data"] = data;
            world.SendUserInfo(account, "DAILY_BONUS");
            return json;
        }

        #endregion

        #region Store and offers

        private static readonly long[] CoinPacks = { 10000, 50000, 150000, 500000 };
        private static readonly float[] PackPrices = { 0.99f, 4.99f, 9.99f, 19.99f };
        private static readonly long[] GemPacks = { 20, 100, 250 };

        private static JsonObject Product(int id, string storeId, float price, string title, long amount)
        {
            JsonObject product = new JsonObject();
            product["product_id"] = id;
            product["store_id"] = storeId;
            product["price"] = price;
            product["currency"] = "USD";
            product["title"] = title;
            product["old_title"] = "";
            product["virtual_amount"] = amount;
            product["discount"] = "";
            return product;
        }

        private static IEnumerable<JsonObject> CoinProducts()
        {
            return CoinPacks.Select((amount, i) => Product(i + 1, "coins_" + (i + 1), PackPrices[i], amount + " Chips", amount));
        }

        private static IEnumerable<JsonObject> GemProducts()
        {
            return GemPacks.Select((amount, i) => Product(101 + i, "gems_" + (i + 1), PackPrices[i], amount + " Gems", amount));
        }

        private static JsonObject Products()
        {
            JsonObject defaults = new JsonObject();
            defaults["coins"] = World.Objects(CoinProducts());
            defaults["gems"] = World.Objects(GemProducts());
            JsonObject doubleCoins = new JsonObject();
            doubleCoins["coins"] = new JsonArray();
            JsonObject products = new JsonObject();
            products["defaults"] = defaults;
            products["double_coins"] = doubleCoins;
            JsonObject json = new JsonObject();
            json["products"] = products;
            json["campaign"] = new JsonObject();
            return json;
        }

        /// <summary>
        /// A purchase is verified only when a test approved its transaction; every other one
        /// answers FAIL (unpaid).
        /// </summary>
        private JsonObject VerifyPayment(HttpCall call)
        {
            string transaction = call.Param("transaction_id") ?? call.Param("purchase_token") ?? call.Param("json") ?? "";
            JsonObject json = new JsonObject();
            if (!world.ApprovedPurchases.Contains(transaction))
            {
                json["status"] = 0;
                json["message"] = "purchase not verified";
                return json;
            }
            if (!creditedPurchases.Add(transaction))
            {
                json["status"] = 2;
                json["message"] = "already verified";
                return json;
            }
            Account account = call.Account ?? world.Find(call.Param("uid"));
            string payload = call.Param("payload") ?? "";
            JsonObject product = CoinProducts().Concat(GemProducts()).Concat(OfferProducts())
                .FirstOrDefault(p => payload.Contains((string)p["store_id"]));
            if (account != null && product != null)
            {
                long amount = (long)product["virtual_amount"];
                if (((string)product["store_id"]).StartsWith("gems_", StringComparison.Ordinal))
                {
                    account.Gems += amount;
                }
                else
                {
                    account.Chips += amount;
                }
            }
            json["status"] = 1;
            json["message"] = "verified";
            return json;
        }

        private IEnumerable<JsonObject> OfferProducts()
        {
            return world.Offers.Values.Select((o, i) => Product(201 + i, o.StoreId, o.Price, o.Chips + " Chips", o.Chips));
        }

        private static int Uses(Account account, SpecialOffer offer)
        {
            int uses;
            return account.OfferUses.TryGetValue(offer.Name, out uses) ? uses : 0;
        }

        private JsonObject ActiveOffer(Account account, SpecialOffer offer)
        {
            JsonObject product = new JsonObject();
            product["data"] = OfferProducts().First(p => (string)p["store_id"] == offer.StoreId);
            product["type"] = "coins";
            JsonObject active = new JsonObject();
            active["countdown"] = Math.Max(0, (int)(account.ActiveOffers[offer.Name] - DateTime.UtcNow).TotalSeconds);
            active["use_count"] = Uses(account, offer);
            active["product"] = product;
            return active;
        }

        /// <summary>The offers the player may still buy, those triggered for him and still
        /// running, and every product they sell.</summary>
        private JsonObject SpecialOffers(Account account)
        {
            JsonObject info = new JsonObject();
            JsonObject active = new JsonObject();
            foreach (SpecialOffer offer in world.Offers.Values.Where(o => Uses(account, o) < o.UseLimit))
            {
                JsonObject message = new JsonObject();
                message["header"] = offer.Header;
                message["description"] = offer.Description;
                message["button"] = offer.Button;
                JsonObject rules = new JsonObject();
                rules["session_limit"] = offer.SessionLimit;
                rules["use_limit"] = offer.UseLimit;
                rules["threshold"] = offer.Threshold;
                JsonObject json = new JsonObject();
                json["icon_url"] = "";
                json["popup_url"] = offer.PopupUrl;
                json["popup_name"] = offer.Name;
                json["message"] = message;
                json["rules"] = rules;
                info[offer.Name] = json;
                if (account.ActiveOffers.ContainsKey(offer.Name) && account.ActiveOffers[offer.Name] > DateTime.UtcNow)
                {
                    active[offer.Name] = ActiveOffer(account, offer);
                }
            }
            JsonObject data = new JsonObject();
            data["active_offers"] = active;
            data["offers_info"] = info;
            data["all_products"] = World.Objects(CoinProducts().Concat(GemProducts()).Concat(OfferProducts()));
            JsonObject response = new JsonObject();
            response["data"] = data;
            return response;
        }

        /// <summary>The client asks to start an offer: it runs for its countdown when the player
        /// may still buy it and has fewer chips than its threshold.</summary>
        private JsonObject TriggerOffer(Account account, string name, string parameters)
        {
            SpecialOffer offer;
            JsonObject given = JsonNode.Parse(string.IsNullOrEmpty(parameters) ? "{}" : parameters) as JsonObject;
            long chips = given != null && given["current_chips"] != null ? (long)given["current_chips"] : account.Chips;
            if (name == null || !world.Offers.TryGetValue(name, out offer) || Uses(account, offer) >= offer.UseLimit
                || (offer.Threshold > 0 && chips >= offer.Threshold))
            {
                return Success(false);
            }
            account.ActiveOffers[name] = DateTime.UtcNow.AddSeconds(offer.CountdownSeconds);
            JsonObject json = Success(true);
            json["data"] = ActiveOffer(account, offer);
            return json;
        }

        /// <summary>The client tells that the player bought the offer: it is used once and ends.
        /// The chips come with the verified payment.</summary>
        private JsonObject OfferPurchased(Account account, string name)
        {
            SpecialOffer offer;
            if (name == null || !world.Offers.TryGetValue(name, out offer))
            {
                return Failure("unknown offer");
            }
            account.OfferUses[name] = Uses(account, offer) + 1;
            account.ActiveOffers.Remove(name);
            return Success(true);
        }

        #endregion

        #region Social

        private JsonObject Leaderboard(Account account)
        {
            List<Account> players = world.Accounts.Values.Where(a => !a.IsBot).ToList();
            JsonObject daily = new JsonObject();
            daily["time"] = World.SecondsToMidnight();
            daily["user_list"] = World.Objects(players.Where(p => p.DailyWinnings > 0)
                .OrderByDescending(p => p.DailyWinnings).Take(25).Select(p => p.ToFriend()));
            JsonObject top = new JsonObject();
            top["user_list"] = World.Objects(players.OrderByDescending(p => p.Chips).Take(25).Select(p => p.ToFriend()));
            JsonObject json = new JsonObject();
            json["daily"] = daily;
            json["top25"] = top;
            return json;
        }

        private JsonObject SendChips(Account account, string uids, string requestId)
        {
            foreach (long uid in Ids(uids))
            {
                Account friend = world.Find(uid) ?? world.FindByFacebook(uid.ToString());
                if (friend == null || friend == account || !account.ChipsSentToday.Add(friend.Uid))
                {
                    continue;
                }
                JsonObject sender = new JsonObject();
                sender["uid"] = account.Uid.ToString();
                sender["name"] = account.Name;
                sender["level"] = account.Level.ToString();
                JsonObject extra = new JsonObject();
                extra["sender"] = sender;
                extra["facebook_request_id"] = requestId ?? "";
                world.AddInboxItem(friend, 1, account.Uid, 500, extra.ToJsonString());
            }
            return Success(true);
        }

        private JsonObject Collect(Account account, string ids)
        {
            JsonArray collected = new JsonArray();
            JsonArray expired = new JsonArray();
            JsonArray failed = new JsonArray();
            foreach (long id in Ids(ids))
            {
                InboxItem item = account.Inbox.FirstOrDefault(i => i.Id == id);
                JsonObject entry = new JsonObject();
                entry["id"] = (int)id;
                if (item == null)
                {
                    failed.Add(entry);
                    continue;
                }
                entry["uid"] = (uint)Math.Max(0, item.FromUid);
                entry["type"] = item.Type;
                entry["chips"] = item.Chips;
                entry["expire_date"] = item.Expires.ToString("yyyy-MM-dd HH:mm:ss");
                account.Inbox.Remove(item);
                if (item.Expires < DateTime.UtcNow)
                {
                    expired.Add(entry);
                    continue;
                }
                account.Chips += item.Chips;
                collected.Add(entry);
            }
            JsonObject data = new JsonObject();
            data["success"] = collected;
            data["fail"] = failed;
            data["expired"] = expired;
            data["limit_fail"] = new JsonArray();
            JsonObject json = Success(true);
            json["data"] = data;
            return json;
        }

        private JsonObject Feedback(HttpCall call)
        {
            world.Log("feedback from " + call.Param("uid") + ": " + call.Param("message"));
            world.Feedback.Add(new Dictionary<string, string>(call.Form));
            JsonObject json = new JsonObject();
            json["status"] = 200;
            json["message"] = Guid.NewGuid().ToString();
            return json;
        }

        private JsonObject Event(Account account, string data)
        {
            JsonObject json = new JsonObject();
            if (string.IsNullOrEmpty(data))
            {
                json["status"] = 0;
                json["error"] = "no data";
                return json;
            }
            // A link pays once for each player; the same link again answers SAME_LINK (4).
            bool first = account.UsedEventLinks.Add(data);
            json["status"] = first ? 1 : 4;
            json["chips"] = first ? EventLinkChips : 0;
            if (first)
            {
                account.Chips += EventLinkChips;
            }
            json["type"] = "notification_click_event";
            return json;
        }

        /// <summary>The tracking service's batch: a JSON array of {"type", "data"} calls.</summary>
        private JsonObject Track(Account account, string body)
        {
            JsonArray calls = JsonNode.Parse(body ?? "[]") as JsonArray;
            if (calls == null)
            {
                return Failure("a batch is a JSON array");
            }
            foreach (JsonNode call in calls)
            {
                account.Tracked.Add((JsonObject)call.DeepClone());
            }
            JsonObject json = Success(true);
            json["accepted"] = calls.Count;
            return json;
        }

        private JsonObject PushFriends(Account account)
        {
            JsonObject json = new JsonObject();
            json["data"] = World.Objects(world.FriendsOf(account).Select(f =>
            {
                JsonObject user = new JsonObject();
                user["uid"] = f.Uid;
                user["name"] = f.Name;
                user["chips"] = f.Chips;
                user["level"] = f.Level;
                user["selected"] = account.PushFriends.Contains(f.Uid);
                return user;
            }));
            return json;
        }

        #endregion
    }
}
