using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;


namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Interface for a track service.
	/// </summary>
	[Obsolete("Use TrackServiceBase instead.")]
	public interface ITrackService
	{
		/// <summary>
		/// Asynchronously logs the count.
		/// </summary>
		/// <returns>The count.</returns>
		/// <param name="counter">Required. Name of counter</param>
		/// <param name="value">Optional. Value of counter</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="attribute">Optional. If this is a "test" event then attribute is the name of the test.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="overrideFromTime">Optional. Override the from time.</param>
		Task<Result> LogCount (string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

		/// <summary>
		/// Asynchronously logs the count detail.
		/// </summary>
		/// <returns>The count detail.</returns>
		/// <param name="stringValues">Optional. Countdetail is an alternative to count that supports higher cardinality logging. This allows passing a list of string values.</param>
		/// <param name="numberValues">Optional. Countdetail is an alternative to count that supports higher cardinality logging. This allows passing a list of number values.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="overrideFromTime">Optional. Override the from time.</param>
		Task<Result> LogCountDetail (string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

		/// <summary>
		/// Asynchronously logs the performance metric.
		/// </summary>
		/// <returns>The perf.</returns>
		/// <param name="metric">Required. The perf metric.</param>
		/// <param name="value">Optional. The value of the counter.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="overrideFromTime">Optional. Override the from time.</param>
		Task<Result> LogPerf (PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

		/// <summary>
		/// Asynchronously logs the language.
		/// </summary>
		/// <returns>The language.</returns>
		/// <param name="language">Required. The language.</param>
		/// <param name="value1">Optional. The counter value.</param>
		/// <param name="value2">Optional. An additional counter value.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="isChanged">Optional. Has the value of the language changed?</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogLanguage (string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Asynchronously logs the number of friends.
		/// </summary>
		/// <returns>The number of friends.</returns>
		/// <param name="metric">Required. The NumFriends metric.</param>
		/// <param name="numFriends">Required. For count events this is the count.</param>
		/// <param name="experimentName">Optional. For numfriends-nonfriendneighbor events this is the experimental name.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogNumFriends (NumFriendsMetric metric, int numFriends, string experimentName = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Asynchronously logs the application friend.
		/// </summary>
		/// <returns>The app friend.</returns>
		/// <param name="action">Required. The AppFriend enum action.</param>
		/// <param name="taxonomy">Required. The taxonomy.</param>
		/// <param name="friendZidList">Required. List of friend ZIDs.</param>
		/// <param name="friendGameId">Optional. The friend's game ID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		/// <exception cref="InvalidOperationException">Thrown when friendZidList is null or has a length of zero.</exception>
		Task<Result> LogAppFriend (AppFriendAction action, Taxonomy taxonomy, Zid[] friendZidList, int? friendGameId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Asynchronously logs the demographic data.
		/// </summary>
		/// <returns>The demographic.</returns>
		/// <param name="age">Required. The age of the user.</param>
		/// <param name="firstName">Required. The first name of the user.</param>
		/// <param name="lastName">Required. The last name of the user.</param>
		/// <param name="userName">Required. The username.</param>
		/// <param name="gender">Required. The gender.</param>
		/// <param name="email">Required. The email.</param>
		/// <param name="locale">Required. The locale.</param>
		/// <param name="timezone">Required. The timezone.</param>
		/// <param name="ageMax">Optional. The max age estimate.</param>
		/// <param name="ageMin">Optional. The min age estimate.</param>
		/// <param name="birthdate">Optional. The birthdate.</param>
		/// <param name="city">Optional. City.</param>
		/// <param name="state">Optional. State.</param>
		/// <param name="country">Optional. Country.</param>
		/// <param name="zip">Optional. Zip code.</param>
		/// <param name="ip">Optional. The IP address.</param>
		/// <param name="ipCountry">Optional. The IP address country.</param>
		/// <param name="phone">Optional. Phone number.</param>
		/// <param name="pictureUrl">Optional. The picture URL.</param>
		/// <param name="emailStatus">Optional. Email status.</param>
		/// <param name="education">Optional. Education string.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogDemographic (int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Asynchronously logs the authentication time for analytics.
		/// </summary>
		/// <returns>The auth.</returns>
		/// <param name="authFlow">Optional. The authentication flow.</param>
		/// <param name="authTime">Optional. The authentication time.</param>
		/// <param name="ip">Optional. The IP address string.</param>
		/// <param name="ssoStatus">Optional. The Single Sign-on status (is it enabled?).</param>
		/// <param name="connectedSnUid">Optional. The connection service network namespaced user ID.</param>
		/// <param name="connectedSnid">Optional. If a connected account, the connected account's Social Network ID.</param>
		/// <param name="connectedZid">Optional. If a connected account, the connected account's Z id.</param>
		/// <param name="sessionId">Optional. The game session id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogAuth (string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the visit event
		/// </summary>
		/// <returns>The visit.</returns>
		/// <param name="isActive">Optional. Is this an active visit or a passive visit?</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="channel">Optional. The event channel.</param>
		/// <param name="fromSnid">Optional. The source social network ID.</param>
		/// <param name="fromZid">Optional. The source ZID.</param>
		/// <param name="fromTs">Optional. The time when the user accessed the URL with the sendkey.</param>
		/// <param name="externalSendId">Optional. External send ID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogVisit (bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the send key for the visit event.
		/// </summary>
		/// <returns>The visit send key.</returns>
		/// <param name="sendKey">Required. The send key</param>
		/// <param name="isActive">Optional. Is this an active visit or a passive visit?</param>
		/// <param name="overrideAppId">Optional. The override ID for the application.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogVisitSendKey (string sendKey, bool? isActive = null, string overrideAppId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the multi call.
		/// </summary>
		/// <returns>The multi.</returns>
		/// <param name="trackCalls">Required. An IEnumerable of ITrackCall items.</param>
		Task<TrackMultiResult> LogMulti (IEnumerable<ITrackCall> trackCalls);

		/// <summary>
		/// Logs the multi count call.
		/// </summary>
		/// <returns>The multi count.</returns>
		/// <param name="track">Required. An IEnumerable of CountTrack items.</param>
		Task<TrackMultiResult> LogMultiCount (IEnumerable<ITrackCall> track);

		/// <summary>
		/// Logs a session event
		/// </summary>
		/// <returns>The session.</returns>
		/// <param name="startTs">Required. The session start time.</param>
		/// <param name="endTs">Required. The session end time.</param>
		/// <param name="activeTime">Optional. The session active time.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="attribute1">Optional. A generic attribute.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogSession (DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs an install event. 
		/// </summary>
		/// <returns>The install.</returns>
		/// <param name="channel">Required. The channel.</param>
		/// <param name="sendKey">Optional. The send key for the message this install responds to</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="externalSendId">Optional. External send ID for the message this install responds to.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogInstall (string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs an install track event by send-key (deferred install track).
		/// </summary>
		/// <returns>The install send key.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="externalSendId">Optional. External send id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogInstallSendKey (string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs a pre install event.
		/// </summary>
		/// <returns>The pre install.</returns>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogPreInstall (Taxonomy taxonomy = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs an preinstall event by send-key.
		/// </summary>
		/// <returns>The preinstall sendkey.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="externalSendId">Optional. The external send id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogPreinstallSendkey (string sendKey, int? externalSendId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the uninstall event
		/// </summary>
		/// <returns>The uninstall.</returns>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogUninstall (DateTime? clientDeviceTs = null);

		/// <summary>
		/// Associates a ZID to a Social Network ID (SNID).
		/// </summary>
		/// <returns>The associate. Expected result true/false.</returns>
		/// <param name="attribute">Required. The attribute.</param>
		/// <param name="value1">Required. The value.</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="value2">Optional. An alternative place to store a long value.</param>
		/// <param name="value3">Optional. An alternative place to store a long value.</param>
		/// <param name="value4">Optional. An alternative place to store a string value.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		/// <param name="overrideSnid">Optional. Override the Snid.</param>
		/// <param name="zid">Optional. Override the Zid.</param>
		Task<Result> LogAssociate (string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null, DateTime? clientDeviceTs = null, Snid? overrideSnid = null, Zid? zid = null);

		/// <summary>
		/// Logs the social network transition information.
		/// </summary>
		/// <returns>The social network transition.</returns>
		/// <param name="priorSnid">Required. The prior SNID.</param>
		/// <param name="priorZid">Required. The prior ZID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogSocialNetworkTransition (Snid priorSnid, Zid priorZid, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs a milestone event.
		/// </summary>
		/// <returns>The milestone.</returns>
		/// <param name="milestone">Required. The milestone.</param>
		/// <param name="value">Required. The milestone value.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogMilestone (string milestone, string value, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs a level event.
		/// </summary>
		/// <returns>The level.</returns>
		/// <param name="level">Required. The level number.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogLevel (int level, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the goods purchase.
		/// </summary>
		/// <returns>The goods purchase.</returns>
		/// <param name="goodsName">Required. The goods name.</param>
		/// <param name="goodsType">Required. The goods type.</param>
		/// <param name="goodsSubtype">Required. The goods subtype. See also <see cref="GoodsSubtypeExtensions"/>.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="amount1">Optional. The goods purchase amount.</param>
		/// <param name="totalAmount">Optional. The total amount: The server will attempt to determine the total amount purchased using the itemSpec. In the event the amount cannot deterministically be determined by the server's 
		/// configuration of the itemSpec then the amount parameter may be passed to assist the server with correctly determining the amount The amount parameter will be discarded for the out come if the server is 
		/// able to deterministically figure out the amount on its own using the itemSpec. The server will always be the source of truth for the above client logging banned countable purchase amount.</param>
		/// <param name="currency1">Optional. The currency of this event. RM is SC, RL is RC</param>
		/// <param name="currency2">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency3">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency4">Optional. Another currency that is associated with this event.</param>
		/// <param name="currencyFlow">Optional. The direction of the currency, "plus", "minus", "buy", "sell".</param>
		/// <param name="value1">Optional. A value associated with this event.</param>
		/// <param name="value2">Optional. Another value associated with this event.</param>
		/// <param name="value3">Optional. Another value associated with this event.</param>
		/// <param name="value4">Optional. Another value associated with this event.</param>
		/// <param name="paidAmount">Optional. The amount of the currency that was bought that the user had prior to this event.</param>
		/// <param name="paidBalance">Optional. The balance of the bought currency after this event.</param>
		/// <param name="freeAmount">Optional. The amount of the currency that was free (earned) that the user had prior to this event.</param>
		/// <param name="freeBalance">Optional. The balance of the free (earned) currency after this event.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="itemCode">Optional. The itemSpec defining this goods purchase - this is set at the server and should not be overridden.</param>
		/// <param name="imageUrl">Optional. The image URL.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogGoodsPurchase (string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the goods use.
		/// </summary>
		/// <returns>The goods use.</returns>
		/// <param name="goodsName">Required. The goods name.</param>
		/// <param name="goodsType">Required. The goods type.</param>
		/// <param name="goodsSubtype">Required. The goods subtype. See also <see cref="GoodsSubtypeExtensions"/>.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="amount1">Optional. The goods use amount.</param>
		/// <param name="totalAmount">Optional. The total amount.</param>
		/// <param name="currency1">Optional. The currency of this event. RM is SC, RL is RC</param>
		/// <param name="currency2">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency3">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency4">Optional. Another currency that is associated with this event.</param>
		/// <param name="currencyFlow">Optional. The direction of the currency, "plus", "minus", "buy", "sell".</param>
		/// <param name="value1">Optional. A value associated with this event.</param>
		/// <param name="value2">Optional. Another value associated with this event.</param>
		/// <param name="value3">Optional. Another value associated with this event.</param>
		/// <param name="value4">Optional. Another value associated with this event.</param>
		/// <param name="paidAmount">Optional. The amount of the currency that was bought that the user had prior to this event.</param>
		/// <param name="paidBalance">Optional. The balance of the bought currency after this event.</param>
		/// <param name="freeAmount">Optional. The amount of the currency that was free (earned) that the user had prior to this event.</param>
		/// <param name="freeBalance">Optional. The balance of the free (earned) currency after this event.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="useType">Optional. The usage type.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogGoodsUse (string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the economy event.
		/// </summary>
		/// <returns>The economy.</returns>
		/// <param name="amount1">Required. The economy amount.</param>
		/// <param name="currency1">Required. The currency.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="currency2">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency3">Optional. Another currency that is associated with this event.</param>
		/// <param name="currency4">Optional. Another currency that is associated with this event.</param>
		/// <param name="currencyFlow">Optional. The direction of the currency, "plus", "minus".</param>
		/// <param name="amount2">Optional. The amount of a second currency associated with this event.</param>
		/// <param name="amount3">Optional. The amount of a third currency associated with this event.</param>
		/// <param name="amount4">Optional. The amount of a fourth currency associated with this event.</param>
		/// <param name="totalAmount">Optional. Specifies the total amount of the transaction. e.g.: For a castle cleaning event, this parameter could be used to specify the total amount of RM transacted.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogEconomy (int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs a payment event.
		/// </summary>
		/// <returns>The payment.</returns>
		/// <param name="amount1">Required. The amount.</param>
		/// <param name="currency1">Required. The currency.</param>
		/// <param name="provider">Required. The currency provider type.</param>
		/// <param name="transId">Optional. The provider transaction ID. For the rules to convert ISO 4217 currency codes to a four letter alpha code between 5 (5 included) and 8 see this mapping: Payment Currency.</param>
		/// <param name="status">Optional. The status SUCCEEDED, PENDING, FAILED. SUCCEEDED is required for payment performance events to be generated.</param>
		/// <param name="kingdom">Optional. The taxonomy kingdom OR 'payment'.</param>
		/// <param name="phylum">Optional. The taxonomy phylum OR the payment feature.</param>
		/// <param name="amount2">Optional. The amount of coins (countable) received from the purchase. If possible this should be determined at the server. Leave this null if it is not present. 
		/// For table details on this field's semantics see this mapping: Payment Amount2.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogPayment (int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs a user agent event.
		/// </summary>
		/// <returns>The user agent.</returns>
		/// <param name="userAgent">Required. The user-agent</param>
		/// <param name="browser">Optional. The browser.</param>
		/// <param name="version">Optional. The version.</param>
		/// <param name="os">Optional. The OS.</param>
		/// <param name="locale">Optional. The locale.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogUserAgent (string userAgent, string browser = null, string version = null, string os = null, string locale = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Gets the analytics flow.
		/// </summary>
		/// <returns>The analytics flow.</returns>
		/// <param name="appId">Required. The application ID</param>
		Task<AnalyticsFlowResult> GetAnalyticsFlow (string appId);

		/// <summary>
		/// Gets the analytics flow, including the sandbox analytics flow.
		/// </summary>
		/// <returns>The sandbox and analytics flow.</returns>
		/// <param name="appId">Required. The application ID</param>
		Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow (string appId);

		/// <summary>
		/// Builds a send key for external interaction.
		/// </summary>
		/// <returns>The send key result.</returns>
		/// <param name="channel">Required. The channel.</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="externalSendId">Optional. External send ID.</param>
		/// <param name="fromClientId">Optional. The from ClientId.</param>
		/// <param name="toClientId">Optional. The to ClientId.</param>
		/// <param name="toGameId">Optional. The to GameId.</param>
		/// <param name="toSnid">Optional. The to Snid.</param>
		/// <param name="toZid">Optional. The to Zid.</param>
		Task<SendKeyResult> BuildSendKey (string channel, Taxonomy taxonomy = null, int? externalSendId = null, ClientId? fromClientId = null, ClientId? toClientId = null, int? toGameId = null, Snid? toSnid = null, Zid? toZid = null);

		/// <summary>
		/// Rebuilds the send key with new information provided.
		/// </summary>
		/// <returns>The send key result.</returns>
		/// <param name="sendKeyOld">Required. The old send key.</param>
		/// <param name="overrideChannel">Optional. The override channel.</param>
		/// <param name="overrideTaxonomy">Optional. Override taxonomy information about this event.</param>
		/// <param name="overrideExternalSendId">Optional. Override external send ID.</param>
		/// <param name="overrideKey1">Optional. Override Key1.</param>
		/// <param name="overrideKey2">Optional. Override Key2.</param>
		/// <param name="overrideKey3">Optional. Override Key3.</param>
		/// <param name="overrideKey4">Optional. Override Key4.</param>
		/// <param name="overrideKey5">Optional. Override Key5.</param>
		/// <param name="setNewSendTime">Optional. Override the new send time.</param>
		/// <param name="overrideFromClientId">Optional. Override the from ClientId.</param>
		/// <param name="overrideToClientId">Optional. Override the to ClientId.</param>
		/// <param name="overrideToGameId">Optional. Override the to GameId.</param>
		/// <param name="overrideToSnid">Optional. Override the to Snid.</param>
		/// <param name="overrideToZid">Optional. Override the to Zid.</param>
		Task<SendKeyResult> RebuildSendKey (string sendKeyOld, string overrideChannel = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, bool? setNewSendTime = null, ClientId? overrideFromClientId = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, Zid? overrideToZid = null);

		/// <summary>
		/// Logs the message send.
		/// </summary>
		/// <returns>The message result.</returns>
		/// <param name="toZidList">Required. Targeted ZIDs.</param>
		/// <param name="channel">Required. Marketing channel for the send event.</param>
		/// <param name="sendKey">Optional. Unique identifier for the message.</param>
		/// <param name="overrideKey1">Optional. Override Key1.</param>
		/// <param name="overrideKey2">Optional. Override Key2.</param>
		/// <param name="overrideKey3">Optional. Override Key3.</param>
		/// <param name="overrideKey4">Optional. Override Key4.</param>
		/// <param name="overrideKey5">Optional. Override Key5.</param>
		/// <param name="overrideFromTime">Optional. Override the time the user sent the message.</param>
		/// <param name="overrideExternalSendId">Optional. Override the external send ID.</param>
		/// <param name="overrideTaxonomy">Optional. Override taxonomy information about this event.</param>
		/// <param name="overrideToClientId">Optional. When true, overrides the toClientId value in the send key.</param>
		/// <param name="overrideToGameId">Optional. When true, overrides the toGameId value in the send key.</param>
		/// <param name="overrideToSnid">Optional. When true, overrides the toSnid value in the send key.</param>
		/// <param name="status">Optional. The message's status.</param>
		Task<Result> LogMessage (Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null);

		/// <summary>
		/// Logs the message send key.
		/// </summary>
		/// <returns>The message send key.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="clickType1">Optional. The click type 1</param>
		/// <param name="clickType2">Optional. The click type 2</param>
		/// <param name="clickType3">Optional. The click type 3</param>
		/// <param name="sendPrimarySnid">Optional. The SNID that sender would know the recipient by.</param>
		/// <param name="sendPrimaryZid">Optional. The ZID that sender would know the recipient by.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogMessageClickSendKey (string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the message click information.
		/// </summary>
		/// <returns>The message click.</returns>
		/// <param name="sendKey">Optional. The send key.</param>
		/// <param name="overrideChannel">Optional. The override channel.</param>
		/// <param name="overrideKey1">Optional. Override Key1.</param>
		/// <param name="overrideKey2">Optional. Override Key2.</param>
		/// <param name="overrideKey3">Optional. Override Key3.</param>
		/// <param name="overrideKey4">Optional. Override Key4.</param>
		/// <param name="overrideKey5">Optional. Override Key5.</param>
		/// <param name="clickType1">Optional. The click type 1.</param>
		/// <param name="clickType2">Optional. The click type 2.</param>
		/// <param name="clickType3">Optional. The click type 3.</param>
		/// <param name="overrideTaxonomy">Optional. Override taxonomy information about this event.</param>
		/// <param name="overrideExternalSendId">Optional. Override external send ID.</param>
		/// <param name="overrideFromSnid">Optional. Override from Snid.</param>
		/// <param name="overrideFromZid">Optional. The Override from Zid.</param>
		/// <param name="sendPrimarySnid">Optional. The SNID that sender would know the recipient by.</param>
		/// <param name="sendPrimaryZid">Optional. The ZID that sender would know the recipient by.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogMessageClick (string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the message send key.
		/// </summary>
		/// <returns>The message send key.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="status">Required. The send key status.</param>
		/// <param name="toZidList">Optional. Targeted ZIDs.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogMessageSendKey (string sendKey, string status, Zid[] toZidList = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Logs the social interaction.
		/// </summary>
		/// <returns>The social track.</returns>
		/// <param name="action">Required. The social action.</param>
		/// <param name="targetZidList">Required. The targeted user ZIDs.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="actionObject">Optional. The social action object.</param>
		/// <param name="amount">Optional. The amount.</param>
		/// <param name="attribute1">Optional. The assets. Comma-separated assets that were part of the social interaction. e.g. gift.id=118051,cow.id=323021,cow.id=334201</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="targetClientId">Optional. The target client ID.</param>
		/// <param name="targetGameId">Optional. The target game ID.</param>
		/// <param name="targetSnid">Optional. The target Snid.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		Task<Result> LogSocial (string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Gets the track call factory.
		/// </summary>
		/// <returns>The track call factory.</returns>
		ITrackCallFactory GetTrackCallFactory ();

		/// <summary>
		/// Inits the deferred track.
		/// </summary>
		/// <returns>The deferred track.</returns>
		/// <param name="batchUpdateFrequency">Batch update frequency. Unit seconds. e.g. 120 is 2 minutes</param>
		/// <param name="batchFlushFrequency">Batch flush frequency. Unit seconds. e.g. 120 is 2 minutes</param>
		Task<DeferredTrackResult> InitDeferredTrack (int batchUpdateFrequency, int batchFlushFrequency);

		/// <summary>
		/// Sets the deferred track.
		/// </summary>
		/// <returns>The deferred track.</returns>
		/// <param name="batchKey">Required. The batch key.</param>
		/// <param name="trackCalls">Required. A list of 1 or more Track Call items.</param>
		Task<Result> SetDeferredTrack (string batchKey, IEnumerable<ITrackCall> trackCalls);
	}
}
