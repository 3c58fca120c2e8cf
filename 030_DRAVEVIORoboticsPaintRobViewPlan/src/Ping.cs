using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.Net
{
    /// <summary>
    /// Pings a list of nodes in parallel; the browsers then scan only the nodes that answered.
    /// </summary>
    public static class Ping
    {
        /// <summary>One node answered (reached) or not.</summary>
        public delegate void SingleCompletedCallback(IPAddress node, bool reached);

        /// <summary>Every node has answered or timed out; validNodes are those that answered, in list order.</summary>
        public delegate void AllCompletedCallback(List<IPAddress> validNodes);

        /// <summary>
        /// Returns at once; the callbacks run on pool threads.
        /// </summary>
        public static void ping(List<IPAddress> nodes, int timeout, SingleCompletedCallback singleCompleted, AllCompletedCallback allCompleted)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                bool[] reached = new bool[nodes.Count];
                using (CountdownEvent pending = new CountdownEvent(nodes.Count + 1))
                {
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        int index = i;
                        ThreadPool.QueueUserWorkItem(p =>
                        {
                            try
                            {
                                using (var sender = new System.Net.NetworkInformation.Ping())
                                {
                                    reached[index] = sender.Send(nodes[index], timeout).Status == System.Net.NetworkInformation.IPStatus.Success;
                                }
                            }
                            catch (Exception ex)
                            {
                                RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                            }
                            if (singleCompleted != null)
                                singleCompleted(nodes[index], reached[index]);
                            pending.Signal();
                        });
                    }
                    pending.Signal();
                    pending.Wait();
                }
                List<IPAddress> valid = new List<IPAddress>();
                for (int i = 0; i < nodes.Count; i++)
                {
                    if (reached[i])
                        valid.Add(nodes[i]);
                }
                if (allCompleted != null)
                    allCompleted(valid);
            });
        }
    }
}
