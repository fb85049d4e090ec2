/*
 * Obsolete log package exposing a log service and separate batcher settings for logs and
 * performance metrics.
 */
using System;
using UBatcherSettings = Wellezo.Core.Util.BatcherSettings;
using LogServiceBase = Wellezo.Metrics.Analytics.Adapters.LogServiceBase;

namespace Wellezo.Dravalin.Services.Log
{
    [Obsolete("Use LogPackageBase base class instead")]
    public interface ILogServicePackage : IDisposable
    {
        LogServiceBase Service { get; }
        /// <summary>
        /// Logs and performance metrics are batched with separate settings.
        /// </summary>
        UBatcherSettings LogBatcherSettings { get; }
        UBatcherSettings PerformanceBatcherSettings { get; }
    }
}
