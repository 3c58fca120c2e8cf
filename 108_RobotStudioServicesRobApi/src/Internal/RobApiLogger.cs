using System;

namespace RobotStudio.Services.RobApi.Internal
{
    /// <summary>
    /// Used internally in the API in order to communicate information with the API client. 
    /// </summary>
    public static class RobApiLogger
    {
        /// <summary>
        /// Write to the API Log
        /// </summary>
        /// <param name="text">text with information to write to the client in time of execution.</param>
        public static void WriteLine(string text)
        {
            // No callback means log text is dropped. The callback runs on the caller's thread, and
            // any exception it throws reaches the API code that logged.
            if (Callback != null)
            {
                Callback(text);
            }
        }
        /// <summary>
        /// Setting a callback to get delegated information in during runtime in the api. Used to log information.
        /// </summary>
        public static Action<string> Callback { get; set; }
    }
}
