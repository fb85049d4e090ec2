using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Queues every track call and posts the queue to the tracking service in batches of
    /// MaxBatchSize, every FlushIntervalSeconds while online and signed in, as soon as the sign-in
    /// sets a session, or at once through SendImmediately. A call is accepted (its task succeeds) as soon as it is queued. The queue
    /// is kept in a file, so calls left unsent are loaded again on the next start. A call is
    /// dropped when the queue is full, after MaxRetries failed sends, or after Dispose.
    /// </summary>
    public class BatchedTrackService : BatchedTrackServiceBase
    {
        public const string BatchPath = "track/batch";
        private const string StorageFileName = "wellezo_track_queue.json";
        private const int MaxQueueSize = 1000;
        private const int MaxBatchSize = 50;
        private const int MaxRetries = 3;
        private static readonly TimeSpan FlushInterval = TimeSpan.FromSeconds(30);

        private readonly ServiceClientBase client;
        private readonly NetStatusBase netStatus;
        private readonly IHeartBeat heartBeat;
        private readonly string storageFile;
        private readonly TrackCallFactoryBase factory = new TrackCallFactoryBase();
        private readonly List<QueuedCall> queue = new List<QueuedCall>();
        private DateTime nextFlush = DateTime.UtcNow + FlushInterval;
        private bool sending;
        private bool disposed;

        private class QueuedCall
        {
            public string type;
            public string data;
            public int retries;
        }

        public BatchedTrackService(ServiceClientBase client, NetStatusBase netStatus, IHeartBeat heartBeat, string storagePath)
        {
            this.client = client;
            this.netStatus = netStatus;
            this.heartBeat = heartBeat;
            storageFile = Path.Combine(storagePath, StorageFileName);
            Load();
            heartBeat.HeartBeat += OnHeartBeat;
            client.Ready += OnSessionSet;
        }

        public override void SendImmediately()
        {
            Send();
        }

        public override void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            heartBeat.HeartBeat -= OnHeartBeat;
            client.Ready -= OnSessionSet;
            Save();
        }

        private Task<Result> Enqueue(ITrackCall call)
        {
            if (disposed)
            {
                RaiseCallDropped(new TrackCallDroppedEventArgs(call, TrackCallDroppedCause.ServiceDisposed));
                return Task.FromResult(Result.Failure(new ErrorInfo(TrackCallDroppedCause.ServiceDisposed.ToString(), call.TrackType)));
            }
            if (queue.Count >= MaxQueueSize)
            {
                Drop(queue[0], TrackCallDroppedCause.QueueSizeExceeded);
                queue.RemoveAt(0);
            }
            queue.Add(new QueuedCall { type = call.TrackType, data = call.SerializeData() });
            Save();
            return Task.FromResult(Result.Success());
        }

        private List<bool> EnqueueAll(IEnumerable<ITrackCall> calls)
        {
            var results = new List<bool>();
            foreach (ITrackCall call in calls)
            {
                results.Add(Enqueue(call).Result.IsSuccessful);
            }
            return results;
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        private void OnSessionSet(object sender, EventArgs e)
        {
            Send();
        }

        private void OnHeartBeat()
        {
            if (DateTime.UtcNow >= nextFlush)
            {
                nextFlush = DateTime.UtcNow + FlushInterval;
                Send();
            }
        }

        /// <summary>
        /// Sends the oldest calls as one JSON array of {"type", "data"} objects. Nothing is sent
        /// while a batch is on its way, offline, or before a session is set.
        /// </summary>
        private void Send()
        {
            if (sending || disposed || queue.Count == 0 || !netStatus.IsOnline || !client.HasUserAuth)
            {
                return;
            }
            List<QueuedCall> batch = queue.GetRange(0, Math.Min(MaxBatchSize, queue.Count));
            List<ITrackCall> calls = batch.ConvertAll(c => (ITrackCall) new TrackCall(c.type, c.data));
            if (!RaiseBeforeSend(new CancelableTrackBatchEventArgs(calls)))
            {
                return;
            }

            var body = new List<Dictionary<string, object>>();
            foreach (QueuedCall call in batch)
            {
                body.Add(new Dictionary<string, object> { { "type", call.type }, { "data", JsonConvert.DeserializeObject(call.data) } });
            }
            sending = true;
            client.RequestString(BatchPath, WebMethod.Post, JsonConvert.SerializeObject(body)).Callback(task =>
            {
                sending = false;
                if (!task.IsFaulted && task.Result.IsSuccessful)
                {
                    queue.RemoveAll(batch.Contains);
                    Save();
                    RaiseAfterSent(new TrackBatchEventArgs(calls));
                    return;
                }
                foreach (QueuedCall call in batch)
                {
                    call.retries++;
                    if (call.retries >= MaxRetries)
                    {
                        queue.Remove(call);
                        Drop(call, TrackCallDroppedCause.MaxRetriesReached);
                    }
                }
                Save();
            });
        }

        private void Drop(QueuedCall call, TrackCallDroppedCause cause)
        {
            RaiseCallDropped(new TrackCallDroppedEventArgs(new TrackCall(call.type, call.data), cause));
        }

        private void Load()
        {
            if (!File.Exists(storageFile))
            {
                return;
            }
            List<QueuedCall> stored = JsonConvert.DeserializeObject<List<QueuedCall>>(File.ReadAllText(storageFile));
            if (stored == null)
            {
                return;
            }
            foreach (QueuedCall call in stored)
            {
                queue.Add(call);
                RaiseTrackCallLoaded(new TrackCallEventArgs(new TrackCall(call.type, call.data)));
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(storageFile));
            File.WriteAllText(storageFile, JsonConvert.SerializeObject(queue));
        }

        public override Task<Result> LogCount(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, System.DateTime? overrideFromTime = null)
        {
            return Enqueue(TrackCall.Create("count", "counter", counter, "value", value, "taxonomy", taxonomy, "attribute", attribute, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "overrideFromTime", overrideFromTime));
        }

        public override Task<Result> LogCountDetail(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("count_detail", "stringValues", stringValues, "numberValues", numberValues, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogPerf(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("perf", "metric", metric, "value", value, "taxonomy", taxonomy, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogLanguage(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("language", "language", language, "value1", value1, "value2", value2, "taxonomy", taxonomy, "isChanged", isChanged, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, string experimentName = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("num_friends", "metric", metric, "numFriends", numFriends, "experimentName", experimentName, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogAppFriend(AppFriendAction action, Taxonomy taxonomy, Zid[] friendZidList, int? friendGameId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("app_friend", "action", action, "taxonomy", taxonomy, "friendZidList", friendZidList, "friendGameId", friendGameId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogDemographic(int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("demographic", "age", age, "firstName", firstName, "lastName", lastName, "userName", userName, "gender", gender, "email", email, "locale", locale, "timezone", timezone, "ageMax", ageMax, "ageMin", ageMin, "birthdate", birthdate, "city", city, "state", state, "country", country, "zip", zip, "ip", ip, "ipCountry", ipCountry, "phone", phone, "pictureUrl", pictureUrl, "emailStatus", emailStatus, "education", education, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogAuth(string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("auth", "authFlow", authFlow, "authTime", authTime, "ip", ip, "ssoStatus", ssoStatus, "connectedSnUid", connectedSnUid, "connectedSnid", connectedSnid, "connectedZid", connectedZid, "sessionId", sessionId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogVisit(bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("visit", "isActive", isActive, "taxonomy", taxonomy, "channel", channel, "fromZid", fromZid, "fromSnid", fromSnid, "fromTs", fromTs, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogVisitSendKey(string sendKey, bool? isActive = null, string overrideAppId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("visit_send_key", "sendKey", sendKey, "isActive", isActive, "overrideAppId", overrideAppId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogSession(DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("session", "startTs", startTs, "endTs", endTs, "activeTime", activeTime, "taxonomy", taxonomy, "attribute1", attribute1, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null)
        {
            return Enqueue(TrackCall.Create("install", "channel", channel, "sendKey", sendKey, "taxonomy", taxonomy, "externalSendId", externalSendId));
        }

        public override Task<Result> LogInstallSendKey(string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("install_send_key", "sendKey", sendKey, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogPreInstall(Taxonomy taxonomy = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("pre_install", "taxonomy", taxonomy, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("preinstall_sendkey", "sendKey", sendKey, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogUninstall(DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("uninstall", "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null, DateTime? clientDeviceTs = null, Snid? overrideSnid = null, Zid? zid = null)
        {
            return Enqueue(TrackCall.Create("associate", "attribute", attribute, "value1", value1, "taxonomy", taxonomy, "value2", value2, "value3", value3, "value4", value4, "clientDeviceTs", clientDeviceTs, "overrideSnid", overrideSnid, "zid", zid));
        }

        public override Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("social_network_transition", "priorSnid", priorSnid, "priorZid", priorZid, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogMilestone(string milestone, string value, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("milestone", "milestone", milestone, "value", value, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogLevel(int level, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("level", "level", level, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy = null, int? externalSendId = null, ClientId? fromClientId = null, ClientId? toClientId = null, int? toGameId = null, Snid? toSnid = null, Zid? toZid = null)
        {
            return Task.FromResult(new SendKeyResult(NewKey()));
        }

        public override Task<SendKeyResult> RebuildSendKey(string sendKeyOld, string overrideChannel = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, bool? setNewSendTime = null, ClientId? overrideFromClientId = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, Zid? overrideToZid = null)
        {
            return Task.FromResult(new SendKeyResult(NewKey()));
        }

        public override Task<Result> LogMessageSendKey(string sendKey, string status, Zid[] toZidList = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("message_send_key", "sendKey", sendKey, "status", status, "toZidList", toZidList, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogMessage(Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null)
        {
            return Enqueue(TrackCall.Create("message", "toZidList", toZidList, "channel", channel, "sendKey", sendKey, "overrideKey1", overrideKey1, "overrideKey2", overrideKey2, "overrideKey3", overrideKey3, "overrideKey4", overrideKey4, "overrideKey5", overrideKey5, "overrideFromTime", overrideFromTime, "overrideExternalSendId", overrideExternalSendId, "overrideTaxonomy", overrideTaxonomy, "overrideToClientId", overrideToClientId, "overrideToGameId", overrideToGameId, "overrideToSnid", overrideToSnid, "status", status));
        }

        public override Task<Result> LogMessageClickSendKey(string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("message_click_send_key", "sendKey", sendKey, "clickType1", clickType1, "clickType2", clickType2, "clickType3", clickType3, "sendPrimarySnid", sendPrimarySnid, "sendPrimaryZid", sendPrimaryZid, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogMessageClick(string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("message_click", "sendKey", sendKey, "overrideChannel", overrideChannel, "overrideKey1", overrideKey1, "overrideKey2", overrideKey2, "overrideKey3", overrideKey3, "overrideKey4", overrideKey4, "overrideKey5", overrideKey5, "clickType1", clickType1, "clickType2", clickType2, "clickType3", clickType3, "overrideTaxonomy", overrideTaxonomy, "overrideExternalSendId", overrideExternalSendId, "overrideFromSnid", overrideFromSnid, "overrideFromZid", overrideFromZid, "sendPrimarySnid", sendPrimarySnid, "sendPrimaryZid", sendPrimaryZid, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogSocial(string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("social", "action", action, "targetZidList", targetZidList, "taxonomy", taxonomy, "actionObject", actionObject, "amount", amount, "attribute1", attribute1, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "targetClientId", targetClientId, "targetGameId", targetGameId, "targetSnid", targetSnid, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("goods_purchase", "goodsName", goodsName, "goodsType", goodsType, "goodsSubtype", goodsSubtype, "taxonomy", taxonomy, "amount1", amount1, "totalAmount", totalAmount, "currency1", currency1, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "value1", value1, "value2", value2, "value3", value3, "value4", value4, "paidAmount", paidAmount, "paidBalance", paidBalance, "freeAmount", freeAmount, "freeBalance", freeBalance, "sampleRate", sampleRate, "itemCode", itemCode, "imageUrl", imageUrl, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("goods_use", "goodsName", goodsName, "goodsType", goodsType, "goodsSubtype", goodsSubtype, "taxonomy", taxonomy, "amount1", amount1, "totalAmount", totalAmount, "currency1", currency1, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "value1", value1, "value2", value2, "value3", value3, "value4", value4, "paidAmount", paidAmount, "paidBalance", paidBalance, "freeAmount", freeAmount, "freeBalance", freeBalance, "sampleRate", sampleRate, "useType", useType, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogEconomy(int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("economy", "amount1", amount1, "currency1", currency1, "taxonomy", taxonomy, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "amount2", amount2, "amount3", amount3, "amount4", amount4, "totalAmount", totalAmount, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogPayment(int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("payment", "amount1", amount1, "currency1", currency1, "provider", provider, "transId", transId, "status", status, "kingdom", kingdom, "phylum", phylum, "amount2", amount2, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<Result> LogUserAgent(string userAgent, string browser = null, string version = null, string os = null, string locale = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(TrackCall.Create("user_agent", "userAgent", userAgent, "browser", browser, "version", version, "os", os, "locale", locale, "clientDeviceTs", clientDeviceTs));
        }

        public override Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId)
        {
            return Task.FromResult(new AnalyticsFlowResult(new ErrorInfo("NotAvailable", "The tracking service has no analytics flow for " + appId)));
        }

        public override Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId)
        {
            return Task.FromResult(new AnalyticsFlowResult(new ErrorInfo("NotAvailable", "The tracking service has no analytics flow for " + appId)));
        }

        public override Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls)
        {
            return Task.FromResult(new TrackMultiResult(EnqueueAll(trackCalls)));
        }

        public override Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> track)
        {
            return Task.FromResult(new TrackMultiResult(EnqueueAll(track)));
        }

        public override Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency)
        {
            return Task.FromResult(new DeferredTrackResult(NewKey()));
        }

        public override Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls)
        {
            EnqueueAll(trackCalls);
            return Task.FromResult(Result.Success());
        }

        public override TrackCallFactoryBase GetTrackCallFactory()
        {
            return factory;
        }

    }
}
