/*
 * Wraps the service controller for the database service, whose name comes from
 * DatabaseBrokerFactory.Settings, to report its state and start it on demand. The static serviceEx
 * flag links the calls. GetService raises it when it cannot build a controller, GetStatus clears
 * it before each lookup, and Start refuses to run while it is set.
 */
using Logger = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System;
using System.ServiceProcess;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Database
{
    internal class DatabaseService
    {
        static bool serviceEx;

        public static void Start()
        {
            ServiceController service = GetService();

            if (service == null || serviceEx)
                throw new RobViewDatabaseException("Database service is not available");

            // Any state other than Running, including one that is still starting, leads to a Start
            // call. An InvalidOperationException from it is logged and not passed on.
            if (service.Status != ServiceControllerStatus.Running)
            {
                try
                {
                    service.Start();
                    // Polls every 10 ms until the service reports Running or Stopped. A
                    // further 2 s pause follows before returning.
                    ServiceControllerStatus status;
                    // A new controller is fetched on each poll because a ServiceController keeps
                    // the status it last read until it is refreshed.
                    while ((status = GetService().Status) != ServiceControllerStatus.Running && status != ServiceControllerStatus.Stopped) // kan bli hppsanning for allt som heter Ms... safe is sorry...
                    {
                        Thread.Sleep(10);
                    }
                    Thread.Sleep(2000);

                }
                catch (InvalidOperationException ioe)
                {
                    Logger.Internal.LogException(ioe);
                }
            }
        }

        public static DatabaseServiceStatus GetStatus()
        {
            try
            {
                // Cleared first so the check below sees only a failure from this lookup.
                serviceEx = false;
                ServiceController service = GetService();
                // No controller after a failed build gives Unknown, and no controller otherwise
                // gives Missing. Running gives Running, and every other state, for example Paused
                // or StartPending, is reported as Stopped. If reading Status throws, the result is
                // Unknown.
                if (serviceEx && service == null)
                {
                    return DatabaseServiceStatus.Unknown;
                }
                else if (service == null)
                {
                    return DatabaseServiceStatus.Missing;
                }
                else if (service.Status == ServiceControllerStatus.Running)
                    return DatabaseServiceStatus.Running;
                else
                    return DatabaseServiceStatus.Stopped;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                return DatabaseServiceStatus.Unknown;
            }
        }

        private static ServiceController GetService()
        {
            try
            {
                return new ServiceController(DatabaseBrokerFactory.Settings.ServiceName);
            }
            catch (Exception ex)
            {
                serviceEx = true;
                Logger.Internal.LogException(ex);
                return null;
            }
        }
    }
}
