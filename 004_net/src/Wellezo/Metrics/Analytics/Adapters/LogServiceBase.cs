/*
 * Defines the builder field bags that callers fill for performance, load-time and crash metrics,
 * and the abstract log service that adapters implement. The base also carries two begin-log events
 * and protected raise methods whose signatures match those events, so a subclass can subscribe
 * them directly to another service's events and relay them.
 */
using System;
using Wellezo.Core.Platform;
using Wellezo.Core.Util;
using Wellezo.Dravalin.Services.Log;

namespace Wellezo.Metrics.Analytics.Adapters
{
	public abstract class LogBuilderBase
	{
		/// <summary>
		/// Category, GamePhase and AppVersion must be non-empty and MemoryUsageMB at least zero for
		/// the adapter's metrics to be filled; the nullable fields below are optional.
		/// </summary>
		public string Category;
        public string GamePhase;
		public string AppVersion;
		public double MemoryUsageMB;
        public string SessionId;
        public string DeviceModel;
        public Wellezo.Core.Platform.ClientId? ClientId;
        public double? DeviceMemoryMB;
        public string CarrierName;
	}

    public class LogPerformanceBuilder : LogBuilderBase
    {
        public double FrameTime;
        public int NumberOfSamples;
    }

    public class LogLoadTimeBuilder : LogBuilderBase
    {
        public double LoadTime;
    }

    public class LogCrashBuilder : LogBuilderBase
    {
        public string CrashInfo;
        public double SessionDuration;
    }

    public abstract class LogServiceBase
    {
        /// <summary>
        /// Raised when the wrapped service starts sending a single log, relayed from the Dravalin
        /// service by subclasses.
        /// </summary>
        public event EventHandler<LogEventArgs<Result>> BeginLog;

        protected void RaiseBeginLog(object sender, LogEventArgs<Result> e)
        {
            // With no subscribers the event is null and raising it does nothing.
            if (this.BeginLog != null)
            {
                this.BeginLog(sender, e);
            }
        }

        public event EventHandler<LogEventArgs<LogBatchResult>> BeginLogBatch;

        protected void RaiseBeginLogBatch(object sender, LogEventArgs<LogBatchResult> e)
        {
            if (this.BeginLogBatch != null)
            {
                this.BeginLogBatch(sender, e);
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses that hook events override it to detach them.
        /// </summary>
        public virtual void ClearTelemetryEvents()
        {
        }

        public abstract void LogPerformance(LogPerformanceBuilder builder);

        public abstract void LogLoadTime(LogLoadTimeBuilder builder);

        public abstract void LogCrash(LogCrashBuilder builder);

        public abstract void StartBatch();

        public abstract void EndBatch();
	}
}
