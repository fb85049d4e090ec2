/*
 * Handle to a pending timer, used to cancel it or restart it with a new time.
 */
using System;

namespace Wellezo.Core.Util
{
    public interface ITimer
    {
        void Cancel();
        [Obsolete("Replaced by RestartWithTime(TimeSpan)")]
        void RestartWithTime(float newTime);
        void RestartWithTime(TimeSpan newTime);
    }
}
