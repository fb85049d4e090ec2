/*
 * Holds the configuration for the analytics service: app identity, environment, logging and
 * user-acquisition adapters, session and logging intervals, frame-time thresholds, and
 * recorded-event and code-flow limits. Callers create a Builder with the app id and version,
 * adjust its public fields, and call Build. Build validates the numeric fields and copies every
 * field into an instance whose properties mostly have private setters. A failed check makes Build
 * return null rather than throw. An older public constructor is kept, marked obsolete, and sets
 * only a few properties.
 */
using System;
using Wellezo.Core.ErrorHandling;
using Wellezo.Metrics.Analytics.Adapters;

namespace Wellezo.Metrics.Analytics
{
    public class AnalyticsSettings
    {
        /// <summary>
        /// Mutable staging area whose field defaults become the settings' values unless they are
        /// overwritten before Build.
        /// </summary>
        public class Builder
        {
            public string AppId;
            public string AppVersion;
            public bool IsOffline;
            public bool WasAlreadyInstalled;
            public Environment Environment = Environment.Production;
            public LogServiceBase LogServiceFacade;
            public bool TrackNonCritical = true;
            public bool LogServiceAnalyticsRequired = true;
            public Demographic Demographic = new Demographic();
            public UserAcquisitionAdapterBase UserAcquisitionAdapter;
            /// <summary>
            /// Must be zero or greater, or Build returns null.
            /// </summary>
            public int ColdStartLoadTime;

            // These are time spans from the last time that something was invoked.
            // e.g. after all sessions are shut down, in 15 minutes we will start a new session.
            public TimeSpan NewSessionAfterInactivityTimeSpan = TimeSpan.FromMinutes(15);

            // this is how long we wait between auto sending end session message after receiving pause
            public TimeSpan AutoSaveEndSessionAfterTimeSpan = TimeSpan.FromMinutes(1);

            //how long between re-logging current language
            public TimeSpan BetweenLanguageLogTimeSpan = TimeSpan.FromDays(7);
            //how long between attempts to resend demographic information and send it on startup.
            public TimeSpan BetweenDemographicLogTimeSpan = TimeSpan.FromDays(7);
            //how long between notification_status messages: A status message is sent on startup so this is the ongoing timespan
            public TimeSpan BetweenNotificationLogTimeSpan = TimeSpan.FromDays(7);
            //A visit is a 12 hr time period prior to this timespan replacing the session mechanics
            public TimeSpan BetweenVisitLogTimeSpan = TimeSpan.FromHours(12);

            /// <summary>
            /// Frame times above this count as low frame rate. 1000 ms / 15 fps gives about 66.67
            /// ms. Build only requires it to be zero or greater.
            /// </summary>
            public float LowFrameRateInMs = 66.666666f; //15 fps = (1000/15)    

            /// <summary>
            /// Must be strictly positive. The other multipliers below only need to be zero or
            /// greater.
            /// </summary>
            public float FrameRateLimiterMultiplier = 2.0f;
            public TimeSpan SendFpsToBackendForHighFrameRatesTimeSpan = TimeSpan.FromSeconds (60);
            public TimeSpan SendFpsToBackendForLowFrameRatesTimeSpan = TimeSpan.FromSeconds (15);
            /// <summary>
            /// Must be zero or greater for Build to succeed.
            /// </summary>
            public int MaxFrameTimeStored = 250;

            /// <summary>
            /// new TimeSpan(0, 5, 0) is 5 minutes. Build does not validate any TimeSpan field.
            /// </summary>
            public TimeSpan DiscardRecordedEventTimeSpan = new TimeSpan(0, 5, 0);
            public TimeSpan MissingCodeFlowTimeSpan = new TimeSpan(0, 5, 0);
            
            public TimeSpan SendRecordedEventEveryTimeSpan = TimeSpan.FromSeconds(60);
            /// <summary>
            /// Zero passes Build's check, unlike FrameRateLimiterMultiplier.
            /// </summary>
            public float SentRecordedEventLimiterMultiplier = 2.0f;

            //How often to send code flows to server
            public TimeSpan SendCodeFlowEveryTimeSpan = TimeSpan.FromSeconds(60.0d);
            //How long to wait to send a timeout message after the last one
            public float SentCodeFlowLimiterMultiplier = 2.0f;
            //Maximum amount of time a recorded event could be
            public TimeSpan MaxRecordedEventTime = new TimeSpan(0, 1, 0);
            //When storing recorded events, we use a power basis to limit the number of timings we have in a given time section.
            public double RecordedEventTimePowerBase = 1.5;

