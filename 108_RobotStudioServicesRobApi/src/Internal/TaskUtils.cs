using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    /// <summary>
    /// Helpers to build tasks from blocking code and to observe or wait for tasks.
    /// </summary>
    public static class TaskUtils
    {
        /// <summary>
        /// Runs body on the thread pool. body completes tcs; an exception from body faults it.
        /// The actions body adds to the list run afterwards, also when body failed.
        /// </summary>
        public static Task<T> Run<T>(Action<TaskCompletionSource<T>, List<Action>> body)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Task.Run(() =>
            {
                var actionsAfterResult = new List<Action>();
                try
                {
                    body(tcs, actionsAfterResult);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(Unwrap(ex));
                }
                foreach (var action in actionsAfterResult)
                    Helper.SafeCallback(action);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Runs action on the calling thread and returns its outcome as a completed task.
        /// </summary>
        public static Task RunSync(Action action)
        {
            try
            {
                action();
                return Task.FromResult<object>(null);
            }
            catch (Exception ex)
            {
                return Fail(ex);
            }
        }

        public static Task<T> RunSync<T>(Action<TaskCompletionSource<T>> body)
        {
            var tcs = new TaskCompletionSource<T>();
            try
            {
                body(tcs);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
            return tcs.Task;
        }

        public static Task Fail(Exception ex)
        {
            return Fail<object>(ex);
        }

        public static Task<T> Fail<T>(Exception ex)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(ex);
            return tcs.Task;
        }

        /// <summary>
        /// Reports a failure of task to RobHostServices instead of leaving it unobserved.
        /// </summary>
        public static async void Observe(Task task, bool logToOutput = true)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                RobHostServices.OnInternalException(ex, logToOutput);
            }
        }

        /// <summary>
        /// True when task completes within millisecondsTimeout (-1 waits for ever); false on
        /// timeout. A failed task rethrows; cancellation throws OperationCanceledException.
        /// </summary>
        public static async Task<bool> WaitAsync(Task task, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            var delay = Task.Delay(millisecondsTimeout, cancellationToken);
            var first = await Task.WhenAny(task, delay).ConfigureAwait(false);
            if (first == task)
            {
                await task.ConfigureAwait(false);
                return true;
            }
            cancellationToken.ThrowIfCancellationRequested();
            return false;
        }

        private static Exception Unwrap(Exception ex)
        {
            return (ex as AggregateException)?.Flatten().InnerExceptions.Count == 1 ? ((AggregateException)ex).Flatten().InnerException : ex;
        }
    }
}
