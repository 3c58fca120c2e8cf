using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
    /// <summary>
    /// Collects actions and runs them in order on the GUI task scheduler; a failing action is
    /// logged and does not stop the ones after it.
    /// </summary>
    public class GUIQueue
    {
        public void ProcessQueue()
        {
            lock (_work)
            {
                // The lock is held only while the task is scheduled; inside the task, Count and
                // Dequeue run without the lock, at the same time as QueueGuiWork.
                Task.Factory.StartNew(() =>
                {
                    while (_work.Count > 0)
                    {
                        try
                        {
                            var action = _work.Dequeue();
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
