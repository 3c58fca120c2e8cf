/*
 * Runs queued delegates one at a time, in enqueue order, on a single long-running worker task.
 * Callers either fire and forget with Enqueue, whose failures go to
 * RobHostServices.OnInternalException, or use Run to get a Task that completes with the action's
 * outcome. An AutoResetEvent wakes the worker, which then drains the whole queue, so several Set
 * calls before it wakes cost only one pass.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    public class ActionQueue
    {
        private readonly Task _actionQueueProcessingTask;
        private readonly AutoResetEvent _event = new AutoResetEvent(false);
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private bool _quit;
        private bool _disposed;

        public ActionQueue()
        {
            _actionQueueProcessingTask = Task.Factory.StartNew(Process, TaskCreationOptions.LongRunning);
        }

        private void Process()
        {
            while (!_quit)
            {
                _event.WaitOne();

                while (_queue.TryDequeue(out var action))
                {
                    action();
                }
            }
        }

        public void Enqueue(Action action)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(ActionQueue));
            }

            _queue.Enqueue(() =>
            {
                try
                {
                    action();
                }
                catch(Exception ex)
                {
                    RobHostServices.OnInternalException(ex, true);
                }
            });

            _event.Set();
        }

        public Task Run(Action action)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(ActionQueue));
            }

            // RunContinuationsAsynchronously keeps awaiting code from continuing on the worker
            // thread, where it would hold up later queued actions.
            var tcs = new TaskCompletionSource<Object>(TaskCreationOptions.RunContinuationsAsynchronously);

            _queue.Enqueue(() =>
            {
                try
                {
                    action();
                    tcs.TrySetResult(null);
                }
                catch (Exception ex)
                {
                    // GetBaseException unwraps nested wrappers so the awaiting caller sees the
                    // innermost error.
                    tcs.TrySetException(ex.GetBaseException());
                }
            });

            _event.Set();

            return tcs.Task;
        }

        public async Task DisposeAsync()
        {
            _disposed = true;

            // The worker sets the quit flag itself as an ordinary queued item, so everything
            // queued before disposal still runs. The event is disposed only after the worker has
            // finished.
            _queue.Enqueue(() => _quit = true);
            _event.Set();

            await _actionQueueProcessingTask.ConfigureAwait(false);
            _event.Dispose();
        }
    }
}
