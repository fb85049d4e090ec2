/*
 * Every Log method builds a track call through the shared factory and passes it to Enqueue.
 * Enqueue appends a record holding the type and serialized data, then rewrites the whole list to a
 * JSON file. Send runs on a heartbeat timer, on the client's Ready event, or on SendImmediately.
 * It takes the front of the list, lets BeforeSend listeners cancel, posts the batch, and then
 * either removes those records or counts one retry on each of them. The queue, the sending flag
 * and the disposed flag are shared by all these paths. The send-key and deferred-track methods
 * create GUID keys locally and make no request.
 */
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
    /// MaxBatchSize, every FlushInterval while online and signed in, as soon as the sign-in sets a
    /// session, or at once through SendImmediately. A call is accepted (its task succeeds) as soon
    /// as it is queued. The queue is kept in a file, so calls left unsent are loaded again on the next start. A call is
    /// dropped when the queue is full, after MaxRetries failed sends, or after Dispose.
    /// </summary>
    public class BatchedTrackService : BatchedTrackServiceBase
    {
        /// <summary>
        /// The path is relative to the service address. With a base address ending in "/", the
        /// batch is posted to that base followed by track/batch.
        /// </summary>
        private const string BatchPath = "track/batch";
        private const string StorageFileName = "wellezo_track_queue.json";
        /// <summary>
        /// When the queue is full, the oldest record is evicted before the new one is added, so the
        /// queue never holds more than 1000 records.
        /// </summary>
        private const int MaxQueueSize = 1000;
        /// <summary>
        /// For example, 120 queued calls go out as batches of 50, 50 and 20 over three successful
        /// sends.
        /// </summary>
        private const int MaxBatchSize = 50;
        /// <summary>
        /// Retries are counted per record across failed sends. On the third failure the record is
        /// dropped, so each record is attempted at most three times.
        /// </summary>
        private const int MaxRetries = 3;
        /// <summary>
        /// This interval is only checked when a heartbeat arrives. The real gap between timed
        /// flushes is therefore at least 30 seconds and depends on how often heartbeats come.
        /// </summary>
        private static readonly TimeSpan FlushInterval = TimeSpan.FromSeconds(30);

        private readonly ServiceClientBase client;
        private readonly NetStatusBase netStatus;
        private readonly IHeartBeat heartBeat;
        private readonly string storageFile;
        /// <summary>
        /// GetTrackCallFactory returns this same instance, so callers build calls with the factory
        /// used internally.
        /// </summary>
        private readonly TrackCallFactoryBase factory = new TrackCallFactoryBase();
        /// <summary>
        /// Index 0 holds the oldest record. Records are shared by reference with any batch in
        /// flight, which is how removal and retry counting find them after the post.
        /// </summary>
        private readonly List<QueuedCall> queue = new List<QueuedCall>();
        /// <summary>
        /// The first timed flush happens no earlier than one interval after construction.
        /// </summary>
        private DateTime nextFlush = DateTime.UtcNow + FlushInterval;
        /// <summary>
        /// This flag is true while a post is in flight. It stops a second trigger from posting the
        /// same front records again before the first answer arrives.
        /// </summary>
        private bool sending;
        private bool disposed;

        /// <summary>
        /// This is the form saved to and loaded from the file. Json.NET writes the public fields as
        /// keys, so retry counts survive a restart.
        /// </summary>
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
            // Stored records are loaded before the heartbeat and Ready subscriptions, so the first
            // send already includes them.
            Load();
            heartBeat.HeartBeat += OnHeartBeat;
            client.Ready += OnSessionSet;
        }

        public override void SendImmediately()
        {
            // This call is still subject to every check in Send. Offline, signed out, or with a
            // batch in flight, it does nothing.
            Send();
        }

        public override void Dispose()
        {
            if (disposed)
            {
                return;
            }
            // Setting the flag makes later Enqueue calls fail with ServiceDisposed and Send return
            // early. A second Dispose call returns at the check above.
            disposed = true;
            heartBeat.HeartBeat -= OnHeartBeat;
            client.Ready -= OnSessionSet;
            // The final save writes every unsent record, so the next instance's Load picks them
            // up.
            Save();
        }

        private Task<Result> Enqueue(ITrackCall call)
        {
            if (disposed)
            {
                // The rejected call is reported through CallDropped. The returned failure carries
                // the cause as its code and the track type as its detail.
                RaiseCallDropped(new TrackCallDroppedEventArgs(call, TrackCallDroppedCause.ServiceDisposed));
                return Task.FromResult(Result.Failure(new ErrorInfo(TrackCallDroppedCause.ServiceDisposed.ToString(), call.TrackType)));
            }
            // For example, with 1000 records queued, the record at index 0 is reported as
            // QueueSizeExceeded and removed. The new call then becomes the 1000th record.
            if (queue.Count >= MaxQueueSize)
            {
                Drop(queue[0], TrackCallDroppedCause.QueueSizeExceeded);
                queue.RemoveAt(0);
            }
            // The data is serialized now so the record can be written to the file. Its retry count
            // starts at 0.
            queue.Add(new QueuedCall { type = call.TrackType, data = call.SerializeData() });
            // The file is rewritten after every enqueue, so it matches the in-memory queue.
            Save();
            // Success here means the call was queued, not that it was delivered.
            return Task.FromResult(Result.Success());
        }

        private List<bool> EnqueueAll(IEnumerable<ITrackCall> calls)
        {
            var results = new List<bool>();
            foreach (ITrackCall call in calls)
            {
                // Reading Result does not block, because Enqueue always returns a completed task.
                // The list holds one flag per call in input order, and a flag is false only after
                // Dispose.
                results.Add(Enqueue(call).Result.IsSuccessful);
            }
            return results;
        }

        private static string NewKey()
        {
            // The "N" format gives 32 lowercase hexadecimal digits with no hyphens.
            return Guid.NewGuid().ToString("N");
        }

        private void OnSessionSet(object sender, EventArgs e)
        {
            // A sign-in sends the queued records right away instead of waiting for the next timed
            // flush.
            Send();
        }

        private void OnHeartBeat()
        {
            // The schedule is reset before Send. If Send then skips, for example while offline,
            // the next timed attempt still waits a full interval.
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
            // If any check matches, nothing is sent and nothing is rescheduled. The next heartbeat
            // interval, Ready event or SendImmediately call tries again.
            if (sending || disposed || queue.Count == 0 || !netStatus.IsOnline || !client.HasUserAuth)
            {
                return;
            }
            // GetRange copies references to up to 50 front records. For example, with 7 queued the
            // batch holds all 7. The batch keeps these records even if the queue changes during
            // the post.
            List<QueuedCall> batch = queue.GetRange(0, Math.Min(MaxBatchSize, queue.Count));
            List<ITrackCall> calls = batch.ConvertAll(c => (ITrackCall) new TrackCall(c.type, c.data));
            // If a listener cancels, nothing is posted, no retry is counted, and the records stay
            // at the front of the queue.
            if (!RaiseBeforeSend(new CancelableTrackBatchEventArgs(calls)))
            {
                return;
            }

            var body = new List<Dictionary<string, object>>();
            foreach (QueuedCall call in batch)
            {
                // The stored data text is parsed back into a JSON value, so it is nested in the
                // body as JSON rather than as a quoted string, for example {"type":…,"data":{…}}.
                body.Add(new Dictionary<string, object> { { "type", call.type }, { "data", JsonConvert.DeserializeObject(call.data) } });
            }
            // The flag is set only after the cancel check and the body are done, so a cancelled or
            // skipped send never leaves it stuck.
            sending = true;
            client.RequestString(BatchPath, WebMethod.Post, JsonConvert.SerializeObject(body)).Callback(task =>
            {
                // The flag is cleared first, so the next trigger can start a new batch regardless
                // of the outcome below.
                sending = false;
                if (!task.IsFaulted && task.Result.IsSuccessful)
                {
                    // Records are removed by reference. Only batch records still in the queue are
                    // removed, and calls added during the post stay queued.
                    queue.RemoveAll(batch.Contains);
                    Save();
                    RaiseAfterSent(new TrackBatchEventArgs(calls));
                    return;
                }
                // A faulted task or a failed result counts one retry for each record in the batch.
                // For example, a record failing for the third time reaches 3 and is removed and
                // reported as MaxRetriesReached. The other records stay at the front for the next
                // send.
                foreach (QueuedCall call in batch)
                {
                    call.retries++;
                    if (call.retries >= MaxRetries)
                    {
                        queue.Remove(call);
                        Drop(call, TrackCallDroppedCause.MaxRetriesReached);
                    }
                }
                // Saving here stores the raised retry counts, so they still apply after a restart.
                Save();
            });
        }

        private void Drop(QueuedCall call, TrackCallDroppedCause cause)
        {
            // Listeners receive a TrackCall rebuilt from the stored type and serialized data.
            RaiseCallDropped(new TrackCallDroppedEventArgs(new TrackCall(call.type, call.data), cause));
        }

        private void Load()
        {
            // When there is no file, as on a first start, the queue stays empty.
            if (!File.Exists(storageFile))
            {
                return;
            }
            // File text of "null" deserializes to null and is handled below. An unreadable file or
            // invalid JSON throws here, out of the constructor.
            List<QueuedCall> stored = JsonConvert.DeserializeObject<List<QueuedCall>>(File.ReadAllText(storageFile));
            if (stored == null)
            {
                return;
            }
            // Records keep their stored order, oldest first, and their saved retry counts.
            // TrackCallLoaded is raised once per record.
            foreach (QueuedCall call in stored)
            {
                queue.Add(call);
                RaiseTrackCallLoaded(new TrackCallEventArgs(new TrackCall(call.type, call.data)));
            }
        }

        private void Save()
        {
            // CreateDirectory does nothing if the folder already exists. Calling it makes sure the
            // storage folder exists before the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(storageFile));
            // The whole file is replaced each time. An empty queue is written as "[]".
            File.WriteAllText(storageFile, JsonConvert.SerializeObject(queue));
        }

        public override Task<Result> LogCount(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, System.DateTime? overrideFromTime = null)
        {
            // This and every other Log method below build one call through the factory and pass it
            // to Enqueue. The returned task is already complete and follows Enqueue's rules.
            return Enqueue(factory.CreateCountTrack(counter, value, taxonomy, attribute, sampleByUser, sampleRate, overrideFromTime));
        }

        public override Task<Result> LogCountDetail(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateCountDetailTrack(stringValues, numberValues, sampleByUser, sampleRate, clientDeviceTs));
        }

        public override Task<Result> LogPerf(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreatePerfTrack(metric, value, taxonomy, sampleByUser, sampleRate, clientDeviceTs));
        }

        public override Task<Result> LogLanguage(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateLanguageTrack(language, value1, value2, taxonomy, isChanged, clientDeviceTs));
        }

        public override Task<Result> LogNumFriends(NumFriendsMetric metric, int numFriends, string experimentName = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateNumFriendsTrack(metric, numFriends, experimentName, clientDeviceTs));
        }

        public override Task<Result> LogAppFriend(AppFriendAction action, Taxonomy taxonomy, Zid[] friendZidList, int? friendGameId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateAppFriendTrack(action, taxonomy, friendZidList, friendGameId, clientDeviceTs));
        }

        public override Task<Result> LogDemographic(int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateDemographicTrack(age, firstName, lastName, userName, gender, email, locale, timezone, ageMax, ageMin, birthdate, city, state, country, zip, ip, ipCountry, phone, pictureUrl, emailStatus, education, clientDeviceTs));
        }

        /// <summary>
        /// The optional identifiers are handed to the factory unchanged. Like every other call,
        /// this one waits in the queue until the next successful batch.
        /// </summary>
        public override Task<Result> LogAuth(string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateAuthTrack(authFlow, authTime, ip, ssoStatus, connectedSnUid, connectedSnid, connectedZid, sessionId, clientDeviceTs));
        }

        public override Task<Result> LogVisit(bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateVisitTrack(isActive, taxonomy, channel, fromZid, fromSnid, fromTs, externalSendId, clientDeviceTs));
        }

        public override Task<Result> LogVisitSendKey(string sendKey, bool? isActive = null, string overrideAppId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateVisitSendKeyTrack(sendKey, isActive, overrideAppId, clientDeviceTs));
        }

        public override Task<Result> LogSession(DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateSessionTrack(startTs, endTs, activeTime, taxonomy, attribute1, clientDeviceTs));
        }

        public override Task<Result> LogInstall(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null)
        {
            return Enqueue(factory.CreateInstallTrack(channel, sendKey, taxonomy, externalSendId));
        }

        public override Task<Result> LogInstallSendKey(string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateInstallSendKeyTrack(sendKey, externalSendId, clientDeviceTs));
        }

        public override Task<Result> LogPreInstall(Taxonomy taxonomy = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreatePreInstallTrack(taxonomy, clientDeviceTs));
        }

        public override Task<Result> LogPreinstallSendkey(string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreatePreinstallSendkeyTrack(sendKey, externalSendId, clientDeviceTs));
        }

        public override Task<Result> LogUninstall(DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateUninstallTrack(clientDeviceTs));
        }

        public override Task<Result> LogAssociate(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null, DateTime? clientDeviceTs = null, Snid? overrideSnid = null, Zid? zid = null)
        {
            return Enqueue(factory.CreateAssociateTrack(attribute, value1, taxonomy, value2, value3, value4, clientDeviceTs, overrideSnid, zid));
        }

        public override Task<Result> LogSocialNetworkTransition(Snid priorSnid, Zid priorZid, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateSocialNetworkTransitionTrack(priorSnid, priorZid, clientDeviceTs));
        }

        public override Task<Result> LogMilestone(string milestone, string value, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateMilestoneTrack(milestone, value, clientDeviceTs));
        }

        public override Task<Result> LogLevel(int level, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateLevelTrack(level, clientDeviceTs));
        }

        public override Task<SendKeyResult> BuildSendKey(string channel, Taxonomy taxonomy = null, int? externalSendId = null, ClientId? fromClientId = null, ClientId? toClientId = null, int? toGameId = null, Snid? toSnid = null, Zid? toZid = null)
        {
            // The key is generated locally as a new GUID string, and no request is made to the
            // service.
            return Task.FromResult(new SendKeyResult(NewKey()));
        }

        public override Task<SendKeyResult> RebuildSendKey(string sendKeyOld, string overrideChannel = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, bool? setNewSendTime = null, ClientId? overrideFromClientId = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, Zid? overrideToZid = null)
        {
            // Each call returns a newly generated key, as BuildSendKey does, rather than a
            // modification of sendKeyOld.
            return Task.FromResult(new SendKeyResult(NewKey()));
        }

        public override Task<Result> LogMessageSendKey(string sendKey, string status, Zid[] toZidList = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateMessageSendKeyTrack(sendKey, status, toZidList, clientDeviceTs));
        }

        public override Task<Result> LogMessage(Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null)
        {
            return Enqueue(factory.CreateMessageTrack(toZidList, channel, sendKey, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, overrideFromTime, overrideExternalSendId, overrideTaxonomy, overrideToClientId, overrideToGameId, overrideToSnid, status));
        }

        public override Task<Result> LogMessageClickSendKey(string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateMessageClickSendKeyTrack(sendKey, clickType1, clickType2, clickType3, sendPrimarySnid, sendPrimaryZid, clientDeviceTs));
        }

        public override Task<Result> LogMessageClick(string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateMessageClickTrack(sendKey, overrideChannel, overrideKey1, overrideKey2, overrideKey3, overrideKey4, overrideKey5, clickType1, clickType2, clickType3, overrideTaxonomy, overrideExternalSendId, overrideFromSnid, overrideFromZid, sendPrimarySnid, sendPrimaryZid, clientDeviceTs));
        }

        public override Task<Result> LogSocial(string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateSocialTrack(action, targetZidList, taxonomy, actionObject, amount, attribute1, sampleByUser, sampleRate, targetClientId, targetGameId, targetSnid, clientDeviceTs));
        }

        public override Task<Result> LogGoodsPurchase(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateGoodsPurchaseTrack(goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, itemCode, imageUrl, clientDeviceTs));
        }

        public override Task<Result> LogGoodsUse(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateGoodsUseTrack(goodsName, goodsType, goodsSubtype, taxonomy, amount1, totalAmount, currency1, currency2, currency3, currency4, currencyFlow, value1, value2, value3, value4, paidAmount, paidBalance, freeAmount, freeBalance, sampleRate, useType, clientDeviceTs));
        }

        public override Task<Result> LogEconomy(int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateEconomyTrack(amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow, amount2, amount3, amount4, totalAmount, clientDeviceTs));
        }

        public override Task<Result> LogPayment(int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreatePaymentTrack(amount1, currency1, provider, transId, status, kingdom, phylum, amount2, clientDeviceTs));
        }

        public override Task<Result> LogUserAgent(string userAgent, string browser = null, string version = null, string os = null, string locale = null, DateTime? clientDeviceTs = null)
        {
            return Enqueue(factory.CreateUserAgentTrack(userAgent, browser, version, os, locale, clientDeviceTs));
        }

        public override Task<AnalyticsFlowResult> GetAnalyticsFlow(string appId)
        {
            // This completes at once with a failed result whose code is NotAvailable and whose
            // detail names the app id. No request is made.
            return Task.FromResult(new AnalyticsFlowResult(new ErrorInfo("NotAvailable", "The tracking service has no analytics flow for " + appId)));
        }

        public override Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow(string appId)
        {
            return Task.FromResult(new AnalyticsFlowResult(new ErrorInfo("NotAvailable", "The tracking service has no analytics flow for " + appId)));
        }

        public override Task<TrackMultiResult> LogMulti(IEnumerable<ITrackCall> trackCalls)
        {
            // The result wraps EnqueueAll's per-call flags. For example, three calls made before
            // Dispose give true, true, true.
            return Task.FromResult(new TrackMultiResult(EnqueueAll(trackCalls)));
        }

        public override Task<TrackMultiResult> LogMultiCount(IEnumerable<ITrackCall> track)
        {
            // This behaves the same as LogMulti: each call is queued on its own and reported by
            // one flag.
            return Task.FromResult(new TrackMultiResult(EnqueueAll(track)));
        }

        public override Task<DeferredTrackResult> InitDeferredTrack(int batchUpdateFrequency, int batchFlushFrequency)
        {
            // The batch key is a fresh GUID string. Deferred calls later join the same queue and
            // timer as all other calls.
            return Task.FromResult(new DeferredTrackResult(NewKey()));
        }

        public override Task<Result> SetDeferredTrack(string batchKey, IEnumerable<ITrackCall> trackCalls)
        {
            // These calls join the shared queue like any others. The returned result is a success
            // whatever the per-call outcomes are.
            EnqueueAll(trackCalls);
            return Task.FromResult(Result.Success());
        }

        public override TrackCallFactoryBase GetTrackCallFactory()
        {
            // This is the same factory the Log methods use, so calls built by callers serialize
            // the same way as the internal ones.
            return factory;
        }

    }
}
