/*
 * Runs a batch of jobs and reports back through a callback that takes a bool.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
    public delegate void RunJobRetryDelegate<T>(IEnumerable<T> jobs, Action<bool> callbackWithRetry);
}
