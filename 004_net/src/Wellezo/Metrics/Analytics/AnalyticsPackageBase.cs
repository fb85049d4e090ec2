using System;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// A class to be extended which provides access to packaged services & APIs for analytics
    /// </summary>
    public abstract class AnalyticsPackageBase : IDisposable
    {
        /// <summary>
        /// Access to the service API for predefined metrics tracking
        /// </summary>
        public abstract AnalyticsServiceBase AnalyticsService { get; }

        /// <summary>
        /// Access to the hooks API for event handling when analytics occur
        /// </summary>
        public abstract AnalyticsHooksBase AnalyticsHooks { get; }

        /// <summary>
        /// Access to the sampler API which allows for event handling pre-analytics occurrence, allowing the user to modify tracking properties
        /// </summary>
        public abstract AnalyticsSamplerBase AnalyticsSampler { get; }

        /// <summary>
        /// Access to the telemetry API
        /// </summary>
        public abstract AnalyticsTelemetryBase AnalyticsTelemetry { get; }

        /// <summary>
        /// Standard dispose pattern: releases managed parts through Dispose(true). Finalization is
        /// then suppressed because nothing is left to clean up.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Subclasses must tolerate repeated calls. The disposing argument is false only when the
        /// call does not come from Dispose().
        /// </summary>
        protected abstract void Dispose(bool disposing);
    }
}
