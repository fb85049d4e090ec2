/*
 * Turns performance, load-time and crash builders into named metric objects and passes them to an
 * ILogService. Each metric checks its builder's required fields in its constructor and stores the
 * values in a dictionary that ToJson exposes. Outside batch mode each metric is sent at once.
 * Between StartBatch and EndBatch, metrics are buffered and sent together as one enumerable. The
 * constructor subscribes to the log service's BeginLog and BeginLogBatch events when it can, and
 * ClearTelemetryEvents removes those same handlers.
 */
using System;
using System.Collections.Generic;

using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics.Adapters;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;

namespace Wellezo.Metrics.Analytics.ExternalFacades.Implementations
{
    [Obsolete("Please use the Wellezo.Metrics.Analytics.Adapters.Implementations.DravalinLogServiceAdapter instead.")]
    public class DravalinLogServiceWrapper : Wellezo.Metrics.Analytics.Adapters.LogServiceBase
    {
        private ILogService mLogService;
        /// <summary>
        /// Batch state: while true, LogMetric appends to mPerformanceMetricsList instead of
        /// sending; EndBatch resets it.
        /// </summary>
        private bool mBatchMode = false;
        private List<IPerformanceMetric> mPerformanceMetricsList = new List<IPerformanceMetric>();

        public DravalinLogServiceWrapper(ILogService logService)
        {
            mLogService = logService;
            // Only the concrete Dravalin LogServiceBase exposes the events, so other ILogService
            // implementations are just not subscribed.
            Wellezo.Metrics.Analytics.Adapters.LogServiceBase logServiceBase = logService as Wellezo.Metrics.Analytics.Adapters.LogServiceBase;
            if (logServiceBase != null)
            {
                logServiceBase.BeginLog += RaiseBeginLog;
                logServiceBase.BeginLogBatch += RaiseBeginLogBatch;
            }
        }

        public override void ClearTelemetryEvents()
        {
            Wellezo.Metrics.Analytics.Adapters.LogServiceBase logServiceBase = mLogService as Wellezo.Metrics.Analytics.Adapters.LogServiceBase;
            if (logServiceBase != null)
            {
                logServiceBase.BeginLog -= RaiseBeginLog;
                logServiceBase.BeginLogBatch -= RaiseBeginLogBatch;
            }
        }

        public override void LogPerformance(LogPerformanceBuilder builder)
        {
            LogMetric(new LogPerformanceMetric(builder));
        }

        public override void LogLoadTime(LogLoadTimeBuilder builder)
        {
            LogMetric(new LogLoadTimeMetric(builder));
        }

        public override void LogCrash(LogCrashBuilder builder)
        {
            LogMetric(new LogCrashMetric(builder));
        }

        private void LogMetric(IPerformanceMetric metric)
        {
            if (mBatchMode)
            {
                mPerformanceMetricsList.Add(metric);
                return;
            }

            // Errors from the send are dropped, so a failed log call never reaches the caller.
            mLogService.LogPerformance(metric).IgnoreErrors<Result>();
        }

        /// <summary>
        /// Accumulates performance metrics into an internal list
        /// </summary>
        public override void StartBatch()
        {
            // Calling StartBatch while already batching fails the check and leaves the mode and
            // the buffered list unchanged.
            if (Preconditions.False(this.mBatchMode, "mBatchMode"))
            {
                this.mBatchMode = true;
            }
        }

        /// <summary>
        /// Sends accumulated performance metrics to the log service as a batch and empties internal list
        /// </summary>
        public override void EndBatch()
        {
            // If no batch is open, the check fails and nothing is sent or cleared.
            if (Preconditions.True(this.mBatchMode, "mBatchMode"))
            {
                if (mPerformanceMetricsList.Count > 0)
                {
                    // The cast selects the LogPerformance overload that takes a collection, so the
                    // whole buffer goes out in one call; the list is cleared only after that call,
                    // and an empty list sends nothing.
                    mLogService.LogPerformance((IEnumerable<IPerformanceMetric>)this.mPerformanceMetricsList).IgnoreErrors();
                    this.mPerformanceMetricsList.Clear();
                }

                this.mBatchMode = false;
            }
        }

        private abstract class LogMetricBase : IPerformanceMetric
        {
            private string mMetricName;

            /// <summary>
            /// Subclass constructors add their own keys to this dictionary after the base
            /// constructor has filled the shared ones.
            /// </summary>
            protected Dictionary<string, object> mJsonDictionary = new Dictionary<string, object>();

