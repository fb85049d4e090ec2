/*
 * Forwards analytics calls to a Dravalin track service and reports success back through an
 * optional callback. Each Log method converts its arguments to the service's forms (taxonomy
 * through ConvertToDravalin, amounts and level strings to int), calls the service, and attaches an
 * action made by the nested Callback class to the returned task. That action calls onSuccess only
 * when the task neither faulted nor was canceled and its Result reports success; any other outcome
 * is dropped silently. Overloads without clientDeviceTs delegate with a null timestamp, and
 * SendImmediately reaches the batched service only when one was supplied at construction.
 */
using System;
using System.Threading.Tasks;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using TaxonomyAdapter = Wellezo.Metrics.Analytics.Adapters.Taxonomy;

namespace Wellezo.Metrics.Analytics.Adapters.Implementations
{
	/// <summary>
	/// Adapts a Dravalin ITrackService to TrackServiceBase. Each call starts an async task, and
	/// onSuccess runs only when that task finishes with a successful Result.
	/// </summary>
	public class DravalinTrackServiceAdapter : TrackServiceBase
	{
        /// <summary>
        /// Gives LogMessage the current session, whose Zid becomes the message recipient.
        /// </summary>
        private IServiceClient mDravalinServiceClient;
        /// <summary>
        /// Target of every Log call; with either batched constructor it is the same object as the
        /// batched service.
        /// </summary>
        private ITrackService mDravalinTrackService;
        /// <summary>
        /// Null when built with a plain ITrackService, which makes SendImmediately do nothing.
        /// </summary>
        private IBatchedTrackService mDravalinBatchedTrackService;

        [Obsolete("Use the ServiceClientBase and BatchedTrackServiceBase constructor instead.")]
        public DravalinTrackServiceAdapter(IServiceClient serviceClient, ITrackService dravalinTrackService)
        {
            this.mDravalinServiceClient = serviceClient;
            this.mDravalinTrackService = dravalinTrackService;
            this.mDravalinBatchedTrackService = null;
		}

        [Obsolete("Use the ServiceClientBase and BatchedTrackServiceBase constructor instead.")]
		public DravalinTrackServiceAdapter(IServiceClient serviceClient, IBatchedTrackService dravalinBatchedTrackService)
        {
            this.mDravalinServiceClient = serviceClient;
            this.mDravalinTrackService = dravalinBatchedTrackService;
            this.mDravalinBatchedTrackService = dravalinBatchedTrackService;
		}

        /// <summary>
        /// One batched service object fills both service fields, so logging and SendImmediately go
        /// to the same instance.
        /// </summary>
        public DravalinTrackServiceAdapter(ServiceClientBase serviceClient, BatchedTrackServiceBase batchedTrackService)
        {
            this.mDravalinServiceClient = serviceClient;
            this.mDravalinTrackService = batchedTrackService;
            this.mDravalinBatchedTrackService = batchedTrackService;
		}

        /// <summary>
        /// Maps the adapter taxonomy to the Dravalin type field by field; null maps to null so callers
        /// may leave the taxonomy out.
        /// </summary>
        private static Wellezo.Dravalin.Services.Track.Taxonomy ConvertToDravalin(TaxonomyAdapter taxonomy)
        {
            if (taxonomy == null)
            {
                return null;
            }
            Wellezo.Dravalin.Services.Track.Taxonomy t = new Wellezo.Dravalin.Services.Track.Taxonomy(kingdom : taxonomy.Kingdom,
                                               phylum : taxonomy.Phylum,
                                               clazz : taxonomy.Class,
                                               family : taxonomy.Family,
                                               genus : taxonomy.Genus);
            return t;
        }

        /// <summary>
        /// Same pattern as every Log method here: make the callback, start the service call, attach
        /// the callback to its task. A null taxonomy is passed on as null.
        /// </summary>
        public override void LogCount(string counter, int value, TaxonomyAdapter taxonomy, string attribute, Action onSuccess)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogCount", counter, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogCount(counter, value, ConvertToDravalin(taxonomy), attribute);
		    task.Callback(callback);
		}

