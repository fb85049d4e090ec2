using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;

namespace Wellezo.Dravalin.Services.Track
{
	/// <summary>
	/// Abstract base for track services. Every tracking call is left to subclasses except two: the
	/// five-argument LogInstall and the double-amount LogEconomy, which forward to their abstract
	/// siblings. Default parameter values declared here apply only when the caller's variable is
	/// typed as this class. Through ITrackService the interface's defaults apply instead. For the
	/// int LogEconomy they differ: taxonomy is optional here but has no default on the interface.
	/// </summary>
	public abstract class TrackServiceBase : ITrackService
	{
		// Events //

		/// <summary>
		/// LogCount is used to track arbitrary events in the game, such as "User
		/// Visit" or "Onboarding Complete 1."  These metrics are identified by
		/// a counter name -- i.e. "User_Visit" in the above example -- and can
		/// be further qualified by assigning the event to an application genus
		/// within the Wellezo taxonomy.
		/// </summary>
		/// <param name="counter">Point to track.</param>
		/// <param name="value">Optional value for accumulators.</param>
		/// <param name="taxonomy">Optional but strongly recommended, gives
		/// hierarchy structure to the tracked events.  This allows for grouping
		/// and various dimensions, Null is accepted.</param>
		/// <param name="attribute">Optional taxonomy extention.</param>
		/// <param name="sampleByUser">Optional (default true), used to add some or all of a user's
		/// tracked metrics to a statistically valid sample set.</param>
		/// <param name="sampleRate">Optional (default 1.0), used to determine the sample size in ETL
		/// aggregation calculations.  Values must be greater than 0 and less than
		/// or equal to 1, with higher numbers implying more frequent tracking.</param>
		/// <param name="overrideFromTime">Optional (Only for Server tracks), over ride the zero track time ( get track time without skew corrrection )</param>
		public abstract Task<Result> LogCount ( string counter
		                                      , int? value = null
		                                      , Taxonomy taxonomy = null
		                                      , string attribute = null
		                                      , bool? sampleByUser = null
		                                      , double? sampleRate = null
		                                      , System.DateTime? overrideFromTime = null );

