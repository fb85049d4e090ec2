using System;
using System.Threading.Tasks;

namespace Wellezo.Core.Tasks
{
    /// <summary>
    /// Continuations that run once a task has ended, whatever its outcome.
    /// </summary>
    public static class TaskExtensions
    {
        public static Task Callback<T>(this Task<T> task, Action<Task<T>> callback)
        {
            return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
        }

        public static Task<TResult> Callback<T, TResult>(this Task<T> task, Func<Task<T>, TResult> callback)
        {
            return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously);
        }

        /// <summary>
        /// The task that the callback returns, unwrapped, so a callback can pass the same task on.
        /// </summary>
        public static Task<TResult> Callback<T, TResult>(this Task<T> task, Func<Task<T>, Task<TResult>> callback)
        {
            return task.ContinueWith(callback, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
        }

        /// <summary>
        /// Maps a successful task through the callback; a faulted or cancelled task gives a task
        /// that is faulted or cancelled the same way, and the callback does not run.
        /// </summary>
        public static Task<TResult> CallbackOrForwardErrors<TResult>(this Task task, Func<Task, TResult> callback)
        {
            var source = new TaskCompletionSource<TResult>();
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    source.SetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    source.SetCanceled();
                }
                else
                {
                    try
                    {
                        source.SetResult(callback(t));
                    }
                    catch (Exception e)
                    {
                        source.SetException(e);
                    }
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            return source.Task;
        }
    }
}
