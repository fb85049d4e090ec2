/*
 * Declares the contract for objects that attach to analytics hooks and telemetry through Bind and
 * detach from the hooks through Unbind; the type is marked obsolete.
 */
using System;
using Wellezo.Core.Util;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// User Acquisition Adapter.
    /// </summary>
    [Obsolete("This class will be removed with a build option 'user_acquisition' in order to remove dependencies between User Acquisition and Analytics. In perspective will be using SocialEngine for binding.")]
    public abstract class UserAcquisitionAdapterBase
    {
        internal abstract void Bind(AnalyticsHooksBase analyticsHooks, AnalyticsTelemetryBase telemetry);
        internal abstract void Unbind(AnalyticsHooksBase analyticsHooks);
    }
}