		/// <summary>
		/// LogCountDetail is used to track custom stats or data metrics.
		/// </summary>
		/// <param name="stringValues">Up to 4 arbitrary strings to be tracked
		/// with this event.</param>
		/// <param name="numberValues">Up to 3 arbitrary numbers to be tracked
		/// with this event.</param>
		/// <param name="sampleByUser">Optional (default true), used to add some or all of a user's
		/// tracked metrics to a statistically valid sample set.</param>
		/// <param name="sampleRate">Optional (default 1.0), used to determine the sample size in ETL
		/// aggregation calculations.  Values must be greater than 0 and less than
		/// or equal to 1, with higher numbers implying more frequent tracking.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>	
		public abstract Task<Result> LogCountDetail( string[] stringValues = null
		                                           , int[] numberValues = null
		                                           , bool? sampleByUser = null
		                                           , double? sampleRate = null
		                                           , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogPerf is used to track app performance.
		/// </summary>
		/// <param name="metric">Performance target being tracked.</param>
		/// <param name="value">Value to be tracked, i.e. time waited for an
		/// interaction to complete.</param>
		/// <param name="taxonomy">Optional but strongly recommended, gives
		/// hierarchy structure to the tracked events.  This allows for grouping
		/// and various dimensions, Null is accepted.</param>
		/// <param name="sampleByUser">Optional (default true), used to add some or all of a user's
		/// tracked metrics to a statistically valid sample set.</param>
		/// <param name="sampleRate">Optional (default 1.0), used to determine the sample size in ETL
		/// aggregation calculations.  Values must be greater than 0 and less than
		/// or equal to 1, with higher numbers implying more frequent tracking.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>
		public abstract Task<Result> LogPerf ( PerfMetric metric
		                                     , int? value = null
		                                     , Taxonomy taxonomy = null
		                                     , bool? sampleByUser = null
		                                     , double? sampleRate = null
		                                     , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogLanguage is used to track language settings.
		/// </summary>
		/// <param name="language">Language tag value.</param>
		/// <param name="value1">First value.</param>
		/// <param name="value2">Second value.</param>
		/// <param name="taxonomy">Optional but strongly recommended, gives
		/// hierarchy structure to the tracked events.  This allows for grouping
		/// and various dimensions, Null is accepted.</param>
		/// <param name="isChanged">Optional (deafult to false) track whether user changed a setting
		/// or initial load.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>	
		public abstract Task<Result> LogLanguage ( string language
		                                         , int? value1 = null
		                                         , int? value2 = null
		                                         , Taxonomy taxonomy = null
		                                         , bool? isChanged = null
		                                         , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogNumFriends is used to track the connectiveness of our players and
		/// holding it to peer review; it's generally paired with LogAppFriend.
		/// </summary>
		/// <param name="metric">Which cultivated list type to count.</param>
		/// <param name="numFriends">Number of cultivated contatcs.</param>
		/// <param name="experimentName">Required if this is for an experiment.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>		
		public abstract Task<Result> LogNumFriends ( NumFriendsMetric metric
		                                           , int numFriends
		                                           , string experimentName = null
		                                           , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogAppFriend is used to track our players' friends list; often it is
		/// tracked right after LogNumFriends events.
		/// </summary>
		/// <param name="action">Adding or removing from friends list.</param>
		/// <param name="taxonomy">Taxonomy with only the genus set is strongly
		/// recommended to indicate how these contacts were acquired.</param>
		/// <param name="friendZidList">Wellezo Id.</param>
		/// <param name="friendGameId">Application Id.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>
		public abstract Task<Result> LogAppFriend ( AppFriendAction action
		                                          , Taxonomy taxonomy
		                                          , Zid[] friendZidList
		                                          , int? friendGameId = null
		                                          , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogDemographic optionally tracks available demographic information
		/// from our players, to be used in filtering and classification.
		/// </summary>
		/// <param name="age">Fixed age in years.</param>
		/// <param name="firstName">First name of the player.</param>
		/// <param name="lastName">Last name of the player.</param>
		/// <param name="userName">Player's username.</param>
		/// <param name="gender">Gender.</param>
		/// <param name="email">1-255 characters; good idea to limit this to 50
		/// to avoid displaying crazy long useless strings in the LaaS queries.</param>
		/// <param name="locale">Locale using ISO 639-1 (language) and ISO 3166-1 (region).</param>
		/// <param name="timezone">Timezone as olson name.</param>
		/// <param name="ageMax">Maximum bucketed age.</param>
		/// <param name="ageMin">Minimum bucketed age.</param>
		/// <param name="birthdate">As reported in days from January 1st, 1980.</param>
		/// <param name="city">Decided by indexing player's IP.</param>
		/// <param name="state">Decided by indexing player's IP.</param>
		/// <param name="country">Decided by indexing player's IP.</param>
		/// <param name="zip">Decided by indexing player's IP.</param>
		/// <param name="ip">Decided by indexing player's IP.</param>
		/// <param name="ipCountry">Decided by indexing player's IP.</param>
		/// <param name="phone">Phone number.</param>
		/// <param name="pictureUrl">Link to avatar photo.</param>
		/// <param name="emailStatus">Verified, never been verified, or invalid email.</param>
		/// <param name="education">1-100 characters.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>
		public abstract Task<Result> LogDemographic ( int age
		                                            , string firstName
		                                            , string lastName
		                                            , string userName
		                                            , Gender gender
		                                            , string email
		                                            , string locale
		                                            , string timezone
		                                            , int? ageMax = null
		                                            , int? ageMin = null
		                                            , DateTime? birthdate = null
		                                            , string city = null
		                                            , string state = null
		                                            , string country = null
		                                            , string zip = null
		                                            , string ip = null
		                                            , string ipCountry = null
		                                            , string phone = null
		                                            , string pictureUrl = null
		                                            , bool? emailStatus = null
		                                            , string education = null
		                                            , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Every argument is optional, so an empty LogAuth() compiles. Any rule that some field
		/// must be present has to be enforced by the subclass.
		/// </summary>
		public abstract Task<Result> LogAuth ( string authFlow = null
		                                     , DateTime? authTime = null
		                                     , string ip = null
		                                     , bool? ssoStatus = null
		                                     , Snuid? connectedSnUid = null
		                                     , Snid? connectedSnid = null
		                                     , Zid? connectedZid = null
		                                     , string sessionId = null
		                                     , DateTime? clientDeviceTs = null );

		/// <summary>
		/// The BuildSendKey and LogMessage summaries pair those calls with this one. Every argument
		/// here is optional, including isActive, which is a three-state bool?.
		/// </summary>
		public abstract Task<Result> LogVisit ( bool? isActive = null
		                                      , Taxonomy taxonomy = null
		                                      , string channel = null
		                                      , Zid? fromZid = null
		                                      , Snid? fromSnid = null
		                                      , DateTime? fromTs = null
		                                      , int? externalSendId = null
		                                      , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Key-based form of the visit call. Unlike LogVisit it carries no taxonomy, channel or
		/// sender fields of its own; only the key and an app id override.
		/// </summary>
		public abstract Task<Result> LogVisitSendKey ( string sendKey
		                                             , bool? isActive = null
		                                             , string overrideAppId = null
		                                             , DateTime? clientDeviceTs = null );

		/// <summary>
		/// startTs and endTs are required, but nothing in this signature requires endTs to follow
		/// startTs. activeTime is a DateTime?, not a TimeSpan.
		/// </summary>
		public abstract Task<Result> LogSession ( DateTime startTs
		                                        , DateTime endTs
		                                        , DateTime? activeTime = null
		                                        , Taxonomy taxonomy = null
		                                        , string attribute1 = null
		                                        , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Unlike most calls here, this overload takes no clientDeviceTs. A call with one to four
		/// arguments binds here. Passing a fifth argument (overrideFromTime) selects the virtual
		/// overload below, whose base version discards that timestamp and calls this one.
		/// </summary>
		public abstract Task<Result> LogInstall ( string channel
		                                        , string sendKey = null
		                                        , Taxonomy taxonomy = null
		                                        , int? externalSendId = null );

		/// <summary>
		/// Tracks the original install of the game on the device.
		/// Override allows to pass original install timestamp
		/// </summary>
		/// <returns>The install.</returns>
		/// <param name="channel">Channel.</param>
		/// <param name="sendKey">Send key.</param>
		/// <param name="taxonomy">Taxonomy.</param>
		/// <param name="externalSendId">External send identifier.</param>
		/// <param name="overrideFromTime">Optional, original install timestamp.</param>
		public virtual Task<Result> LogInstall(
											string channel,
											string sendKey,
											Taxonomy taxonomy,
											int? externalSendId,
											DateTime? overrideFromTime) {
			// derived classes can override the behavior of this API
			// this just falls back to the default API call when called on base TrackService
			return LogInstall(channel, sendKey, taxonomy, externalSendId);
		}

		/// <summary>
		/// Key-based install call. Only sendKey is required.
		/// </summary>
		public abstract Task<Result> LogInstallSendKey ( string sendKey
		                                               , int? externalSendId = null
		                                               , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Both arguments are optional, so LogPreInstall() with nothing set is a valid call.
		/// </summary>
		public abstract Task<Result> LogPreInstall ( Taxonomy taxonomy = null
		                                           , DateTime? clientDeviceTs = null );

		/// <summary>
		/// The name is spelled with a lower-case "i" in Preinstall and a lower-case "k" in Sendkey,
		/// unlike LogPreInstall. Overrides and callers must use this exact casing.
		/// </summary>
		public abstract Task<Result> LogPreinstallSendkey ( string sendKey
		                                                  , int? externalSendId = null
		                                                  , DateTime? clientDeviceTs = null );

		/// <summary>
		/// The only argument is the optional device timestamp.
		/// </summary>
		public abstract Task<Result> LogUninstall ( DateTime? clientDeviceTs = null );

		/// <summary>
		/// value2 and value3 are long, where most numeric fields in this class are int. The zid
		/// parameter has no "override" prefix, unlike overrideSnid beside it.
		/// </summary>
		public abstract Task<Result> LogAssociate ( string attribute
		                                          , string value1
		                                          , Taxonomy taxonomy = null
		                                          , long? value2 = null
		                                          , long? value3 = null
		                                          , string value4 = null
		                                          , DateTime? clientDeviceTs = null
		                                          , Snid? overrideSnid = null
		                                          , Zid? zid = null );

		/// <summary>
		/// Both prior ids are non-nullable value types, so every call must supply concrete values
		/// for them.
		/// </summary>
		public abstract Task<Result> LogSocialNetworkTransition ( Snid priorSnid
		                                                        , Zid priorZid
		                                                        , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Neither string has a default, so both must be passed positionally. The compiler still
		/// accepts null for either.
		/// </summary>
		public abstract Task<Result> LogMilestone ( string milestone
		                                          , string value
		                                          , DateTime? clientDeviceTs = null );

		/// <summary>
		/// The signature accepts any int level, including zero and negative values.
		/// </summary>
		public abstract Task<Result> LogLevel ( int level
		                                      , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Initiated on the client, the SendKey is a core element of Wellezo's
		/// marketing analytics tool, SARS.  This tool is the primary way for
		/// tracking virality, player bases, and external advertising campaigns.
		/// Together with LogVisit, Wellezo's amalgamated view of a player's
		/// attributes and behaviors is updated.
		/// </summary>
		/// <param name="channel">Channel.</param>
		/// <param name="taxonomy">Taxonomy.</param>
		/// <param name="externalSendId">External send identifier.</param>
		/// <param name="fromClientId">From client identifier.</param>
		/// <param name="toClientId">To client identifier.</param>
		/// <param name="toGameId">To game identifier.</param>
		/// <param name="toSnid">To snid.</param>
		/// <param name="toZid">To zid.</param>
		public abstract Task<SendKeyResult> BuildSendKey ( string channel
		                                                 , Taxonomy taxonomy = null
		                                                 , int? externalSendId = null
		                                                 , ClientId? fromClientId = null
		                                                 , ClientId? toClientId = null
		                                                 , int? toGameId = null
		                                                 , Snid? toSnid = null
		                                                 , Zid? toZid = null );

		/// <summary>
		/// Only sendKeyOld is required. Each override is nullable, so an omitted field stays
		/// distinguishable from one set to a value. setNewSendTime has three states: null, true and
		/// false.
		/// </summary>
		public abstract Task<SendKeyResult> RebuildSendKey ( string sendKeyOld
		                                                   , string overrideChannel = null
		                                                   , Taxonomy overrideTaxonomy = null
		                                                   , int? overrideExternalSendId = null
		                                                   , string  overrideKey1 = null
		                                                   , string  overrideKey2 = null
		                                                   , string  overrideKey3 = null
		                                                   , string  overrideKey4 = null
		                                                   , string  overrideKey5 = null
		                                                   , bool? setNewSendTime = null
		                                                   , ClientId? overrideFromClientId = null
		                                                   , ClientId? overrideToClientId = null
		                                                   , int? overrideToGameId = null
		                                                   , Snid? overrideToSnid = null
		                                                   , Zid? overrideToZid = null );

		/// <summary>
		/// Here status is a required second argument, whereas in LogMessage it is the last argument
		/// and optional.
		/// </summary>
		public abstract Task<Result> LogMessageSendKey ( string sendKey
		                                               , string status
		                                               , Zid[] toZidList = null
		                                               , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Produces two parts of SARS, LogMesage for sends and LogMessageClick
		/// when LaRRI rewards are received.  It is intended to be paired with
		/// LogVisit.
		/// </summary>
		/// <param name="toZidList">To list of zids.</param>
		/// <param name="channel">Channel.</param>
		/// <param name="sendKey">Send key.</param>
		/// <param name="overrideKey1">Override key1.</param>
		/// <param name="overrideKey2">Override key2.</param>
		/// <param name="overrideKey3">Override key3.</param>
		/// <param name="overrideKey4">Override key4.</param>
		/// <param name="overrideKey5">Override key5.</param>
		/// <param name="overrideFromTime">over ride the skew corrected time stamp.</param>
		/// <param name="overrideExternalSendId">Override external send identifier.</param>
		/// <param name="overrideTaxonomy">Override taxonomy.</param>
		/// <param name="overrideToClientId">Override to client identifier.</param>
		/// <param name="overrideToGameId">Override to game identifier.</param>
		/// <param name="overrideToSnid">Override to snid.</param>
		/// <param name="status">Status.</param>
		public abstract Task<Result> LogMessage ( Zid[] toZidList
		                                        , string channel
		                                        , string sendKey = null
		                                        , string overrideKey1 = null
		                                        , string overrideKey2 = null
		                                        , string overrideKey3 = null
		                                        , string overrideKey4 = null
		                                        , string overrideKey5 = null
		                                        , DateTime? overrideFromTime = null  // (Only for Server tracks)
		                                        , int? overrideExternalSendId = null
		                                        , Taxonomy overrideTaxonomy = null
		                                        , ClientId? overrideToClientId = null
		                                        , int? overrideToGameId = null
		                                        , Snid? overrideToSnid = null
		                                        , string status = null );

		/// <summary>
		/// Only sendKey is required. The three click types and the primary sender ids are optional.
		/// </summary>
		public abstract Task<Result> LogMessageClickSendKey ( string sendKey
		                                                    , string clickType1 = null
		                                                    , string clickType2 = null
		                                                    , string clickType3 = null
		                                                    , Snid? sendPrimarySnid = null
		                                                    , Zid? sendPrimaryZid = null
		                                                    , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Every argument is optional, including sendKey, so a call with nothing set compiles.
		/// </summary>
		public abstract Task<Result> LogMessageClick ( string sendKey = null
		                                             , string overrideChannel = null
		                                             , string overrideKey1 = null
		                                             , string overrideKey2 = null
		                                             , string overrideKey3 = null
		                                             , string overrideKey4 = null
		                                             , string overrideKey5 = null
		                                             , string clickType1 = null
		                                             , string clickType2 = null
		                                             , string clickType3 = null
		                                             , Taxonomy overrideTaxonomy = null
		                                             , int? overrideExternalSendId = null
		                                             , Snid? overrideFromSnid = null
		                                             , Zid? overrideFromZid = null
		                                             , Snid? sendPrimarySnid = null
		                                             , Zid? sendPrimaryZid = null
		                                             , DateTime? clientDeviceTs = null );

		/// <param name="action">The audit point.</param>
		/// <param name="targetZidList">The user's ID or person to to whom the action is being sent.</param>
		/// <param name="taxonomy">Taxonomy with genus should be set.</param>
		/// <param name="actionObject">Used to pass back the object if an accept or reject result.</param>
		/// <param name="amount">to track gifting of currency.</param>
		/// <param name="attribute1">Up to 4 generic tracking parameters.</param>
		/// <param name="sampleByUser">Optional (default true), used to add some or all of a user's
		/// tracked metrics to a statistically valid sample set.</param>
		/// <param name="sampleRate">Optional (default 1.0), used to determine the sample size in ETL
		/// aggregation calculations.  Values must be greater than 0 and less than
		/// or equal to 1, with higher numbers implying more frequent tracking.</param>
		/// <param name="targetClientId">Key value of the target game client.</param>
		/// <param name="targetGameId">The zId of the Wellezo Game.</param>
		/// <param name="targetSnid">Wellezo Specific id for a SNS.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>
		public abstract Task<Result> LogSocial ( string action
		                                       , Zid[] targetZidList
		                                       , Taxonomy taxonomy = null
		                                       , string actionObject = null
		                                       , int? amount = null
		                                       , string attribute1 = null
		                                       , bool? sampleByUser = null
		                                       , double? sampleRate = null
		                                       , ClientId? targetClientId = null
		                                       , int? targetGameId = null
		                                       , Snid? targetSnid = null
		                                       , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Amounts are double here, while LogEconomy and LogPayment take int. goodsType and
		/// goodsSubtype are required, and their wire strings come from TrackEnums.StringValue.
		/// itemCode and imageUrl exist only on the purchase call.
		/// </summary>
		public abstract Task<Result> LogGoodsPurchase ( string goodsName
		                                              , GoodsType goodsType
		                                              , GoodsSubtype goodsSubtype
		                                              , Taxonomy taxonomy = null
		                                              , double? amount1 = null
		                                              , double? totalAmount = null
		                                              , string currency1 = null
		                                              , string currency2 = null
		                                              , string currency3 = null
		                                              , string currency4 = null
		                                              , string currencyFlow = null
		                                              , double? value1 = null
		                                              , double? value2 = null
		                                              , double? value3 = null
		                                              , double? value4 = null
		                                              , double? paidAmount = null
		                                              , double? paidBalance = null
		                                              , double? freeAmount = null
		                                              , double? freeBalance = null
		                                              , double? sampleRate = null
		                                              , string itemCode = null
		                                              , string imageUrl = null
		                                              , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Same shape as LogGoodsPurchase, except that useType takes the place of itemCode and
		/// imageUrl.
		/// </summary>
		public abstract Task<Result> LogGoodsUse ( string goodsName
		                                         , GoodsType goodsType
		                                         , GoodsSubtype goodsSubtype
		                                         , Taxonomy taxonomy = null
		                                         , double? amount1 = null
		                                         , double? totalAmount = null
		                                         , string currency1 = null
		                                         , string currency2 = null
		                                         , string currency3 = null
		                                         , string currency4 = null
		                                         , string currencyFlow = null
		                                         , double? value1 = null
		                                         , double? value2 = null
		                                         , double? value3 = null
		                                         , double? value4 = null
		                                         , double? paidAmount = null
		                                         , double? paidBalance = null
		                                         , double? freeAmount = null
		                                         , double? freeBalance = null
		                                         , double? sampleRate = null
		                                         , string useType = null
		                                         , DateTime? clientDeviceTs = null );

		/// <summary>
		/// LogEconomy is used to track in-game currencies, especially virtual or
		/// premium currencies -- currencies that use APIs like LogPayment are
		/// tracked via that call instead.  Typically, this call is used for
		/// tracking:
		///  -real money currencies, e.g. real money poker
		///  -convertible currencies, e.g. slot machines, pet coins/bones
		///  -earn-only and spend-only currencies, e.g. farm castings/harvest
		/// 
		/// and this next field is required.
		/// </summary>
		/// <param name="amount1">Amount1.</param>
		/// <param name="currency1">ZY_EARN, ZY_SPEND, ZY_PAY.</param>
		/// <param name="taxonomy">Strongly recommended so as to give hierarchy
		/// structure to the tracked events.  This allows for grouping and
		/// various dimensions.</param>
		/// <param name="currency2">ZY_VFC, ZY_VBC, ZY_RSC.</param>
		/// <param name="currency3">Either ZY_VFC or ZY_VBC.</param>
		/// <param name="currency4">Either ZY_VFC or ZY_VBC.</param>
		/// <param name="currencyFlow">Optional, used to categorize purchases by how valuable they are.
		/// ZY_SINK, ZY_SPEND, ZY_MINT, ZY_EXCHANGE, ZY_STORE, ZY_LOSE</param>
		/// <param name="amount2">Amount2.</param>
		/// <param name="amount3">Amount3.</param>
		/// <param name="amount4">Amount4.</param>
		/// <param name="totalAmount">Total amount.</param>
		public abstract Task<Result> LogEconomy ( int amount1
		                                        , string currency1
		                                        , Taxonomy taxonomy = null
		                                        , string currency2 = null
		                                        , string currency3 = null
		                                        , string currency4 = null
		                                        , string currencyFlow = null
		                                        , int? amount2 = null
		                                        , int? amount3 = null
		                                        , int? amount4 = null
		                                        , int? totalAmount = null
		                                        , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Obsolete, use the version taking amount as int.
		/// Truncates the amounts to whole numbers and forwards them to it.
		/// </summary>
		public virtual Task<Result> LogEconomy(
											double amount1,
											string currency1,
											Taxonomy taxonomy,
											string currency2,
											string currency3,
											string currency4,
											string currencyFlow,
											double? amount2,
											double? amount3,
											double? amount4,
											double? totalAmount,
											DateTime? clientDeviceTs = null) {
			// The casts truncate toward zero: 2.9 becomes 2 and -2.9 becomes -2, while a null
			// amount stays null. Because this overload has no defaults before clientDeviceTs, a
			// double amount1 needs all eleven leading arguments. An int amount1 always binds to
			// the int overload instead.
			return LogEconomy((int)amount1, currency1, taxonomy, currency2, currency3, currency4, currencyFlow,
			                  (int?)amount2, (int?)amount3, (int?)amount4, (int?)totalAmount, clientDeviceTs);
		}

		/// <summary>
		/// LogPayment is used to track all transactions processed via APIs like
		/// Credits.  Typically, this call is used for tracking real money
		/// currencies, with ZY_REAL currency, e.g. poker game buy in.
		/// note that only amount and currency1 are required.
		/// </summary>
		/// <param name="amount1">Amount1.</param>
		/// <param name="currency1">ZY_REAL.</param>
		/// <param name="provider">Payment provider.</param>
		/// <param name="transId">Generally unique ID for this transaction.</param>
		/// <param name="status">Optional pending, success, failed, refunded.</param>
		/// <param name="kingdom">Optional Taxonomy element.</param>
		/// <param name="phylum">Optional Taxonomy element.</param>
		/// <param name="amount2">Optional amount.</param>
		/// <param name="clientDeviceTs">Optional client device time stamp.</param>
		public abstract Task<Result> LogPayment ( int amount1
		                                        , string currency1
		                                        , Provider provider
		                                        , string transId = null
		                                        , string status = null
		                                        , string kingdom = null
		                                        , string phylum = null
		                                        , int? amount2 = null
		                                        , DateTime? clientDeviceTs = null );

		/// <summary>
		/// Only userAgent is required. browser, version, os and locale are optional strings.
		/// </summary>
		public abstract Task<Result> LogUserAgent ( string userAgent
		                                          , string browser = null
		                                          , string version = null
		                                          , string os = null
		                                          , string locale = null
		                                          , DateTime? clientDeviceTs = null );

		// Server Links //
		public abstract Task<AnalyticsFlowResult> GetAnalyticsFlow ( string appId );
		/// <summary>
		/// Keyed by appId like GetAnalyticsFlow, and returns the same result type.
		/// </summary>
		public abstract Task<AnalyticsFlowResult> GetSandboxAndAnalyticsFlow ( string appId );

		// Batch Operations //

		public abstract Task<TrackMultiResult> LogMulti ( IEnumerable<ITrackCall> trackCalls );

		/// <summary>
		/// LogMultiCount is used to track multiple count events in one round trip to the server.
		/// </summary>
		/// <param name="track">List of track calls.</param>
		public abstract Task<TrackMultiResult> LogMultiCount ( IEnumerable<ITrackCall> track );

		/// <summary>
		/// The signature fixes no unit for either frequency. StartDeferredTrack in
		/// TaskServiceExtensions calls this and drops the returned task.
		/// </summary>
		public abstract Task<DeferredTrackResult> InitDeferredTrack ( int batchUpdateFrequency, int batchFlushFrequency );

		/// <summary>
		/// On any ITrackService, a call written as service.SetDeferredTrack(key, calls) binds to
		/// this method rather than to the extension of the same name, because instance methods win
		/// over extensions.
		/// </summary>
		public abstract Task<Result> SetDeferredTrack ( string batchKey, IEnumerable<ITrackCall> trackCalls );

		/// <summary>
		/// Returns the base factory type so that subclass code can use it without a cast. Interface
		/// callers get it through the explicit member below.
		/// </summary>
		public abstract TrackCallFactoryBase GetTrackCallFactory ();

		/// <summary>
		/// An explicit implementation is needed because the interface's return type,
		/// ITrackCallFactory, differs from the abstract method's. It only delegates, so overriding
		/// GetTrackCallFactory changes both paths.
		/// </summary>
		ITrackCallFactory ITrackService.GetTrackCallFactory ()
		{
			return GetTrackCallFactory();
		}
	}
}