        /// <summary>
        /// Like the overload above, with overrideFromTime and attribute passed to the service by
        /// name.
        /// </summary>
        public override void LogCount(string counter, int value, TaxonomyAdapter taxonomy, DateTime overrideFromTime, string attribute, Action onSuccess)
        {
            Action<Task<Result>> callback = Callback.GetAction("LogCount", counter, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogCount(counter, value, ConvertToDravalin(taxonomy),
                                                                overrideFromTime : overrideFromTime,
                                                                attribute : attribute);
            task.Callback(callback);
        }

        /// <summary>
        /// Overloads without a timestamp, such as this one, delegate with clientDeviceTs set to
        /// null.
        /// </summary>
        public override void LogLevel(string level, Action onSuccess)
        {
            this.LogLevel(level, onSuccess, clientDeviceTs : null);
        }

	    /// <summary>
	    /// The service takes the level as an int, so the string is parsed: "12" becomes 12, while
	    /// "boss", an empty string or null fails TryParse and becomes -1.
	    /// </summary>
	    public override void LogLevel(string level, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogLevel", level, onSuccess);
		    int levelInt;
		    if (!Int32.TryParse(level, out levelInt))
		    {
		        levelInt = -1;
		    }
            Task<Result> task = this.mDravalinTrackService.LogLevel(levelInt, clientDeviceTs : clientDeviceTs);
            task.Callback(callback);
		}

        public override void LogMessage(string channel, string status, DateTime? clientDeviceTs, TaxonomyAdapter taxonomy, Action onSuccess)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogMessage", channel, onSuccess);
            // Recipient list for the message: the current session's Zid when a session exists,
            // otherwise an empty array, so with no session the message is logged with no
            // recipient.
            Zid[] zids;
            if (this.mDravalinServiceClient.Session != null) {
               zids = new Zid[] { this.mDravalinServiceClient.Session.Zid };
            } else {
               zids = new Zid[0];
            }
            // clientDeviceTs is sent as overrideFromTime and the converted taxonomy as
            // overrideTaxonomy.
            Task<Result> task = this.mDravalinTrackService.LogMessage(zids,
                                                                 channel: channel,
                                                                 overrideFromTime: clientDeviceTs,
                                                                 overrideTaxonomy: ConvertToDravalin(taxonomy),
                                                                 status: status
                                                                );

            task.Callback(callback);
		}

        public override void LogMessageClick(string channel, string clickType, TaxonomyAdapter taxonomy, Action onSuccess)
		{
		    this.LogMessageClick(channel, clickType, taxonomy, onSuccess, clientDeviceTs : null);
		}

        public override void LogMessageClick(string channel, string clickType, TaxonomyAdapter taxonomy, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogMessageClick", channel, onSuccess);
            // The first argument is passed as null; the channel goes in as overrideChannel.
            Task<Result> task = this.mDravalinTrackService.LogMessageClick(null,
                                                                      overrideChannel: channel,
                                                                      clickType1: clickType,
                                                                      overrideTaxonomy: ConvertToDravalin(taxonomy),
                                                                      clientDeviceTs:
                                                                      clientDeviceTs);
            task.Callback(callback);
		}

        public override void LogMessageClickSendKey(string sendKey, string clickType, Action onSuccess)
		{
            this.LogMessageClickSendKey(sendKey, clickType, onSuccess, clientDeviceTs : null);
		}

