// Stand-in for the Adjust attribution SDK for Unity (com.adjust.sdk): no attribution service is
// reached. The configuration's log delegate hears what is tracked; the other settings and the
// session callback parameters are dropped; once started the SDK has a stable stand-in adid.
using System;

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
        internal readonly AdjustEnvironment environment;
        internal Action<string> logDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
        }

        public void setLogDelegate(Action<string> logDelegate)
        {
            this.logDelegate = logDelegate;
        }

        public void setEventBufferingEnabled(bool eventBufferingEnabled)
        {
        }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double? revenue;
        internal string currency;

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
        }
    }

    public class Adjust
    {
        private static AdjustConfig config;

        public static void start(AdjustConfig adjustConfig)
        {
            config = adjustConfig;
            Log("started (" + adjustConfig.environment + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Log("event " + adjustEvent.eventToken + (adjustEvent.revenue.HasValue ? " revenue " + adjustEvent.revenue + " " + adjustEvent.currency : string.Empty));
        }

        /// <summary>
        /// This stub ignores the pair, while the real SDK adds it to each session and event it
        /// sends.
        /// </summary>
        public static void addSessionCallbackParameter(string key, string value)
        {
        }

        public static void removeSessionCallbackParameter(string key)
        {
        }

        public static void setDeviceToken(string deviceToken)
        {
            Log("device token " + deviceToken);
        }

        public static string getAdid()
        {
            // Once started, this stub gives a fixed value. The real SDK gives the adid its servers
            // assigned, and null until it has one.
            return config == null ? null : "stand-in-adjust-adid";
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
