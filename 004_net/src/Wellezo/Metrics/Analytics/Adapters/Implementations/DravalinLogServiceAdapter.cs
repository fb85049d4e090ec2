/*
 * Turns builder objects into metric records and hands them to a Dravalin ILogService. Each Log
 * method wraps its builder in a private LogMetricBase subclass, whose constructor checks the
 * shared fields and fills a name-to-value dictionary that ToJson returns. LogMetric then either
 * sends that metric at once or, after StartBatch, holds it in a list that EndBatch sends in one
 * call. Begin-log events from the wrapped service are relayed through the base class until
 * ClearTelemetryEvents detaches them.
 */
using System.Collections.Generic;
using Wellezo.Core.ErrorHandling;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Log;
using LogServiceBase = Wellezo.Metrics.Analytics.Adapters.LogServiceBase;

namespace Wellezo.Metrics.Analytics.Adapters.Implementations
{
	/// <summary>
	/// Adapts a Dravalin ILogService to LogServiceBase, sending performance, load-time and crash metrics
	/// one by one or, between StartBatch and EndBatch, as a single capped batch.
	/// </summary>
	public class DravalinLogServiceAdapter : LogServiceBase
	{
	    /// <summary>
	    /// Wrapped service; every send goes through it, either singly in LogMetric or as a list in
	    /// EndBatch.
	    /// </summary>
	    private ILogService mLogService;
	    /// <summary>
	    /// True between StartBatch and EndBatch; it decides whether LogMetric sends a metric or
	    /// buffers it.
	    /// </summary>
	    private bool mBatchMode;
	    /// <summary>
	    /// Most metrics held at once while batching; the constructor defaults it to 500.
	    /// </summary>
	    private int mBatchLimit;
	    /// <summary>
	    /// Buffered metrics in arrival order, oldest first, so index 0 is the one dropped when the
	    /// list is full.
	    /// </summary>
	    private List<IPerformanceMetric> mPerformanceMetricsList = new List<IPerformanceMetric>();

    	public DravalinLogServiceAdapter(ILogService logService, int batchLimit = 500)
    	{
    	    this.mLogService = logService;
	        this.mBatchLimit = batchLimit;
            // Begin-log events are forwarded only when the service derives from the Dravalin
            // LogServiceBase; other ILogService implementations raise none here.
            var dravalinLogService = logService as Wellezo.Metrics.Analytics.Adapters.LogServiceBase;
            if (dravalinLogService != null)
            {
                dravalinLogService.BeginLog += this.RaiseBeginLog;
                dravalinLogService.BeginLogBatch += this.RaiseBeginLogBatch;
            }
    	}

        /// <summary>
        /// Unhooks the handlers attached in the constructor so the Dravalin service no longer keeps this
        /// adapter alive through its events.
        /// </summary>
        public override void ClearTelemetryEvents()
        {
            var dravalinLogService = this.mLogService as Wellezo.Metrics.Analytics.Adapters.LogServiceBase;
            if (dravalinLogService != null)
            {
                dravalinLogService.BeginLog -= this.RaiseBeginLog;
                dravalinLogService.BeginLogBatch -= this.RaiseBeginLogBatch;
            }
        }

	    public override void LogPerformance(LogPerformanceBuilder builder)
		{
		    var performanceMetric = new LogPerformanceMetric(builder);
		    this.LogMetric(performanceMetric);
		}

        public override void LogLoadTime(LogLoadTimeBuilder builder)
        {
            var logLoadTimeMetric = new LogLoadTimeMetric(builder);
            this.LogMetric(logLoadTimeMetric);
        }

        public override void LogCrash(LogCrashBuilder builder)
        {
            var logCrashMetric = new LogCrashMetric(builder);
            this.LogMetric(logCrashMetric);
        }

	    /// <summary>
	    /// In batch mode the list acts as a bounded queue: with the default limit of 500, the 501st
	    /// metric removes the first one buffered, so the list keeps the 500 newest. Outside batch
	    /// mode the metric goes straight to the service, and nothing here waits for or inspects the
	    /// outcome.
	    /// </summary>
	    private void LogMetric(IPerformanceMetric metric)
	    {
	        if (this.mBatchMode)
	        {
	            // If we reached the performance metrics list limit remove oldest item from the list.
	            if (this.mPerformanceMetricsList.Count >= this.mBatchLimit)
	            {
	                this.mPerformanceMetricsList.RemoveAt(0);
	            }
	            this.mPerformanceMetricsList.Add(metric);
	        }
        	else
	        {
	            this.mLogService.LogPerformance(metric).IgnoreErrors();
	        }
	    }

	    /// <summary>
	    /// Enters batch mode only when not already in it; Preconditions.False reports whether
	    /// mBatchMode was false, so a second StartBatch leaves the buffer and the flag as they are.
	    /// </summary>
	    public override void StartBatch()
		{
		    if (Preconditions.False(this.mBatchMode, "mBatchMode"))
		    {
                this.mBatchMode = true;
		    }
		}