            /// <summary>
            /// 500 by default. Build does not check these two limits.
            /// </summary>
            public int TelemetryCodeFlowLimit = 500;
            public int TelemetryRecordEventLimit = 500;

            /// <summary>
            /// The non-short-circuit | runs both null checks even when the first fails.
            /// </summary>
            public Builder(string appId, string appVersion)
            {
                if (!Preconditions.NotNull(appId, "appId")
                    | !Preconditions.NotNull(appVersion, "appVersion"))
                {
                    // If either argument is null, neither is assigned, so both stay null even when
                    // one was valid.
                    return;
                }

                this.AppId = appId;
                this.AppVersion = appVersion;
            }

            public AnalyticsSettings Build()
            {
                // Every check is joined with |, so each precondition is evaluated even after one
                // fails. Any failure makes Build return null, and callers must handle that. Only
                // Demographic, the frame-time fields, the multipliers and the power base are
                // checked. TimeSpans, references and the telemetry limits pass through as set.
                if (!Preconditions.NotNull<Demographic>(this.Demographic, "Demographic")
                    | !Preconditions.True(this.ColdStartLoadTime >= 0, "ColdStartLoadTime >= 0")
                    | !Preconditions.True(this.LowFrameRateInMs >= 0, "LowFrameRateInMs >= 0")
                    | !Preconditions.True(this.FrameRateLimiterMultiplier > 0, "FrameRateLimiterMultiplier > 0")
                    | !Preconditions.True(this.MaxFrameTimeStored >= 0, "MaxFrameTimeStored >= 0")                    
                    | !Preconditions.True(this.SentRecordedEventLimiterMultiplier >= 0, "SentRecordedEventLimiterMultiplier >= 0")                    
                    | !Preconditions.True(this.SentCodeFlowLimiterMultiplier >= 0, "SentCodeFlowLimiterMultiplier >= 0")
                    | !Preconditions.True(this.RecordedEventTimePowerBase >= 0, "RecordedEventTimePowerBase >= 0")
                    )
                {
                    return null;
                }

                // The object initializer can assign the private setters because it runs inside
                // AnalyticsSettings. Assigning a builder field after Build does not change an
                // instance already built, so one builder can produce several settings.
                return new AnalyticsSettings(this.AppId, this.AppVersion)
                {
                    IsOffline = this.IsOffline,
                    Environment = this.Environment,
                    TrackNonCritical = this.TrackNonCritical,
                    WasAlreadyInstalled = this.WasAlreadyInstalled,
                    LogServiceFacade = this.LogServiceFacade,
                    LogServiceAnalyticsRequired = this.LogServiceAnalyticsRequired,
                    Demographic = this.Demographic,
                    UserAcquisitionAdapter = this.UserAcquisitionAdapter,
                    ColdStartLoadTime = this.ColdStartLoadTime,
                    NewSessionAfterInactivityTimeSpan = this.NewSessionAfterInactivityTimeSpan,
                    AutoSaveEndSessionAfterTimeSpan = this.AutoSaveEndSessionAfterTimeSpan,
                    BetweenLanguageLogTimeSpan = this.BetweenLanguageLogTimeSpan,
                    BetweenDemographicLogTimeSpan = this.BetweenDemographicLogTimeSpan,
                    BetweenNotificationLogTimeSpan = this.BetweenNotificationLogTimeSpan,
                    BetweenVisitLogTimeSpan = this.BetweenVisitLogTimeSpan,
                    LowFrameRateInMs = this.LowFrameRateInMs,
                    FrameRateLimiterMultiplier = this.FrameRateLimiterMultiplier,
                    SendFpsToBackendForHighFrameRatesTimeSpan = this.SendFpsToBackendForHighFrameRatesTimeSpan,
                    SendFpsToBackendForLowFrameRatesTimeSpan = this.SendFpsToBackendForLowFrameRatesTimeSpan,
                    MaxFrameTimeStored = this.MaxFrameTimeStored,
                    DiscardRecordedEventTimeSpan = this.DiscardRecordedEventTimeSpan,
                    MissingCodeFlowTimeSpan = this.MissingCodeFlowTimeSpan,
                    SendRecordedEventEveryTimeSpan = this.SendRecordedEventEveryTimeSpan,
                    SentRecordedEventLimiterMultiplier = this.SentRecordedEventLimiterMultiplier,
                    SendCodeFlowEveryTimeSpan = this.SendCodeFlowEveryTimeSpan,
                    SentCodeFlowLimiterMultiplier = this.SentCodeFlowLimiterMultiplier,
                    MaxRecordedEventTime = this.MaxRecordedEventTime,
                    RecordedEventTimePowerBase = this.RecordedEventTimePowerBase,
                    TelemetryCodeFlowLimit = this.TelemetryCodeFlowLimit,
                    TelemetryRecordEventLimit = this.TelemetryRecordEventLimit
                };
            }
        }

