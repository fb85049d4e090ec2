using System;
using System.Threading.Tasks;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// A log-service call that has begun: the name of the method and the task of its outcome.
    /// </summary>
    public class LogEventArgs<T> : EventArgs
    {
        public LogEventArgs(string methodName, Task<T> logTask)
        {
            MethodName = methodName;
            LogTask = logTask;
        }

        public string MethodName { get; private set; }

        public Task<T> LogTask { get; private set; }
    }
}
