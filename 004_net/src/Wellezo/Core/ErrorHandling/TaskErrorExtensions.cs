using System.Threading.Tasks;

namespace Wellezo.Core.ErrorHandling
{
    public static class TaskErrorExtensions
    {
        /// <summary>
        /// Observes the task's exception, so a failure is dropped rather than reported as
        /// unobserved.
        /// </summary>
        public static Task IgnoreErrors<T>(this Task<T> task)
        {
            return task.ContinueWith(t =>
            {
                var ignored = t.Exception;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
