/*
 * Adds lifecycle hooks for processing start, heartbeats, and app pause and resume.
 */
namespace Wellezo.Metrics.Analytics
{
    public abstract class DefaultAnalyticsTelemetryBase : AnalyticsTelemetryBase
    {
        public abstract void BeginProcessing();
        public abstract void OnHeartBeat();
        public abstract void OnAppResumed();
        public abstract void OnAppPaused();
    }
}
