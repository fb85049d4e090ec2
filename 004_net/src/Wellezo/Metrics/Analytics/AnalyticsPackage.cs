/*
 * Builds one shared state from the settings, track service and preferences, then layers hooks, a
 * sampler seeded with the settings' TrackNonCritical flag, telemetry and the service on top of it,
 * and hands them out until disposal. The service receives every other component, and telemetry
 * receives the shared state and hooks. Construction therefore runs from dependencies to
 * dependents, and disposal runs in exact reverse.
 */
using Wellezo.Core.ErrorHandling;

namespace Wellezo.Metrics.Analytics
{
    public class AnalyticsPackage : AnalyticsPackageBase
    {
        public AnalyticsPackage(AnalyticsSettings settings,
            Wellezo.Metrics.Analytics.Adapters.TrackServiceBase trackService,
            Wellezo.Core.Util.PreferencesBase preferences)
        {
            // The non-short-circuit | makes every NotNull check run, so each null argument is
            // reported. If any check fails, the constructor returns early and all component fields
            // stay null.
            if (!Preconditions.NotNull(settings, "settings") |
                !Preconditions.NotNull(trackService, "trackService") |
                !Preconditions.NotNull(preferences, "preferences"))
            {
                return;
            }

            mSharedState = new SharedState(settings, trackService, preferences);
            mHooks = new AnalyticsHooks();
            mSampler = new AnalyticsSampler(settings.TrackNonCritical);
            mTelemetry = new AnalyticsTelemetry(mSharedState, mHooks);
            mService = new AnalyticsService(mSharedState, mHooks, mSampler, mTelemetry, null);
        }

        public override AnalyticsServiceBase AnalyticsService
        {
            // Once disposed, the check fails and the getter yields null instead of a disposed
            // component; the other three getters follow the same rule.
            get { return Preconditions.False(mDisposed, "AnalyticsPackage was already disposed when getting AnalyticsService") ? mService : null; }
        }

        public override AnalyticsHooksBase AnalyticsHooks
        {
            get { return Preconditions.False(mDisposed, "AnalyticsPackage was already disposed when getting AnalyticsHooks") ? mHooks : null; }
        }

        public override AnalyticsSamplerBase AnalyticsSampler
        {
            get { return Preconditions.False(mDisposed, "AnalyticsPackage was already disposed when getting AnalyticsSampler") ? mSampler : null; }
        }

        public override AnalyticsTelemetryBase AnalyticsTelemetry
        {
            get { return Preconditions.False(mDisposed, "AnalyticsPackage was already disposed when getting AnalyticsTelemetry") ? mTelemetry : null; }
        }

        protected override void Dispose(bool disposing)
        {
            if (!mDisposed)
            {
                mDisposed = true;
                // A null mService means the constructor returned early, so there is nothing to
                // dispose. mDisposed is set first, so a repeated call does nothing.
                if (disposing && mService != null)
                {
                    mService.Dispose();
                    mTelemetry.Dispose();
                    mSampler.Dispose();
                    mHooks.Dispose();
                    mSharedState.Dispose();
                }
            }
        }

        private readonly SharedState mSharedState;
        private readonly AnalyticsService mService;
        private readonly AnalyticsHooks mHooks;
        private readonly AnalyticsSampler mSampler;
        private readonly AnalyticsTelemetry mTelemetry;
        private bool mDisposed;
    }
}