		public override void LogMessageClickSendKey(string sendKey, string clickType, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogMessageClickSendKey", string.Empty, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogMessageClickSendKey(sendKey,
                                                                             clickType,
                                                                             clientDeviceTs :
                                                                             clientDeviceTs);
            task.Callback(callback);
		}

        /// <summary>
        /// The channel is the only value sent to the service.
        /// </summary>
        public override void LogInstall(string channel, Action onSuccess)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogInstall", channel, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogInstall(channel);
            task.Callback(callback);
		}

	    public override void LogInstall(string channel, DateTime clientDeviceTs, Action onSuccess)
	    {
            Action<Task<Result>> callback = Callback.GetAction("LogInstall", channel, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogInstall(channel);
            task.Callback(callback);
	    }

        public override void LogLanguage(string language, bool isChanged, TaxonomyAdapter taxonomy, Action onSuccess)
		{
		    this.LogLanguage(language, isChanged, taxonomy, onSuccess, clientDeviceTs : null);
		}

        public override void LogLanguage(string language, bool isChanged, TaxonomyAdapter taxonomy, Action onSuccess, DateTime? clientDeviceTs)
		{
		    Action<Task<Result>> callback = Callback.GetAction("LogLanguage", language, onSuccess);
            // isChanged and clientDeviceTs are passed by name along with the converted taxonomy.
            Task<Result> task = this.mDravalinTrackService.LogLanguage(language,
                                                                 taxonomy : ConvertToDravalin(taxonomy),
                                                                 isChanged : isChanged,
                                                                 clientDeviceTs : clientDeviceTs);
            task.Callback(callback);
		}

        public override void LogVisit(string channel, bool isActive, Action onSuccess)
		{
		    this.LogVisit(channel, isActive, onSuccess, clientDeviceTs: null, appVersion: string.Empty);
		}

        /// <summary>
        /// The service gets isActive, a null second argument and the channel, with clientDeviceTs
        /// passed by name.
        /// </summary>
        public override void LogVisit(string channel, bool isActive, Action onSuccess, System.DateTime? clientDeviceTs, string appVersion = "")
		{
            Action<Task<Result>> callback = Callback.GetAction("LogVisit", channel, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogVisit(isActive,
                                                               null,
                                                               channel,
                                                               clientDeviceTs : clientDeviceTs);
		    task.Callback(callback);
		}

        public override void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime, TaxonomyAdapter taxonomy, string attribute, Action onSuccess)
		{
		    this.LogSession(startSession, endSession, activeTime, taxonomy, attribute, onSuccess, clientDeviceTs : null);
		}

        /// <summary>
        /// Overload with a plain DateTime activeTime; the six-argument form above delegates here
        /// with a null clientDeviceTs, and the timestamp is forwarded by name.
        /// </summary>
        public override void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime, TaxonomyAdapter taxonomy, string attribute1, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogSession", string.Empty, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogSession(startSession, endSession, activeTime, ConvertToDravalin(taxonomy), attribute1, clientDeviceTs : clientDeviceTs);
		    task.Callback(callback);
		}

        /// <summary>
        /// Chosen when activeTime is a DateTime?; it passes activeTime on as nullable and sends no
        /// client timestamp. A plain DateTime activeTime binds to the overload above instead, since
        /// that one needs no conversion.
        /// </summary>
        public override void LogSession(DateTime startSession, DateTime endSession, DateTime? activeTime, TaxonomyAdapter taxonomy, string attribute, Action onSuccess)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogSession", string.Empty, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogSession(startSession, endSession, activeTime, ConvertToDravalin(taxonomy), attribute);
		    task.Callback(callback);
		}

        public override void LogAssociate(string attribute, string value, TaxonomyAdapter taxonomy, Action onSuccess)
		{
            this.LogAssociate(attribute, value, taxonomy, onSuccess, clientDeviceTs : null);
		}

        public override void LogAssociate(string attribute, string value, TaxonomyAdapter taxonomy, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogAssociate", "attribute", onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogAssociate(attribute: attribute,
                                                                   value1: value,
                                                                   taxonomy: ConvertToDravalin(taxonomy),
                                                                   clientDeviceTs:
                                                                   clientDeviceTs);
		    task.Callback(callback);
		}

        public override void LogEconomy(double amount1, string currency1, string currencyFlow, double totalAmount, double amount2, double amount3, TaxonomyAdapter taxonomy, Action onSuccess)
		{
		    this.LogEconomy(amount1, currency1, currencyFlow, totalAmount, amount2, amount3, taxonomy, onSuccess, clientDeviceTs : null);
		}

        /// <summary>
        /// The service takes whole numbers, so every amount is cast to int, which drops the
        /// fraction toward zero: 9.99 becomes 9 and -2.5 becomes -2. The currency is the parameter
        /// given to the callback.
        /// </summary>
        public override void LogEconomy(double amount1, string currency1, string currencyFlow, double totalAmount, double amount2, double amount3, TaxonomyAdapter taxonomy, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogEconomy", currency1, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogEconomy((int)amount1,
                                                                 currency1,
                                                                 ConvertToDravalin(taxonomy),
                                                                 currencyFlow : currencyFlow,
                                                                 amount2 : (int)amount2,
                                                                 amount3 : (int)amount3,
                                                                 totalAmount : (int)totalAmount,
                                                                 clientDeviceTs : clientDeviceTs);
		    task.Callback(callback);
		}

        public override void LogPayment(string transactionId, string currency1, double amount1, string currency2, double amount2, Action onSuccess)
		{
		    this.LogPayment(transactionId, currency1, amount1, currency2, amount2, onSuccess, clientDeviceTs : null);
		}

        /// <summary>
        /// Amounts are cast to int as in LogEconomy, so 4.99 becomes 4; the provider is always
        /// Provider.Android and status is sent as null.
        /// </summary>
        public override void LogPayment(string transactionId, string currency1, double amount1, string currency2, double amount2, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("LogPayment", transactionId, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogPayment((int)amount1,
                                                                  currency1,
                                                                 Provider.Android,
                                                                 transactionId,
                                                                 status : null,
                                                                 amount2 : (int)amount2,
                                                                 clientDeviceTs : clientDeviceTs);
		    task.Callback(callback);
		}

	    public override void LogDemographic(Demographic demographic, Action onSuccess)
        {
            this.LogDemographic(demographic, onSuccess, clientDeviceTs : null);
        }

	    /// <summary>
	    /// demographic must not be null, since its fields are read directly. Gender arrives as a
	    /// string and is converted by TrackEnums.StringToGender; the other fields and
	    /// clientDeviceTs go in positional order, so that order must match the service's parameter
	    /// list.
	    /// </summary>
	    public override void LogDemographic(Demographic demographic, Action onSuccess, DateTime? clientDeviceTs)
		{
            Action<Task<Result>> callback = Callback.GetAction("Demographic", string.Empty, onSuccess);
            Task<Result> task = this.mDravalinTrackService.LogDemographic(demographic.Age,
                                                                     demographic.FirstName,
                                                                      demographic.LastName,
                                                                      demographic.UserName,
                                                                      TrackEnums.StringToGender(demographic.Gender),
                                                                      demographic.Email,
                                                                      demographic.Locale,
                                                                      demographic.Timezone,
                                                                      demographic.AgeMax,
                                                                      demographic.AgeMin,
                                                                      demographic.Birthdate,
                                                                      demographic.City,
                                                                      demographic.State,
                                                                      demographic.Country,
                                                                      demographic.Zipcode,
                                                                      demographic.Ip,
                                                                      demographic.IpCountry,
                                                                      demographic.Phone,
                                                                      demographic.PictureURL,
                                                                      demographic.EmailStatus,
                                                                      demographic.Education,
                                                                      clientDeviceTs);
		    task.Callback(callback);
        }

        /// <summary>
        /// Only a batched service can be flushed; with the single-service constructor this does
        /// nothing.
        /// </summary>
        public override void SendImmediately()
        {
            if (this.mDravalinBatchedTrackService != null)
            {
                this.mDravalinBatchedTrackService.SendImmediately();
            }
        }

        /// <summary>
        /// Holds the per-call onSuccess action and produces the task continuation that decides
        /// whether to call it.
        /// </summary>
        private class Callback
        {
            private string mActionName;
            private string mParameter;
            private Action mOnSuccess;

            private Callback(string actionName, string parameter, Action onSuccess)
            {
                this.mActionName = actionName;
                this.mParameter = parameter;
                this.mOnSuccess = onSuccess;
            }

			/// <summary>
			/// Returns the instance's OnCallback as a delegate, so the new Callback object lives as
			/// long as the task continuation refers to it.
			/// </summary>
			public static Action<Task<Result>> GetAction(string actionName, string parameter, Action onSuccess)
			{
		        var callback = new Callback(actionName, parameter, onSuccess);
				return callback.OnCallback;
			}

	        /// <summary>
	        /// A faulted or canceled task returns before Result is read, since reading Result on a
	        /// faulted task would throw. onSuccess is called only for a successful Result and may
	        /// be null, in which case nothing is called.
	        /// </summary>
	        public void OnCallback(Task<Result> task)
            {
                if (task.IsFaulted)
                {
                    return;
                }
                if (task.IsCanceled)
                {
                    return;
                }
                if (task.Result.IsSuccessful && this.mOnSuccess != null)
                {
                    this.mOnSuccess.Invoke();
                }
            }
        }
	}
}
