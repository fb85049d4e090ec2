/*
 * Runs a batch of jobs and takes a callback with no arguments.
 */
using System.Collections.Generic;

namespace Wellezo.Core.Util
{
    /// <summary>
    /// The callback has no parameters, so it carries no retry signal.
    /// </summary>
    public delegate void RunJobDelegate<T>(IEnumerable<T> jobs, System.Action callback);
}
