/*
 * Adds extension helpers: one exposes a RobCredentials object's network credentials, and the other
 * lets a Task run unawaited while still reporting its failure.
 */
using System.Net;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    public static class RobApiDesktopInternalExtensions
    {
        public static NetworkCredential GetNetworkCredentials(this RobCredentials cred)
        {
            return cred.NetworkCredentials;
        }

        /// <summary>
        /// Helper method to observe exceptions from Task
        /// </summary>
        internal static async void Observe(this Task task)
        {
            // Because the method is async void, callers cannot wait on it; any exception from the
            // task goes to OnInternalException with the flag true.
            try
            {
                await task;
            }
            catch (System.Exception e)
            {
                RobHostServices.OnInternalException(e, true);
            }
        }
    }
}
