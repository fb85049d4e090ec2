using System;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;


namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Creates all track call objects.
	/// The recommended way to get an object that implements ITrackCallFactory is through TrackPackage.TrackService.GetTrackCallFactory().
	/// </summary>
	[Obsolete("Use TrackCallFactoryBase instead.")]
	public interface ITrackCallFactory
	{
		/// <summary>
		/// Creates the appropriate track call object from supplied arguments. 
		/// This is used for test harness use only.
		/// </summary>
		/// <returns>The track call object.</returns>
		/// <param name="source">The track source as a string.</param>
		/// <param name="type">The track type as a string.</param>
		ITrackCall FromString (string source, string type);

		/// <summary>
		/// Creates a CountTrack object.
		/// </summary>
		/// <returns>The count track.</returns>
		/// <param name="counter">Required. Name of counter</param>
		/// <param name="value">Optional. Value of counter</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="attribute">Optional. If this is a "test" event then attribute is the name of the test.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="overrideFromTime">Optional. Override the from time.</param>
		ITrackCall CreateCountTrack (string counter, int? value = null, Taxonomy taxonomy = null, string attribute = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? overrideFromTime = null);

		/// <summary>
		/// Creates a CountDetailTrack object.
		/// </summary>
		/// <returns>The count detail track.</returns>
		/// <param name="stringValues">Optional. Countdetail is an alternative to count that supports higher cardinality logging. This allows passing a list of string values.</param>
		/// <param name="numberValues">Optional. Countdetail is an alternative to count that supports higher cardinality logging. This allows passing a list of number values.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateCountDetailTrack (string[] stringValues = null, int[] numberValues = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a PerfTrack object.
		/// </summary>
		/// <returns>The perf track.</returns>
		/// <param name="metric">Required. The perf metric.</param>
		/// <param name="value">Optional. The value of the counter.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="sampleByUser">Optional. Use sample rate based upon user ids, so that the same users always create count records.</param>
		/// <param name="sampleRate">Optional. Override the default sampling rate for counters.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreatePerfTrack (PerfMetric metric, int? value = null, Taxonomy taxonomy = null, bool? sampleByUser = null, double? sampleRate = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a LanguageTrack object.
		/// </summary>
		/// <returns>The language track.</returns>
		/// <param name="language">Required. The language.</param>
		/// <param name="value1">Optional. The counter value.</param>
		/// <param name="value2">Optional. An additional counter value.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="isChanged">Optional. Has the value of the language changed?</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateLanguageTrack (string language, int? value1 = null, int? value2 = null, Taxonomy taxonomy = null, bool? isChanged = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a NumFriendsTrack object.
		/// </summary>
		/// <returns>The num friends track.</returns>
		/// <param name="metric">Required. The NumFriends metric.</param>
		/// <param name="numFriends">Required. For count events this is the count.</param>
		/// <param name="experimentName">Optional. For numfriends-nonfriendneighbor events this is the experimental name.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateNumFriendsTrack (NumFriendsMetric metric, int numFriends, string experimentName = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a AppFriendTrack from friendZid (add Zid) object.
		/// </summary>
		/// <returns>The app friend track.</returns>
		/// <param name="action">Required. The AppFriend enum action.</param>
		/// <param name="taxonomy">Required. The taxonomy.</param>
		/// <param name="friendZidList">Required. List of friend ZIDs.</param>
		/// <param name="friendGameId">Optional. The friend's game ID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		/// <exception cref="InvalidOperationException">Thrown when friendZidList is null or has a length of zero.</exception>
		ITrackCall CreateAppFriendTrack (AppFriendAction action, Taxonomy taxonomy, Zid[] friendZidList, int? friendGameId = null, DateTime? clientDeviceTs = null);


		/// <summary>
		/// Creates a DemographicTrack object.
		/// </summary>
		/// <returns>The demographic track.</returns>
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
		ITrackCall CreateDemographicTrack (int age, string firstName, string lastName, string userName, Gender gender, string email, string locale, string timezone, int? ageMax = null, int? ageMin = null, DateTime? birthdate = null, string city = null, string state = null, string country = null, string zip = null, string ip = null, string ipCountry = null, string phone = null, string pictureUrl = null, bool? emailStatus = null, string education = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a AuthTrack object.
		/// </summary>
		/// <returns>The auth track.</returns>
		/// <param name="authFlow">Optional. The authentication flow.</param>
		/// <param name="authTime">Optional. The authentication time.</param>
		/// <param name="ip">Optional. The IP address string.</param>
		/// <param name="ssoStatus">Optional. The Single Sign-on status (is it enabled?).</param>
		/// <param name="connectedSnUid">Optional. The connection service network namespaced user ID.</param>
		/// <param name="connectedSnid">Optional. If a connected account, the connected account's Social Network ID.</param>
		/// <param name="connectedZid">Optional. If a connected account, the connected account's Z id.</param>
		/// <param name="sessionId">Optional. The game session id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateAuthTrack (string authFlow = null, DateTime? authTime = null, string ip = null, bool? ssoStatus = null, Snuid? connectedSnUid = null, Snid? connectedSnid = null, Zid? connectedZid = null, string sessionId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a AssociateTrack object.
		/// </summary>
		/// <returns>The associate track.</returns>
		/// <param name="attribute">Required. The attribute.</param>
		/// <param name="value1">Required. The value.</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="value2">Optional. An alternative place to store a long value.</param>
		/// <param name="value3">Optional. An alternative place to store a long value.</param>
		/// <param name="value4">Optional. An alternative place to store a string value.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		/// <param name="overrideSnid">Optional. Override the Snid.</param>
		/// <param name="zid">Optional. Override the Zid.</param>
		ITrackCall CreateAssociateTrack (string attribute, string value1, Taxonomy taxonomy = null, long? value2 = null, long? value3 = null, string value4 = null, DateTime? clientDeviceTs = null, Snid? overrideSnid = null, Zid? zid = null);

		/// <summary>
		/// Creates a VisitTrack object.
		/// </summary>
		/// <returns>The visit track.</returns>
		/// <param name="isActive">Optional. Is this an active visit or a passive visit?</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="channel">Optional. The event channel.</param>
		/// <param name="fromSnid">Optional. The source social network ID.</param>
		/// <param name="fromZid">Optional. The source ZID.</param>
		/// <param name="fromTs">Optional. The time when the user accessed the URL with the sendkey.</param>
		/// <param name="externalSendId">Optional. External send ID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateVisitTrack (bool? isActive = null, Taxonomy taxonomy = null, string channel = null, Zid? fromZid = null, Snid? fromSnid = null, DateTime? fromTs = null, int? externalSendId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a VisitSendKeyTrack object.
		/// </summary>
		/// <returns>The visit send key track.</returns>
		/// <param name="sendKey">Required. The send key</param>
		/// <param name="isActive">Optional. Is this an active visit or a passive visit?</param>
		/// <param name="overrideAppId">Optional. The override ID for the application.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateVisitSendKeyTrack (string sendKey, bool? isActive = null, string overrideAppId = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a SessionTrack object.
		/// </summary>
		/// <returns>The session track.</returns>
		/// <param name="startTs">Required. The session start time.</param>
		/// <param name="endTs">Required. The session end time.</param>
		/// <param name="activeTime">Optional. The session active time.</param>
		/// <param name="taxonomy">Optional. The taxonomy object.</param>
		/// <param name="attribute1">Optional. A generic attribute.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateSessionTrack (DateTime startTs, DateTime endTs, DateTime? activeTime = null, Taxonomy taxonomy = null, string attribute1 = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a InstallTrack object.
		/// </summary>
		/// <returns>The install track.</returns>
		/// <param name="channel">Required. The channel.</param>
		/// <param name="sendKey">Optional. The send key for the message this install responds to</param>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="externalSendId">Optional. External send ID for the message this install responds to.</param>
		ITrackCall CreateInstallTrack (string channel, string sendKey = null, Taxonomy taxonomy = null, int? externalSendId = null);

		/// <summary>
		/// Creates a InstallSendKeyTrack object.
		/// </summary>
		/// <returns>The install send key track.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="externalSendId">Required. External send id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateInstallSendKeyTrack (string sendKey, int? externalSendId, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a PreInstallTrack object.
		/// </summary>
		/// <returns>The pre install track.</returns>
		/// <param name="taxonomy">Optional. Taxonomy information about this event.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreatePreInstallTrack (Taxonomy taxonomy = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a PreinstallSendKeyTrack object.
		/// </summary>
		/// <returns>The preinstall send key track.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="externalSendId">Required. The external send id.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreatePreinstallSendkeyTrack (string sendKey, int? externalSendId, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a UninstallTrack object.
		/// </summary>
		/// <returns>The uninstall track.</returns>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateUninstallTrack (DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a SocialTrack object.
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
		ITrackCall CreateSocialTrack (string action, Zid[] targetZidList, Taxonomy taxonomy = null, string actionObject = null, int? amount = null, string attribute1 = null, bool? sampleByUser = null, double? sampleRate = null, ClientId? targetClientId = null, int? targetGameId = null, Snid? targetSnid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a SocialNetworkTransitionTrack object.
		/// </summary>
		/// <returns>The social network transition track.</returns>
		/// <param name="priorSnid">Required. The prior SNID.</param>
		/// <param name="priorZid">Required. The prior ZID.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateSocialNetworkTransitionTrack (Snid priorSnid, Zid priorZid, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a MilestoneTrack object.
		/// </summary>
		/// <returns>The milestone track.</returns>
		/// <param name="milestone">Required. The milestone.</param>
		/// <param name="value">Required. The milestone value.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateMilestoneTrack (string milestone, string value, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a LevelTrack object.
		/// </summary>
		/// <returns>The level track.</returns>
		/// <param name="level">Required. The level number.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateLevelTrack (int level, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a GoodsPurchaseTrack object.
		/// </summary>
		/// <returns>The goods purchase track.</returns>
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
		ITrackCall CreateGoodsPurchaseTrack (string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string itemCode = null, string imageUrl = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a GoodsUseTrack object.
		/// </summary>
		/// <returns>The goods use track.</returns>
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
		ITrackCall CreateGoodsUseTrack (string goodsName, GoodsType goodsType, GoodsSubtype goodsSubtype, Taxonomy taxonomy = null, double? amount1 = null, double? totalAmount = null, string currency1 = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, double? value1 = null, double? value2 = null, double? value3 = null, double? value4 = null, double? paidAmount = null, double? paidBalance = null, double? freeAmount = null, double? freeBalance = null, double? sampleRate = null, string useType = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a EconomyTrack object.
		/// </summary>
		/// <returns>The economy track.</returns>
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
		ITrackCall CreateEconomyTrack (int amount1, string currency1, Taxonomy taxonomy = null, string currency2 = null, string currency3 = null, string currency4 = null, string currencyFlow = null, int? amount2 = null, int? amount3 = null, int? amount4 = null, int? totalAmount = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a PaymentTrack object.
		/// </summary>
		/// <returns>The payment track.</returns>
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
		ITrackCall CreatePaymentTrack (int amount1, string currency1, Provider provider, string transId = null, string status = null, string kingdom = null, string phylum = null, int? amount2 = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a UserAgentTrack object.
		/// </summary>
		/// <returns>The user agent track.</returns>
		/// <param name="userAgent">Required. The user-agent</param>
		/// <param name="browser">Optional. The browser.</param>
		/// <param name="version">Optional. The version.</param>
		/// <param name="os">Optional. The OS.</param>
		/// <param name="locale">Optional. The locale.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateUserAgentTrack (string userAgent, string browser = null, string version = null, string os = null, string locale = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a MessageTrack object.
		/// </summary>
		/// <returns>The message track.</returns>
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
		ITrackCall CreateMessageTrack (Zid[] toZidList, string channel, string sendKey = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, DateTime? overrideFromTime = null, int? overrideExternalSendId = null, Taxonomy overrideTaxonomy = null, ClientId? overrideToClientId = null, int? overrideToGameId = null, Snid? overrideToSnid = null, string status = null);

		/// <summary>
		/// Creates a MessageClickSenkeyTrack object.
		/// </summary>
		/// <returns>The message click sendkey track.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="clickType1">Optional. The click type 1</param>
		/// <param name="clickType2">Optional. The click type 2</param>
		/// <param name="clickType3">Optional. The click type 3</param>
		/// <param name="sendPrimarySnid">Optional. The SNID that sender would know the recipient by.</param>
		/// <param name="sendPrimaryZid">Optional. The ZID that sender would know the recipient by.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateMessageClickSendKeyTrack (string sendKey, string clickType1 = null, string clickType2 = null, string clickType3 = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a MessageClickTrack object.
		/// </summary>
		/// <returns>The message click track.</returns>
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
		ITrackCall CreateMessageClickTrack (string sendKey = null, string overrideChannel = null, string overrideKey1 = null, string overrideKey2 = null, string overrideKey3 = null, string overrideKey4 = null, string overrideKey5 = null, string clickType1 = null, string clickType2 = null, string clickType3 = null, Taxonomy overrideTaxonomy = null, int? overrideExternalSendId = null, Snid? overrideFromSnid = null, Zid? overrideFromZid = null, Snid? sendPrimarySnid = null, Zid? sendPrimaryZid = null, DateTime? clientDeviceTs = null);

		/// <summary>
		/// Creates a MessageSendKey object.
		/// </summary>
		/// <returns>The message send key track.</returns>
		/// <param name="sendKey">Required. The send key.</param>
		/// <param name="status">Required. The send key status.</param>
		/// <param name="toZidList">Optional. Targeted ZIDs.</param>
		/// <param name="clientDeviceTs">Optional. The time in the client.</param>
		ITrackCall CreateMessageSendKeyTrack (string sendKey, string status, Zid[] toZidList = null, DateTime? clientDeviceTs = null);
	}
}
