/*
 * Helpers for blocking on a task from a Windows Forms thread while its messages keep being pumped,
 * and for making a collection hold the same items as a source sequence. PumpingResult builds on
 * PumpingWait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace RobotStudio.API.Internal
{
    public static class ExtensionMethods
    {
        private const Int32 QS_ALLINPUT = 1279;
        private const Int32 MWMO_INPUTAVAILABLE = 4;

        [DllImport("user32.dll", SetLastError = false)]
        private static extern int MsgWaitForMultipleObjectsEx(int nCount, IntPtr pHandles,
            int dwMilliseconds, int dwWakeMask, int dwFlags);

        public static void PumpingWait(this Task task)
        {
            // Each pass runs pending messages, then sleeps up to 100 ms or until new input is
            // queued, so the thread stays responsive without spinning.
            while (!task.IsCompleted && (!task.IsCanceled && !task.IsFaulted))
            {
                Application.DoEvents();
                MsgWaitForMultipleObjectsEx(0, IntPtr.Zero, 100, QS_ALLINPUT, MWMO_INPUTAVAILABLE);
            }
            // The first inner exception is rethrown instead of the AggregateException.
            if (task.IsFaulted)
                throw task.Exception.InnerExceptions[0];

            if (task.IsCanceled)
                throw new TaskCanceledException(task);
        }

        public static T PumpingResult<T>(this Task<T> task)
        {
            PumpingWait(task);
            return task.Result;
        }

        public static void SyncFrom<T>(this ICollection<T> coll, IEnumerable<T> src, bool disposeItems = false)
        {
            foreach (var item in src)
                if (!coll.Contains(item))
                    coll.Add(item);
            // Removal runs over a snapshot because coll changes inside the loop; e.g. coll {a,b}
            // and src {b,c} end as {b,c}.
            foreach (var item in coll.ToArray())
                if (!src.Contains(item))
                {
                    if (disposeItems && item is IDisposable)
                        ((IDisposable)item).Dispose();
                    coll.Remove(item);
                }
        }
    }
}
