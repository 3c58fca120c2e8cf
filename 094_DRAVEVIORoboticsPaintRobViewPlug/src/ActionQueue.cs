/*
 * Runs queued actions in the background, either one at a time in order or, when built with a
 * concurrency above one, on a scheduler limited to that many parallel tasks. Queue adds an action
 * under a lock and starts a worker. RunJobs keeps pulling jobs through GetJob until the queue is
 * empty, logging each job's exception and carrying on.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
    public class ActionQueue
    {
        Queue<Action> _actions = new Queue<Action>();
        bool _running;
        object _lockObject = new object();
        LimitedConcurrencyLevelTaskScheduler _scheduler;

        public ActionQueue(int concurrency = 1)
        {
            // A value of 1 or less leaves _scheduler null, which selects the single-worker path in
            // Queue.
            if (concurrency > 1)
            {
                _scheduler = new LimitedConcurrencyLevelTaskScheduler(concurrency);
            }
        }

        internal void Queue(Action action)
        {
            lock (_lockObject)
            {
                _actions.Enqueue(action);

                if (_scheduler != null)
                {
                    Task.Factory.StartNew(
                        RunJobs,
                        null,
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        _scheduler
                        );
                }
                else 
                {
                    // _running ensures only one thread-pool worker drains the queue, so jobs run
                    // strictly in enqueue order.
                    if (!_running)
                    {
                        _running = true;
                        System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunJobs));
                    }
                }
            }
        }

        void RunJobs(object obj)
        {
            Action job;
            while ((job = GetJob()) != null)
            {
                try
                {
                    job();
                }
                catch (Exception e)
                {
                    PluginAPI.Logger.Internal.LogException(e);
                }
            }
        }

        Action GetJob()
        {
            lock (_lockObject)
            {
                if (_actions.Count == 0)
                {
                    // Clearing the flag inside the same lock as the empty check lets the next
                    // Queue call start a fresh worker without losing a job.
                    _running = false;
                    return null;
                }

                return _actions.Dequeue();
            }
        }
    }
}
