/*
 * Disposable job store: Init prepares it, Store adds jobs, BeginBatch returns an id and EndBatch
 * takes that id back. OnJobLoaded reports loaded jobs.
 */
using System;

namespace Wellezo.Dravalin.Services.Common
{
    public interface IBatchedJobStorage<TJob> : IDisposable
    {
        event EventHandler<JobEventArgs<TJob>> OnJobLoaded;

        bool IsDisposed { get; }

        void Init();
        void Store( TJob job );

        /// <summary>
        /// The int from BeginBatch is what EndBatch expects as its argument.
        /// </summary>
        int BeginBatch();
        void EndBatch( int batchId );
    }
}
