using RobotStudio.Services.RobApi.Internal;
using RobotStudio.Services.RobApi.Transport;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Desktop.Transport
{
    /// <summary>
    /// Provides support functions to robot applications.
    /// </summary>
    public class RobApiDesktopContextDirect : DefaultLocalRobApiContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Transport.RobApiDesktopContextDirect"/> class.
        /// </summary>
        public RobApiDesktopContextDirect() : base(false)
        {
        }

        /// <summary>
        /// Gets the netscan service.
        /// </summary>
        /// <returns>The netscan service.</returns>
        public override IRobNetscanProvider GetNetscan() => _netscanTask.Result;

        /// <summary>
        /// Static, so all instances share one netscan provider, started once per process.
        /// </summary>
        private static Task<IRobNetscanProvider> _netscanTask;

        /// <summary>
        /// Starts the netscan service, connecting to the daemon via
        /// direct TCP connection.
        /// </summary>
        static RobApiDesktopContextDirect()
        {
            _netscanTask = Task.Run(() =>
            {
                IRobApiContext ctx = null;
                try
                {
                    // The argument true makes this inner context start netscan over TCP; this
                    // class itself passes false to its base.
                    ctx = new DefaultLocalRobApiContext(true);
                }
                catch (Exception ex)
                {
                    RobHostServices.OnInternalException(ex, false);
                }

                // Start the netscan server may cause netscan restart, try again.
                if (ctx == null)
                {
                    // Wait for a while, the netscan started by daemon is not available immediately.
                    Thread.Sleep(1000);
                    // Only one retry; if it throws, the task faults and GetNetscan rethrows that
                    // error on every call.
                    ctx = new DefaultLocalRobApiContext(true);
                }
                // Only the netscan provider is kept; the inner context is not held after this
                // returns.
                return ctx.GetNetscan();
            });
        }
    }
}