        /// <summary>
        /// Leaves batch mode only if it was entered. A non-empty buffer goes out in one
        /// LogPerformance call and is then cleared; an empty buffer sends nothing, but batch mode
        /// still ends.
        /// </summary>
        public override void EndBatch()
        {
            if (Preconditions.True(this.mBatchMode, "mBatchMode"))
            {
                if (this.mPerformanceMetricsList.Count != 0)
                {
                    this.mLogService.LogPerformance(this.mPerformanceMetricsList).IgnoreErrors();
                    this.mPerformanceMetricsList.Clear();
                }
                this.mBatchMode = false;
            }
        }

		/// <summary>
		/// Shared base for the three metric kinds: it holds the metric name and the dictionary that
		/// ToJson hands out, which each subclass extends with its own keys.
		/// </summary>
		private abstract class LogMetricBase : IPerformanceMetric
		{
		    private string mMetricName;
            protected Dictionary<string, object> mJsonDictionary = new Dictionary<string, object>();

		    protected LogMetricBase(string metricName, LogBuilderBase builder)
		    {
                // The checks are joined with the non-short-circuit &, so every one runs and
                // reports even after an earlier one fails. Fields are filled only when all of them
                // pass; otherwise the name stays null and the dictionary stays empty, and a
                // subclass can add only its own keys.
                if (Preconditions.False(string.IsNullOrEmpty(builder.Category), "string.IsNullOrEmpty(builder.Category)")
                    & Preconditions.False(string.IsNullOrEmpty(builder.GamePhase), "string.IsNullOrEmpty(builder.GamePhase)")
                    & Preconditions.False(string.IsNullOrEmpty(builder.AppVersion), "string.IsNullOrEmpty(builder.AppVersion)")
                    & Preconditions.True(builder.MemoryUsageMB >= 0, "builder.MemoryUsageMB >= 0"))
                {
                    this.mMetricName = metricName;
                    this.mJsonDictionary["category"] = builder.Category;
                    this.mJsonDictionary["gamePhase"] = builder.GamePhase;
                    this.mJsonDictionary["appVersion"] = builder.AppVersion;
                    this.mJsonDictionary["memUsageMB"] = builder.MemoryUsageMB;
                    // sessionId is written even when null, unlike the optional fields below, which
                    // are left out when unset.
                    this.mJsonDictionary["sessionId"] = builder.SessionId;
                    if (builder.DeviceModel != null)
                    {
                        this.mJsonDictionary["deviceModel"] = builder.DeviceModel;
                    }
                    if (builder.ClientId.HasValue)
                    {
                        this.mJsonDictionary["clientId"] = builder.ClientId.Value;
                    }
                    if (builder.DeviceMemoryMB.HasValue)
                    {
                        this.mJsonDictionary["deviceMemoryMB"] = builder.DeviceMemoryMB.Value;
                    }
                    if (builder.CarrierName != null)
                    {
                        this.mJsonDictionary["carrierName"] = builder.CarrierName;
                    }
                }
		    }

		    public string Metric
		    {
                get
                {
                    return this.mMetricName;
                }
		    }

            /// <summary>
            /// Returns the dictionary itself, not a copy, so changes the caller makes to it show up
            /// in this metric.
            /// </summary>
            public Dictionary<string, object> ToJson()
            {
                return this.mJsonDictionary;
            }
		}

		private class LogPerformanceMetric : LogMetricBase
		{
            public LogPerformanceMetric(LogPerformanceBuilder builder)
                :base("analytics_performance", builder)
            {
                // Frame time may be zero but the sample count must be at least one; both checks
                // run, and both keys are added only when both pass.
                if (Preconditions.True(builder.FrameTime >= 0, "builder.FrameTime >= 0")
                    & Preconditions.True(builder.NumberOfSamples > 0, "builder.NumberOfSamples > 0"))
                {
                    this.mJsonDictionary["frameTime"] = builder.FrameTime;
                    this.mJsonDictionary["numberOfSamples"] = builder.NumberOfSamples;
                }
			}
		}

	    private class LogLoadTimeMetric : LogMetricBase
	    {
            public LogLoadTimeMetric(LogLoadTimeBuilder builder)
                :base("analytics_load_time", builder)
            {
                // A zero load time passes; only a negative one leaves loadTime out.
                if (Preconditions.True(builder.LoadTime >= 0, "builder.LoadTime >= 0"))
                {
                    this.mJsonDictionary["loadTime"] = builder.LoadTime;
                }
            }
	    }

	    private class LogCrashMetric : LogMetricBase
	    {
            public LogCrashMetric(LogCrashBuilder builder)
                :base("analytics_crash", builder)
            {
                // crashInfo must be non-empty; sessionDuration is added along with it and is not
                // checked.
                if (Preconditions.False(string.IsNullOrEmpty(builder.CrashInfo), "string.IsNullOrEmpty(builder.CrashInfo)"))
                {
                    this.mJsonDictionary["crashInfo"] = builder.CrashInfo;
                    this.mJsonDictionary["sessionDuration"] = builder.SessionDuration;
                }
            }
		}
	}
}
