/*
 * Adapts tasks to the Begin/End asynchronous pattern. Each method returns a TaskCompletionSource
 * task that carries the caller's state, copies the source task's outcome into it on the default
 * scheduler, and then invokes the callback.
 */
using System;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal static class AsyncHelper
    {
		public static IAsyncResult AsApm<T>(this Task<T> task, AsyncCallback callback, object state)
		{
			if (task == null)
				throw new ArgumentNullException("task");
			var tcs = new TaskCompletionSource<T>(state);
			task.ContinueWith(t => {
				// Inner exceptions are copied so the result faults with the original exceptions,
				// not with an AggregateException wrapped inside another.
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(t.Result);
				// The callback runs only after the outcome is set, so an End call made from the
				// callback sees a completed task.
				if (callback != null)
					callback(tcs.Task);
			}, TaskScheduler.Default);
			return tcs.Task;
		}

		public static IAsyncResult AsApm(this Task task, AsyncCallback callback, object state)
		{
			if (task == null)
				throw new ArgumentNullException("task");
			var tcs = new TaskCompletionSource<object>(state);
			task.ContinueWith(t => {
				if (t.IsFaulted)
					tcs.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					tcs.TrySetCanceled();
				else
					tcs.TrySetResult(null);
				if (callback != null)
					callback(tcs.Task);
			}, TaskScheduler.Default);
			return tcs.Task;
		}
	}
}
