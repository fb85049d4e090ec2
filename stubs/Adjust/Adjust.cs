// Stand-in for the Adjust attribution SDK for Unity (com.adjust.sdk): no attribution service is
// reached. The configuration's log delegate hears what is tracked; session parameters are kept
// in memory; once started the SDK has a stable stand-in adid.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }

    public enum AdjustLogLevel
    {
        Verbose,
        Info
    }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel = AdjustLogLevel.Info;
        internal Action<string> logDelegate;
        internal bool eventBufferingEnabled;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }

        public void setLogDelegate(Action<string> logDelegate)
        {
            this.logDelegate = logDelegate;
        }

        public void setEventBufferingEnabled(bool eventBufferingEnabled)
        {
            this.eventBufferingEnabled = eventBufferingEnabled;
        }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency;
        internal string transactionId;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }
    }

    public class Adjust
    {
        public const string StandInAdid = "stand-in-adjust-adid";

        private static AdjustConfig config;
        private static readonly Dictionary<string, string> sessionCallbackParameters = new Dictionary<string, string>();

        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Log("started (" + adjustConfig.environment + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Log("event " + adjustEvent.eventToken + (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : string.Empty));
        }

        public static void addSessionCallbackParameter(string key, string value)
        {
            sessionCallbackParameters[key] = value;
        }

        public static void removeSessionCallbackParameter(string key)
        {
            sessionCallbackParameters.Remove(key);
        }

        public static void setDeviceToken(string deviceToken)
        {
            Log("device token " + deviceToken);
        }

        public static string getAdid()
        {
            return config == null ? null : StandInAdid;
        }

        private static void Log(string message)
        {
            if (config != null && config.logDelegate != null)
            {
                config.logDelegate("Adjust stand-in: " + message);
            }
        }
    }
}
