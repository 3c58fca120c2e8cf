using System;
using System.Linq;
using System.IO;
using System.Threading;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Discovery;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    /// <summary>
    /// Helper class PC SDK. Wrapper area is kept minimal and define specific functionality for RobView.
    /// Functions using exceptions are handled here and not in the caller.
    /// </summary>
    internal class PcSdkHelper
    {
        private static NetworkScanner _netScanner = null;
        private static Thread _cleanUpThread;
      
        /// <summary>
        /// One scanner is shared by every caller in the process.
        /// </summary>
        static PcSdkHelper()
        {
            _netScanner = new NetworkScanner();
        }

        public static NetworkScanner NetScanner
        {
            get 
            {
                return _netScanner;
            }
        }

        /// <summary>
        /// Retrieves the info object from an IP address 
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public static ControllerInfo GetControllerInfoFromIp( string ip )
        {
            // A full network scan runs on every lookup, so each call costs a scan.
            _netScanner.Scan();

            // Checked after the scan because the scan path is the one leaving temp files behind.
            if (NeedToCleanUpTemp() == true)
            {
                 CleanUpTempFolder();
            }

            // Matches on the textual IP address; returns null when no scanned controller has that
            // address. ToArray takes a snapshot of the list before filtering. A node given as
            // host:port (the port of its web service) is found by its host.
            string host = ip.Split(':')[0];
            return _netScanner.Controllers.ToArray().Where( x => x.IPAddress.ToString() == host ).FirstOrDefault();
        }

        /// <summary>
        /// This is a workaround for an SDK bug. For evert call to GetControllerInfo a temp file is created and never cleaned.
        /// This will result in a exception thown when we reach a maximum value. 
        /// </summary>
        private static bool NeedToCleanUpTemp()
        {
            string tempPath = Path.GetTempPath();
            // Searches the temp folder and every folder below it, so the count can include files
            // not left behind by the scanner.
            string[] files;
            try
            {
                files = Directory.GetFiles(tempPath,"tmp*.tmp",SearchOption.AllDirectories);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            // The limit is a file count: 65001 or more matching files triggers a cleanup.
            if (files.Count() > 65000)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This is a workaround for an SDK bug. For evert call to GetControllerInfo a temp file is created and never cleaned.
        /// This will result in a exception thown when we reach a maximum value. 
        /// </summary>
        private static void CleanUpTempFolder()
        {
            string tempPath = Path.GetTempPath();
            // The file list is read again here rather than reused from NeedToCleanUpTemp, so it
            // reflects the folder at cleanup time.
            string[] files = Directory.GetFiles(tempPath, "tmp*.tmp", SearchOption.AllDirectories);
            int i = 0;
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                    // Only successful deletes count; files that cannot be deleted are skipped and
                    // do not use up the batch.
                    i++;
                    // Stops after 501 deletions, so one call trims the folder in batches rather
                    // than emptying it.
                    if (i > 500)
                    {
                        break;
                    }
                }
                catch (System.Exception)
                {
                    Console.WriteLine(string.Format("File could not be deleted: {0}",file));
                }
            }
        }
    }
}
