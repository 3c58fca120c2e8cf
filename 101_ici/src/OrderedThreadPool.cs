/*
 * Runs queued actions one after another in enqueue order on thread pool threads. QueueUserWorkItem
 * starts a worker only when none is running. The worker drains the queue and, once it finds it
 * empty, clears _running under the same lock, so the next enqueue starts a new worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ici
{
    internal class OrderedThreadPool
    {
        static private Queue<Action> work = new Queue<Action>();
        static private bool _running = false;

        static public void QueueUserWorkItem(Action acion)
        {
            lock (work)
            {
                work.Enqueue(acion);
                if (!_running)
                {
                    _running = true;
                    ThreadPool.QueueUserWorkItem((o) => { RunWorkerLoop(); });
                }
            }
        }

        static private void RunWorkerLoop()
        {
            while (_running)
            {
                Action action;
                lock (work)
                {
                    if (work.Count > 0)
                        action = work.Dequeue();
                    else
                    {
                        _running = false;
                        break;
                    }
                }
                // A failing action is logged and the next one still runs.
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    DRAVEVIO.Robotics.Paint.Logging.Log.Exception(ex);
                }
            }
        }
    }
}
