using System;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI
{
    /// <summary>
    /// Helpers to run work on a control's UI thread.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Queues <paramref name="action"/> on the control's UI thread, unless the control is
        /// disposed, and skips it if the control is disposed before it runs. A control without a
        /// window handle has no UI thread yet, so the action then runs at once.
        /// </summary>
        public static void BeginInvokeCheckDisposed(this Control control, Action action)
        {
            if (control == null || control.IsDisposed || control.Disposing)
            {
                return;
            }
            if (!control.IsHandleCreated)
            {
                action();
                return;
            }
            try
            {
                control.BeginInvoke((MethodInvoker)delegate
                {
                    if (!control.IsDisposed && !control.Disposing)
                    {
                        action();
                    }
                });
            }
            catch (InvalidOperationException)
            {
                // The handle was destroyed between the check and the call.
            }
        }

        /// <summary>
        /// Runs <paramref name="action"/> on the control's UI thread and waits for it.
        /// </summary>
        public static void InvokeIfNeeded(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger
{
    /// <summary>
    /// Logs an exception to the internal log.
    /// </summary>
    public static class ExceptionExtensions
    {
        public static void LogException(this Exception ex)
        {
            Internal.LogException(ex);
        }

        public static void LogExceptionAsDebug(this Exception ex)
        {
            Internal.LogExceptionAsDebug(ex);
        }
    }
}
