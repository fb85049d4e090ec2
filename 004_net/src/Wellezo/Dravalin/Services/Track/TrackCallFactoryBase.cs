/*
 * Builds every track call by handing TrackCall.Create the kind string and an alternating list of
 * JSON key names and argument values, so each factory method is a single call whose keys match its
 * parameter names. Create drops any pair whose value is null, turns Zid and Snuid into their raw
 * values and Zid arrays into value arrays, moves DateTime values to UTC and writes enums by name.
 * Non-nullable parameters such as int, DateTime and Zid therefore always appear in the JSON, while
 * nullable ones appear only when set. FromString instead wraps JSON that was already serialized.
 */
using System;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
    /// <summary>
    /// Makes the track calls of each kind, named after the kind (CreateCountTrack gives a "count"
    /// call) and carrying the given arguments; arguments left null are not sent.
    /// </summary>
    public class TrackCallFactoryBase : ITrackCallFactory
    {
        /// <summary>
        /// Parameters come as (source, type) but the constructor takes (type, source), so source
        /// becomes the stored JSON and type the kind; the text is kept unparsed and SerializeData
        /// returns it unchanged.
        /// </summary>
        public ITrackCall FromString(string source, string type)
        {
            return new TrackCall(type, source);
        }

        /// <summary>
        /// Example: CreateCountTrack("clicks", 3) gives kind "count" with data holding counter
        /// "clicks" and value 3, while the five null arguments leave no keys. A null counter is
        /// dropped too, as nothing here checks required arguments.
        /// </summary>
        public ITrackCall CreateCountTrack(string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null)
        {
            return TrackCall.Create("count", "counter", counter, "value", value, "taxonomy", taxonomy, "attribute", attribute, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "overrideFromTime", overrideFromTime);
        }

        /// <summary>
        /// Both arrays pass through unconverted and are written as JSON arrays; an empty array is
        /// not null, so it is sent as an empty array rather than left out.
        /// </summary>
        public ITrackCall CreateCountDetailTrack(string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("count_detail", "stringValues", stringValues, "numberValues", numberValues, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// metric is never null, so its key is always sent, whatever else is left null.
        /// </summary>
        public ITrackCall CreatePerfTrack(PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("perf", "metric", metric, "value", value, "taxonomy", taxonomy, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// The first pair looks doubled because the JSON key and the parameter are both named
        /// language.
        /// </summary>
        public ITrackCall CreateLanguageTrack(string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("language", "language", language, "value1", value1, "value2", value2, "taxonomy", taxonomy, "isChanged", isChanged, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// numFriends is a plain int, so a count of 0 is still sent as 0 rather than left out like
        /// a null.
        /// </summary>
        public ITrackCall CreateNumFriendsTrack(NumFriendsMetric metric, int numFriends, string experimentName = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("num_friends", "metric", metric, "numFriends", numFriends, "experimentName", experimentName, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Each Zid in friendZidList is replaced by its Value, so the JSON holds a plain array of
        /// ids; a null list leaves the key out even though the parameter has no default.
        /// </summary>
        public ITrackCall CreateAppFriendTrack(AppFriendAction action, Taxonomy taxonomy, Zid[] friendZidList, int? friendGameId = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("app_friend", "action", action, "taxonomy", taxonomy, "friendZidList", friendZidList, "friendGameId", friendGameId, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// age and gender are non-nullable and always sent, so an age of 0 is written as 0.
        /// birthdate and clientDeviceTs go through ToUniversalTime, so a local birthdate at
        /// midnight can show a different date in UTC. Empty strings are not null and are sent as
        /// empty strings.
        /// </summary>
        public ITrackCall CreateDemographicTrack(int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("demographic", "age", age, "firstName", firstName, "lastName", lastName, "userName", userName, "gender", gender, "email", email, "locale", locale, "timezone", timezone, "ageMax", ageMax, "ageMin", ageMin, "birthdate", birthdate, "city", city, "state", state, "country", country, "zip", zip, "ip", ip, "ipCountry", ipCountry, "phone", phone, "pictureUrl", pictureUrl, "emailStatus", emailStatus, "education", education, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// connectedSnUid and connectedZid are reduced to their Value when set, while connectedSnid
        /// passes through as it is; an unset nullable struct is dropped like any other null.
        /// </summary>
        public ITrackCall CreateAuthTrack(string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("auth", "authFlow", authFlow, "authTime", authTime, "ip", ip, "ssoStatus", ssoStatus, "connectedSnUid", connectedSnUid, "connectedSnid", connectedSnid, "connectedZid", connectedZid, "sessionId", sessionId, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// zid is a nullable Zid: when set it boxes as a Zid and is reduced to its Value just like
        /// the non-nullable ones.
        /// </summary>
        public ITrackCall CreateAssociateTrack(string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null, DateTime? clientDeviceTs = null, Snid? overrideSnid = null, Zid? zid = null)
        {
            return TrackCall.Create("associate", "attribute", attribute, "value1", value1, "taxonomy", taxonomy, "value2", value2, "value3", value3, "value4", value4, "clientDeviceTs", clientDeviceTs, "overrideSnid", overrideSnid, "zid", zid);
        }

        /// <summary>
        /// fromTs and clientDeviceTs are both shifted to UTC; fromZid becomes its raw value and
        /// fromSnid is written unchanged.
        /// </summary>
        public ITrackCall CreateVisitTrack(bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("visit", "isActive", isActive, "taxonomy", taxonomy, "channel", channel, "fromZid", fromZid, "fromSnid", fromSnid, "fromTs", fromTs, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// With every optional argument null the data holds only sendKey, or is an empty object if
        /// sendKey is null too.
        /// </summary>
        public ITrackCall CreateVisitSendKeyTrack(string sendKey, bool? isActive = null, string overrideAppId = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("visit_send_key", "sendKey", sendKey, "isActive", isActive, "overrideAppId", overrideAppId, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// startTs and endTs are non-nullable, so both are always sent in UTC; activeTime is typed
        /// DateTime? and is converted to UTC the same way when set.
        /// </summary>
        public ITrackCall CreateSessionTrack(DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("session", "startTs", startTs, "endTs", endTs, "activeTime", activeTime, "taxonomy", taxonomy, "attribute1", attribute1, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// This kind carries no clientDeviceTs; channel is the only argument without a default.
        /// </summary>
        public ITrackCall CreateInstallTrack(string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null)
        {
            return TrackCall.Create("install", "channel", channel, "sendKey", sendKey, "taxonomy", taxonomy, "externalSendId", externalSendId);
        }

        /// <summary>
        /// externalSendId has no default, so callers must pass it, but passing null still drops the
        /// key.
        /// </summary>
        public ITrackCall CreateInstallSendKeyTrack(string sendKey, int? externalSendId, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("install_send_key", "sendKey", sendKey, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// With both arguments null the data is "{}", since Create serializes an empty dictionary.
        /// </summary>
        public ITrackCall CreatePreInstallTrack(Taxonomy taxonomy = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("pre_install", "taxonomy", taxonomy, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Same arguments as CreateInstallSendKeyTrack; only the kind string differs.
        /// </summary>
        public ITrackCall CreatePreinstallSendkeyTrack(string sendKey, int? externalSendId, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("preinstall_sendkey", "sendKey", sendKey, "externalSendId", externalSendId, "clientDeviceTs", clientDeviceTs);
        }

        public ITrackCall CreateUninstallTrack(DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("uninstall", "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// targetZidList becomes a plain array of id values, targetClientId and targetSnid pass
        /// through unconverted, and sampleRate is written as a JSON number when set.
        /// </summary>
        public ITrackCall CreateSocialTrack(string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("social", "action", action, "targetZidList", targetZidList, "taxonomy", taxonomy, "actionObject", actionObject, "amount", amount, "attribute1", attribute1, "sampleByUser", sampleByUser, "sampleRate", sampleRate, "targetClientId", targetClientId, "targetGameId", targetGameId, "targetSnid", targetSnid, "clientDeviceTs", clientDeviceTs);
        }

        public ITrackCall CreateSocialNetworkTransitionTrack(Snid priorSnid, Zid priorZid, DateTime? clientDeviceTs = null)
        {
            // Both arguments are non-nullable, so every call carries priorSnid and priorZid, the
            // latter reduced to its Value.
            return TrackCall.Create("social_network_transition", "priorSnid", priorSnid, "priorZid", priorZid, "clientDeviceTs", clientDeviceTs);
        }

        public ITrackCall CreateMilestoneTrack(string milestone, string value, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("milestone", "milestone", milestone, "value", value, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Example: CreateLevelTrack(5) gives kind "level" with data {"level":5}; level 0 is still
        /// written, since an int is never null.
        /// </summary>
        public ITrackCall CreateLevelTrack(int level, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("level", "level", level, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// goodsType and goodsSubtype are non-nullable and always present; every double? left null
        /// is omitted instead of being written as 0.
        /// </summary>
        public ITrackCall CreateGoodsPurchaseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("goods_purchase", "goodsName", goodsName, "goodsType", goodsType, "goodsSubtype", goodsSubtype, "taxonomy", taxonomy, "amount1", amount1, "totalAmount", totalAmount, "currency1", currency1, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "value1", value1, "value2", value2, "value3", value3, "value4", value4, "paidAmount", paidAmount, "paidBalance", paidBalance, "freeAmount", freeAmount, "freeBalance", freeBalance, "sampleRate", sampleRate, "itemCode", itemCode, "imageUrl", imageUrl, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Differs from the purchase call only in its kind string and in carrying useType where the
        /// purchase call carries itemCode and imageUrl.
        /// </summary>
        public ITrackCall CreateGoodsUseTrack(string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("goods_use", "goodsName", goodsName, "goodsType", goodsType, "goodsSubtype", goodsSubtype, "taxonomy", taxonomy, "amount1", amount1, "totalAmount", totalAmount, "currency1", currency1, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "value1", value1, "value2", value2, "value3", value3, "value4", value4, "paidAmount", paidAmount, "paidBalance", paidBalance, "freeAmount", freeAmount, "freeBalance", freeBalance, "sampleRate", sampleRate, "useType", useType, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// amount1 is a required int and always sent, whereas amount2 through amount4 and
        /// totalAmount are sent only when given; no total is computed here.
        /// </summary>
        public ITrackCall CreateEconomyTrack(int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("economy", "amount1", amount1, "currency1", currency1, "taxonomy", taxonomy, "currency2", currency2, "currency3", currency3, "currency4", currency4, "currencyFlow", currencyFlow, "amount2", amount2, "amount3", amount3, "amount4", amount4, "totalAmount", totalAmount, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// provider is non-nullable, so every payment call names a provider; amount1 is also always
        /// present, while currency1 is dropped if null.
        /// </summary>
        public ITrackCall CreatePaymentTrack(int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("payment", "amount1", amount1, "currency1", currency1, "provider", provider, "transId", transId, "status", status, "kingdom", kingdom, "phylum", phylum, "amount2", amount2, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// All of these are plain strings sent as given; userAgent is not parsed into browser,
        /// version or os here.
        /// </summary>
        public ITrackCall CreateUserAgentTrack(string userAgent, string browser = null, string version = null, string os = null, string locale = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("user_agent", "userAgent", userAgent, "browser", browser, "version", version, "os", os, "locale", locale, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Carries no clientDeviceTs, so overrideFromTime is the only time and is shifted to UTC.
        /// toZidList becomes an array of id values, and the override arguments are sent only when
        /// set.
        /// </summary>
        public ITrackCall CreateMessageTrack(Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null)
        {
            return TrackCall.Create("message", "toZidList", toZidList, "channel", channel, "sendKey", sendKey, "overrideKey1", overrideKey1, "overrideKey2", overrideKey2, "overrideKey3", overrideKey3, "overrideKey4", overrideKey4, "overrideKey5", overrideKey5, "overrideFromTime", overrideFromTime, "overrideExternalSendId", overrideExternalSendId, "overrideTaxonomy", overrideTaxonomy, "overrideToClientId", overrideToClientId, "overrideToGameId", overrideToGameId, "overrideToSnid", overrideToSnid, "status", status);
        }

        /// <summary>
        /// sendPrimaryZid is reduced to its Value when set, while sendPrimarySnid is written
        /// unchanged.
        /// </summary>
        public ITrackCall CreateMessageClickSendKeyTrack(string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("message_click_send_key", "sendKey", sendKey, "clickType1", clickType1, "clickType2", clickType2, "clickType3", clickType3, "sendPrimarySnid", sendPrimarySnid, "sendPrimaryZid", sendPrimaryZid, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Every argument is optional, so a call with no arguments yields kind "message_click" with
        /// "{}" as data.
        /// </summary>
        public ITrackCall CreateMessageClickTrack(string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("message_click", "sendKey", sendKey, "overrideChannel", overrideChannel, "overrideKey1", overrideKey1, "overrideKey2", overrideKey2, "overrideKey3", overrideKey3, "overrideKey4", overrideKey4, "overrideKey5", overrideKey5, "clickType1", clickType1, "clickType2", clickType2, "clickType3", clickType3, "overrideTaxonomy", overrideTaxonomy, "overrideExternalSendId", overrideExternalSendId, "overrideFromSnid", overrideFromSnid, "overrideFromZid", overrideFromZid, "sendPrimarySnid", sendPrimarySnid, "sendPrimaryZid", sendPrimaryZid, "clientDeviceTs", clientDeviceTs);
        }

        /// <summary>
        /// Unlike CreateMessageTrack, toZidList is optional here and sendKey and status come first;
        /// a null list is left out.
        /// </summary>
        public ITrackCall CreateMessageSendKeyTrack(string sendKey, string status, Zid[] toZidList = null, DateTime? clientDeviceTs = null)
        {
            return TrackCall.Create("message_send_key", "sendKey", sendKey, "status", status, "toZidList", toZidList, "clientDeviceTs", clientDeviceTs);
        }
    }
}
