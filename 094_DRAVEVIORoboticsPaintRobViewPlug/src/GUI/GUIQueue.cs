/*
 * Collects GUI actions from any thread in a locked queue. ProcessQueue drains it in one task run
 * on the GUI task scheduler, logging each failing action and continuing with the rest. Work queued
 * after a drain has ended waits for the next ProcessQueue call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    public class GUIQueue
    {
        public void ProcessQueue()
        {
            lock (_work)
            {
                // The lock is held while the task is scheduled; inside the task, Count and
                // Dequeue take the lock again, and each action runs outside it.
                Task.Factory.StartNew(() =>
                {
                    // The loop ends only when the queue is found empty, so work queued during a
                    // drain is also run.
                    while (true)
                    {
                        try
                        {
                            Action action;
                            lock (_work)
                            {
                                if (_work.Count == 0)
                                    break;
                                action = _work.Dequeue();
                            }
                            // Runs outside the lock so other threads can queue work while a slow
                            // action executes.
                            action();
                        }
                        catch (Exception ex)
                        {
                            Logger.Internal.LogException(ex);
                        }
                    }
                }, System.Threading.CancellationToken.None, TaskCreationOptions.None, RobView.API.GUI.GuiTaskScheduler);
            }
        }

        public void QueueGuiWork(Action work)
        {
            lock (_work)
            {
                _work.Enqueue(work);
            }
        }

        private Queue<Action> _work = new Queue<Action>();
    }
}