        public readonly string AppId;
        public readonly string AppVersion;

        /// <summary>
        /// Most properties below have private setters, so only Build or the obsolete constructor
        /// sets them.
        /// </summary>
        public bool IsOffline { get; private set; }
        public Environment Environment { get; private set; }
        public UserAcquisitionAdapterBase UserAcquisitionAdapter { get; private set; }
        public int ColdStartLoadTime { get; private set; }

        /// <summary>
        /// Kept as a read-only alias that always mirrors TrackNonCritical.
        /// </summary>
        [Obsolete("Use TrackNonCritical instead.")]
        public bool TrackAll
        {
            get { return this.TrackNonCritical; }
        }
        public bool TrackNonCritical { get; private set; }
        public bool WasAlreadyInstalled { get; private set; }
        public Adapters.LogServiceBase LogServiceFacade { get; private set; }
        public bool LogServiceAnalyticsRequired { get; private set; }

        /// <summary>
        /// The setter writes the private LogServiceFacade from inside the class. That makes this
        /// obsolete property the public way to replace the facade after construction.
        /// </summary>
        [Obsolete("Use LogServiceFacade")]
        public Adapters.LogServiceBase ObsoleteLogServiceFacade
        {
            get { return LogServiceFacade; }
            set { LogServiceFacade = value; }
        }

        /// <summary>
        /// Unlike its neighbours this setter is public, so the Demographic Build checked for null
        /// can later be replaced, including with null.
        /// </summary>
        public Demographic Demographic { get; set; }

        public TimeSpan NewSessionAfterInactivityTimeSpan { get; private set; }
        /// <summary>
        /// The internal setter lets code in the same assembly change this interval after Build.
        /// </summary>
        public TimeSpan AutoSaveEndSessionAfterTimeSpan { get; internal set; }
        public TimeSpan BetweenDemographicLogTimeSpan { get; private set; }
        public TimeSpan BetweenLanguageLogTimeSpan { get; private set; }
        public TimeSpan BetweenNotificationLogTimeSpan { get; private set; }
        public TimeSpan BetweenVisitLogTimeSpan { get; private set; }

        public float LowFrameRateInMs { get; private set; }
        public float FrameRateLimiterMultiplier { get; private set; }
        public TimeSpan SendFpsToBackendForHighFrameRatesTimeSpan { get; private set; }
        public TimeSpan SendFpsToBackendForLowFrameRatesTimeSpan { get; private set; }
        public int MaxFrameTimeStored { get; private set; }

        public TimeSpan DiscardRecordedEventTimeSpan { get; private set; }
        public TimeSpan MissingCodeFlowTimeSpan { get; private set; }
        
        public TimeSpan SendRecordedEventEveryTimeSpan { get; private set; }        
        public float SentRecordedEventLimiterMultiplier { get; private set; }

        public TimeSpan SendCodeFlowEveryTimeSpan { get; private set; }
        public float SentCodeFlowLimiterMultiplier { get; private set; }
        public TimeSpan MaxRecordedEventTime { get; private set; }
        public double RecordedEventTimePowerBase { get; private set; }

        public int TelemetryCodeFlowLimit { get; private set; }
        public int TelemetryRecordEventLimit { get; private set; }

        /// <summary>
        /// Properties this constructor does not set keep their language defaults: Demographic and
        /// LogServiceFacade are null, every TimeSpan is zero, and the numeric limits and
        /// multipliers are zero. LogServiceAnalyticsRequired is forced to false here, while the
        /// Builder defaults it to true.
        /// </summary>
        [Obsolete("Use the Builder class instead.")]
        public AnalyticsSettings(string appId, string appVersion, bool isOffline, Environment environment, bool trackNonCritical = true)
        {

            this.AppId = appId;
            this.AppVersion = appVersion;
            this.IsOffline = isOffline;
            this.Environment = environment;
            this.TrackNonCritical = trackNonCritical;
            this.UserAcquisitionAdapter = null;
            this.ColdStartLoadTime = 0;
            this.LogServiceAnalyticsRequired = false;
        }

        /// <summary>
        /// Called by Builder.Build. It sets only the readonly identity fields, and the object
        /// initializer in Build fills in the rest.
        /// </summary>
        private AnalyticsSettings(string appId, string appVersion)
        {            
            this.AppId = appId;
            this.AppVersion = appVersion;
        }
    }
}
