/*
 * Keeps one ActionQueue per string key, created on first use, and forwards work to it; the
 * concurrency argument only takes effect when a key's queue is first created.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
    public class ActionQueueHelper
    {
        private static Dictionary<string, ActionQueue> _workerQueues = new Dictionary<string, ActionQueue>();

        public static void QueueWork(Action action, string key, int concurrency = 1)
        {
            lock (_workerQueues)
            {
                if (!_workerQueues.ContainsKey(key))
                {
                    _workerQueues.Add(key, new ActionQueue(concurrency));
                }

                _workerQueues[key].Queue(action);
            }
        }
    }
}