            protected LogMetricBase(string metricName, LogBuilderBase builder)
            {
                // The non-short-circuit | makes every Preconditions check run even after one
                // fails. If any fails, the constructor returns early: the metric still exists and
                // is still logged, but with a null Metric and only whatever keys the subclass
                // adds.
                if (!Preconditions.False(String.IsNullOrEmpty(builder.Category), "string.IsNullOrEmpty(builder.Category)") | 
                    !Preconditions.False(String.IsNullOrEmpty(builder.GamePhase), "string.IsNullOrEmpty(builder.GamePhase)") | 
                    !Preconditions.False(String.IsNullOrEmpty(builder.AppVersion), "string.IsNullOrEmpty(builder.AppVersion)") |
					!Preconditions.True(builder.MemoryUsageMB >= 0, "builder.MemoryUsageMB >= 0"))
                {
                    return;
                }

                mMetricName = metricName;

                mJsonDictionary["category"] = builder.Category;
                mJsonDictionary["gamePhase"] = builder.GamePhase;
                mJsonDictionary["appVersion"] = builder.AppVersion;
                mJsonDictionary["memUsageMB"] = builder.MemoryUsageMB;
                // sessionId is always written, even when null, whereas the optional fields below
                // are added only when present.
                mJsonDictionary["sessionId"] = builder.SessionId;

                if (builder.DeviceModel != null) {
                    this.mJsonDictionary["deviceModel"] = builder.DeviceModel;
                }

                if (builder.ClientId != null) {
                    // ClientId and DeviceMemoryMB are compared with null and then read through
                    // Value, so the dictionary holds the underlying value, not the nullable
                    // wrapper.
                    this.mJsonDictionary["clientId"] = builder.ClientId.Value;
                }

                if (builder.DeviceMemoryMB != null) {
                    this.mJsonDictionary["deviceMemoryMB"] = builder.DeviceMemoryMB.Value;
                }

                if (builder.CarrierName != null) {
                    this.mJsonDictionary["carrierName"] = builder.CarrierName;
                }

            }

            /// <summary>
            /// This is the Metric name and will be the same for all logs:
            /// 
            /// For LogPerformance: analytics_performance
            /// For LogLoadTime  :  analytics_load_time
            /// For LogCrash     :  analytics_crash
            /// </summary>
            public string Metric
            {
                // Null when the base constructor's validation failed.
                get { return mMetricName; }
            }

            public Dictionary<string, object> ToJson()
            {
                // Callers get the same dictionary instance, not a copy, so any change they make
                // shows up in this metric.
                return mJsonDictionary;
            }
        }

        private class LogPerformanceMetric : LogMetricBase
        {
            public LogPerformanceMetric(LogPerformanceBuilder builder) 
                : base("analytics_performance", builder)
            {
                // The single & runs both checks. frameTime and numberOfSamples are added only when
                // both pass, for example FrameTime 0 with NumberOfSamples 1; with 0 samples,
                // neither key is added.
                if (Preconditions.True(builder.FrameTime >= 0, "builder.FrameTime >= 0") & Preconditions.True(builder.NumberOfSamples > 0, "builder.NumberOfSamples > 0"))
                {
                    mJsonDictionary["frameTime"] = builder.FrameTime;
                    mJsonDictionary["numberOfSamples"] = builder.NumberOfSamples;
                }
            }
        }

        private class LogLoadTimeMetric : LogMetricBase
        {
            public LogLoadTimeMetric(LogLoadTimeBuilder builder) 
                : base("analytics_load_time", builder)
            {
                // A negative LoadTime leaves loadTime out but keeps the shared fields.
                if (Preconditions.True(builder.LoadTime >= 0, "builder.LoadTime >= 0"))
                {
                    mJsonDictionary["loadTime"] = builder.LoadTime;
                }
            }
        }

        private class LogCrashMetric : LogMetricBase
        {
            public LogCrashMetric(LogCrashBuilder builder) 
                : base("analytics_crash", builder)
            {
                // sessionDuration is written only together with a non-empty CrashInfo; it has no
                // check of its own.
                if (Preconditions.False(String.IsNullOrEmpty(builder.CrashInfo), "string.IsNullOrEmpty(builder.CrashInfo)"))
                {
                    mJsonDictionary["crashInfo"] = builder.CrashInfo;
                    mJsonDictionary["sessionDuration"] = builder.SessionDuration;
                }
            }
        }
    }
}
