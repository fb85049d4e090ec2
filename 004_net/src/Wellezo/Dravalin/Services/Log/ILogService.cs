/*
 * Disposable log service that sends single entries or batches of entries and of performance
 * metrics.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Result = Wellezo.Core.Util.Result;

namespace Wellezo.Dravalin.Services.Log
{
    public interface ILogService : IDisposable
    {
        bool IsDisposed { get; }

        /// <summary>
        /// A single call returns a Result, and the enumerable overloads return a LogBatchResult.
        /// </summary>
        Task<Result> Log( string level, Dictionary<string, string> entry );
        Task<LogBatchResult> Log( IEnumerable<LogEntry> entries );
        
        /// <summary>
        /// Performance metrics follow the same single-or-batch pattern.
        /// </summary>
        Task<Result> LogPerformance( IPerformanceMetric metric );
        Task<LogBatchResult> LogPerformance( IEnumerable<IPerformanceMetric> metrics );
    }
}
