/*
 * Runs a batch of jobs and reports back with a BatchRetryType.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
    /// <summary>
    /// The callback carries one of three outcomes: None, CountedRetry or UncountedRetry.
    /// </summary>
    public delegate void RunJobRetryTypeDelegate<T>(IEnumerable<T> jobs, Action<BatchRetryType> callbackWithRetry);
}
