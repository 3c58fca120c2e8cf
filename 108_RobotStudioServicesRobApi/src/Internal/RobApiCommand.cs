/*
 * Wraps a TaskCompletionSource so pending commands of any result type can be cancelled through the
 * non-generic IRobApiCommand interface.
 */
using System.Threading.Tasks;
using RobotStudio.Services.RobApi;


namespace RobotStudio.Services.RobApi.Internal
{
    internal interface IRobApiCommand
    {
        void Cancel();
    }

    internal class RobApiCommand<T> : IRobApiCommand
    {
        TaskCompletionSource<T> _tcs;

        public RobApiCommand(TaskCompletionSource<T> tcs)
        {
            this._tcs = tcs;
        }

        public void Cancel()
        {
            // SetCanceled throws InvalidOperationException if the task has already completed, so
            // cancel only once, before any result is set.
            this._tcs.SetCanceled();
        }
    }
}
