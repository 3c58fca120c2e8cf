/*
 * Reads the controller's path-type environment variables and its storage devices into one object,
 * built only through Create. Each read blocks on its task's Result in sequence inside the delegate
 * given to TaskUtils.Run, and the result is set on the completion source only after every step has
 * run. On virtual controllers each path is then rewritten by FileUtils.FixEnvironmentVariablePath.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.Retained
{
    public class RobRetainedEnvironmentVars
    {
        /// <summary>
        /// Starts as an empty string so it is never null when the controller is too old to be asked
        /// or the read fails.
        /// </summary>
        public string Products { get; set; } = string.Empty;

        private RobRetainedEnvironmentVars()
        { }
        public string Temp { get; private set;}
        public string Internal { get; private set;}

        public string Home { get; private set; }
        public string System { get; set; }
        public string Release { get; set; }
        public string Backup { get; set; }
        public ReadOnlyCollection<RobStorageDevice> StorageDevices { get; private set; }

        internal static Task<RobRetainedEnvironmentVars> Create(RobControllerConnection conn)
        {
            return TaskUtils.Run<RobRetainedEnvironmentVars>(
                (tcs, finals) =>
                {
                    RobRetainedEnvironmentVars envInfo = new RobRetainedEnvironmentVars();
                    // A failure in any of these six reads is not caught here, so it leaves the
                    // delegate before SetResult is reached.
                    envInfo.Temp = conn.Controller.GetEnvironmentVariable("TEMP").Result;
                    envInfo.Internal = conn.Controller.GetEnvironmentVariable("INTERNAL").Result;
                    envInfo.Home = conn.Controller.GetEnvironmentVariable("HOME").Result;
                    envInfo.System = conn.Controller.GetEnvironmentVariable("SYSTEM").Result;
                    envInfo.Backup = conn.Controller.GetEnvironmentVariable("BACKUP").Result;
                    envInfo.Release = conn.Controller.GetEnvironmentVariable("RELEASE").Result;
                    // PRODUCTS is only read from 7.2.0 on; any error is ignored without being
                    // reported and the empty default stays.
                    if (conn.CheckVersion(7, 2, 0))
                    {
                        try
                        {
                            envInfo.Products = conn.Controller.GetEnvironmentVariable("PRODUCTS").Result;
                        }
                        catch { }

                    }
                    try
                    {
                        envInfo.StorageDevices = new ReadOnlyCollection<RobStorageDevice>(conn.Controller.GetStorageDevices().Result);
                    }
                    catch (Exception ex)
                    {
                        RobHostServices.OnInternalException(ex);
                        // Replaces a failed read with an empty collection, so StorageDevices is
                        // never null after Create.
                        envInfo.StorageDevices = new ReadOnlyCollection<RobStorageDevice>(Array.Empty<RobStorageDevice>());
                    }
                    // Fix VC paths - rw is mapped into c:\virtualcontrollers\<vcname>
                    if (conn.ControllerInfo.Type == RobCtrlType.VC)
                    {
                        // All seven paths, Products included, get the same rewrite; an unread
                        // Products is passed through as the empty string.
                        envInfo.Temp = FileUtils.FixEnvironmentVariablePath(envInfo.Temp);
                        envInfo.Internal = FileUtils.FixEnvironmentVariablePath(envInfo.Internal);
                        envInfo.Home = FileUtils.FixEnvironmentVariablePath(envInfo.Home);
                        envInfo.System = FileUtils.FixEnvironmentVariablePath(envInfo.System);
                        envInfo.Release = FileUtils.FixEnvironmentVariablePath(envInfo.Release);
                        envInfo.Backup = FileUtils.FixEnvironmentVariablePath(envInfo.Backup);
                        envInfo.Products = FileUtils.FixEnvironmentVariablePath(envInfo.Products);
                    }
                    tcs.SetResult(envInfo);
                });
        }
    }
}
