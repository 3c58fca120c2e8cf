/*
 * Polls connected robot controllers for RFID log files and passes each file's stream, with the
 * controller's robot serial and system name, to RfidFileParser. The constructor first probes the
 * database and runs migrations when the probe fails. It then starts a timer that calls the static
 * CheckForFileChanges after one minute and every five minutes after that. SetTimer changes the
 * period, and StartRead runs the same check on a thread-pool thread when asked.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Data.Entity.Migrations;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    internal class FileDownload
    {
        /// <summary>
        /// Created with only a callback, so the timer stays idle until Change gives it a due time.
        /// </summary>
        Timer _checkForChangeTimer = new Timer(CheckForFileChanges);
        public FileDownload()
        {
            _checkForChangeTimer.Change
                (TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5));
            RunMigrationsIfNeeded();
        }

        /// <summary>
        /// The next call always comes one minute after SetTimer, whatever the new period;
        /// Timer.Change rejects negative periods, and a period of zero leaves only that single
        /// call.
        /// </summary>
        public void SetTimer(int minutes)
        {
            // Change timer to interval equal to the minutes property
            _checkForChangeTimer.Change
                (TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(minutes));
        }
        void RunMigrationsIfNeeded()
        {
            try
            {
                using (var db = RfidContext.GetContext())
                {
                    // The result is never read; the query is there to touch the database so that a
                    // schema mismatch surfaces as InvalidOperationException.
                    bool empty = db.RfId.FirstOrDefault() == null;
                }
            }
            catch (InvalidOperationException invOpEx)
            {
                try
                {
                    Internal.LogExceptionAsDebug(invOpEx);
                    //runmigrations
                    var dbmigrator = new DbMigrator(new Migrations.Configuration());
                    dbmigrator.Update();
                }
                catch (Exception ex)
                {
                    Internal.LogExceptionAsDebug(ex);
                }
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
            }
        }

        private static ManualResetEvent runningUpdate = new ManualResetEvent(true);
        private static void CheckForFileChanges(object state)
        {
            runningUpdate.WaitOne();
            try
            {
                foreach (IController c in (API.PlantStructure as IElement).GetAllElements<IController>())
                {
                    try
                    {
                        if (!c.Connected)
                            continue;
                        // Only top-level files in /logs whose names start with rfid; a null or
                        // empty result skips the controller.
                        var filesList = c.Replica.GetFiles("/logs", "rfid*", SearchOption.TopDirectoryOnly, false);
                        if (filesList == null || filesList.Count == 0)
                            continue;
                        // If reading RobotSerial fails, the exception lands in the per-controller
                        // catch below, so that controller is skipped for this run and the loop
                        // goes on.
                        string robotSerial = c.GetProperty("RobotSerial").ToString();
                        var systemName = c.SystemName;
                        foreach (var item in filesList)
                        {
                            RfidFileParser.ReadFileAndInsertIntoDb(item.GetReadStream(), robotSerial, systemName);
                        }
                    }
                    catch (Exception ex)
                    {
                        Internal.LogExceptionAsDebug(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside a single controller, such as walking the plant structure, are
                // logged at normal level rather than as debug.
                Internal.LogException(ex);
            }
            finally
            {
                runningUpdate.Set();
            }
        }

        internal async Task StartRead()
        {
            await Task.Run(() => FileDownload.CheckForFileChanges(null));
        }
    }
}
