/*
 * Polls the LCM items of each connected robot's IPS and folds their readings into a database
 * through LcmDataContext. On init the plugin checks the schema and starts a timer if the saved
 * RunLCM setting is true; LcmController's StartLoggerChanged event can also start the timer later.
 * Each tick stamps the time and calls ReadLcmData. ReadLcmData runs one pass on a worker task
 * guarded by a static busy flag: it keeps robot and item metadata in step with the IPS, detects
 * IPS restarts by the change in startup time, and adds each reading to a running value according
 * to the item's mode. At the end of a pass it raises LcmController's DataBaseUpdated.
 */
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Migrations;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm
{
    [PluginInfo("LCM Logger", null, null, null, Vendors.DRAVEVIO, CreationData.Default)]
    public class LcmLoggerPlugin : PluginBase
    {
        /// <summary>
        /// This is compared with TotalSeconds, so it means 360 seconds. The same tolerance applies
        /// to startup-time drift, to the gap since the last sample and to the PIB uptime.
        /// </summary>
        private const int POWER_CYCLE_LAPSE = 360;

        /// <summary>
        /// Only StartLogger creates the timer, and it creates it only once.
        /// </summary>
        private System.Threading.Timer _timer;

        /// <summary>
        /// Keeps StartLogger from creating a second timer when both OnPluginInit and
        /// StartLoggerChanged call it.
        /// </summary>
        private bool _running;

        public LcmLoggerPlugin()
        {
            InitializeComponent();
            // Lets LcmController.StartLogger, which saves RunLCM as true, start this plugin's
            // timer without reloading the plugin.
            LcmController.Current.StartLoggerChanged += Current_StartLoggerChanged;
        }

        private void Current_StartLoggerChanged(object sender, EventArgs e)
        {
            StartLogger();
        }

        protected override void OnPluginInit()
        {
            // The schema check runs before the timer starts, so the first tick finds the tables
            // already in place.
            CheckDBSchema();
            StartLogger();
        }

        /// <summary>
        /// Does nothing if the logger is already running or if the setting is missing or blank.
        /// bool.Parse throws on text that is neither true nor false; that exception is caught and
        /// logged. With "True" and the default interval, the timer first fires after 10000 ms and
        /// then every 300000 ms.
        /// </summary>
        internal void StartLogger()
        {
            if (_running)
            {
                return;
            }
            try
            {
                string value = API.Config.GetUserDataSetting("RunLCM");

                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                if (bool.Parse(value))
                {
                    // The interval is cast once here, so later changes to
                    // DatabaseUpdateIntervalInMs do not affect this timer.
                    _timer = new System.Threading.Timer(CheckForLcmData, null, 10 * 1000, (int)LcmController.DatabaseUpdateIntervalInMs);
                    _running = true;
                }
            }
            catch(Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        private void CheckDBSchema()
        {
            try
            {
                using (LcmDataContext dbcontext = LcmDataContext.GetContext())
                {
                    // Any query on LcmItems makes the context touch the database. If the query
                    // fails with InvalidOperationException, the schema is treated as out of date
                    // and the pending migrations in Configuration are applied. Other exceptions
                    // are only logged. An exception from migrator.Update itself is not caught here
                    // and leaves this method.
                    var tmp = dbcontext.LcmItems.FirstOrDefault();
                }
            }
            catch(InvalidOperationException ex)
            {
                Internal.LogExceptionAsDebug(ex);
                Configuration configuration = new Configuration();
                System.Data.Entity.Migrations.DbMigrator migrator = new System.Data.Entity.Migrations.DbMigrator(configuration);
                migrator.Update();
            }
            catch (Exception ex)
            {
                Internal.LogExceptionAsDebug(ex);
            }
        }

        private static void CheckForLcmData(object state)
        {
            // The stamp is taken before the pass, so DataBaseUpdated reports when the tick
            // started, not when the pass finished.
            _lastUpdated = DateTime.Now;
            ReadLcmData();
        }

        public static void ReadLcmData()
        {
            // If a pass is already running, this call is dropped. Otherwise a task is started, and
            // the method returns without waiting for it.
            lock(_lockObject)
            {
                if (_updateRunning)
                {
                    return;
                }
            }
            Task.Run(() =>
            {
                try
                {
                    lock (_lockObject)
                    {
                        _updateRunning = true;
                    }

                    foreach (var machine in PluginAPI.RobView.API.PlantStructure.GetAllElements<PluginAPI.PlantStructure.IMachine>())
                    {
                        if (machine.IPS == null) //Emulated robot
                        {
                            continue;
                        }

                        if (machine.IPS.Version < new Version("4.60.15.0"))
                        {
                            // SystemOutput not supported
                            continue;
                        }

                        if (!machine.IPS.Connected)
                        {
                            continue;
                        }

                        // Startup time and uptime are read once per machine, so every item of that
                        // machine is checked against the same values.
                        DateTime ipsStartupTime = machine.IPS.GetPibStartUpTime();
                        TimeSpan powerTime = machine.IPS.GetPibUpTime();
                        // This flag only limits the restart log message to one per machine per
                        // pass; the restart values are still applied to each item.
                        bool powerCycled = false;

                        using (LcmDataContext dbcontext = LcmDataContext.GetContext())
                        {
                            // Robots are matched by IPS name, and the display name is kept in step
                            // below. A new robot is saved right away, so it has a stored row
                            // before items refer to its RobotId.
                            var robot = dbcontext.Robots.FirstOrDefault(x => x.IpsName == machine.IPS.Name);

                            // This flag is set to true once a query succeeds, and set to false by
                            // the outer catch.
                            LcmController.Current.DbConnectionOK = true;

                            if (robot == null)
                            {
                                robot = new Data.Robot()
                                {
                                    Name = machine.Name,
                                    IpsName = machine.IPS.Name,
                                    Visible = true
                                };
                                dbcontext.Robots.Add(robot);
                                dbcontext.SaveChanges();
                            }

                            if (robot.Name != machine.Name)
                            {
                                Internal.LogDebugMessage("LcmLogger", "Robot machine name update");
                                robot.Name = machine.Name;
                                dbcontext.SaveChanges();
                            }

                            // At first the stopwatch times only the LcmItems fetch. After Reset,
                            // it adds up only the ReadValue calls over all items, and that total
                            // is logged after the item loop.
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            IList<ILcmItem> lcmItems = machine.IPS.LcmItems;
                            sw.Stop();
                            Internal.LogDebugMessage("LcmLogger", "Time to list all lcm items from IPS:{0}, {1} ms", robot.IpsName, sw.ElapsedMilliseconds);

                            // If the list is null, the robot is skipped for this pass, and
                            // SampleCounter is not incremented; continue still disposes the
                            // context.
                            if (lcmItems == null)
                            {
                                continue;
                            }

                            sw.Reset();

                            try
                            {
                                // SampleCounter is saved before any item. A concurrency conflict
                                // here skips the whole robot until the next pass.
                                robot.SampleCounter++;
                                dbcontext.SaveChanges();
                            }
                            catch(System.Data.Entity.Infrastructure.DbUpdateConcurrencyException ex)
                            {
                                //Retry next sample
                                Internal.LogExceptionAsDebug(ex);
                                continue;
                            }

                            foreach (var item in lcmItems)
                            {
                                try
                                {
                                    //Get metadata of lcm item from database, create if new lcm item
                                    var dbItem = dbcontext.LcmItems.FirstOrDefault(x => x.RobotId == robot.RobotId
                                               && x.LcmDeviceName == item.DeviceName
                                               && x.NodeName == item.NodeName
                                               && x.SignalNumber == item.SignalNumber
                                               && x.Mode == item.Mode
                                               && x.Variant == item.Variant);

                                    // Items are matched on robot, device, node, signal number,
                                    // mode and variant, so a change in any of these starts a new
                                    // metadata row. Limit and Unit are updated in place below.
                                    if (dbItem == null)
                                    {
                                        dbItem = new LcmItemMetadata(item);
                                        dbItem.RobotId = robot.RobotId;
                                        dbcontext.LcmItems.Add(dbItem);
                                        dbcontext.SaveChanges();
                                    }

                                    if (dbItem.Limit != item.Limit)
                                    {
                                        Internal.LogDebugMessage("LcmLogger", "Limit updated on lcm item: {0} from {1} to {2}", dbItem.Name, dbItem.Limit, item.Limit);
                                        dbItem.Limit = item.Limit;
                                        dbcontext.SaveChanges();
                                    }

                                    if (dbItem.Unit != item.Unit)
                                    {
                                        Internal.LogDebugMessage("LcmLogger", "Unit updated on lcm item: {0} from {1} to {2}", dbItem.Name, dbItem.Unit, item.Unit);
                                        dbItem.Unit = item.Unit;
                                        dbcontext.SaveChanges();
                                    }

                                    //Get current value for this particular lcm item
                                    dbItem.GetCurrent(dbcontext);

                                    //Create a new current data if there are none
                                    if (dbItem.Current == null)
                                    {
                                        dbItem.CreateNewHistory(dbcontext);
                                        // defaultTime marks a history record that has not yet
                                        // received its first reading; the check after ReadValue
                                        // looks for this mark.
                                        dbItem.Current.Created = defaultTime;
                                    }

                                    //If no startup time then reset
                                    if ((!dbItem.Current.StartupTime.HasValue) && dbItem.Current.Created != defaultTime)
                                    {
                                        // An existing record with no startup time makes the IPS
                                        // item reset. After a one-second wait, which blocks the
                                        // worker task, the record takes the current IPS startup
                                        // time.
                                        Internal.LogDebugMessage("LcmLogger", "Reset item {0} on machine {1}", dbItem.Name, robot.Name);
                                        item.Reset();
                                        System.Threading.Thread.Sleep(1000);
                                        dbItem.Current.StartupTime = ipsStartupTime;
                                    }

                                    sw.Start();
                                    //Read value from IPS
                                    double curVal = item.ReadValue();
                                    sw.Stop();

                                    // On the first reading of a new record, Created and
                                    // StartupTime both become the IPS startup time. The restart
                                    // check below then sees a zero delta, and SetStartupValue sets
                                    // the mean baseline.
                                    if ((!dbItem.Current.StartupTime.HasValue) && dbItem.Current.Created == defaultTime)
                                    {
                                        Internal.LogDebugMessage("LcmLogger", "New item {0} on machine {1}", dbItem.Name, robot.Name);
                                        dbItem.Current.Created = ipsStartupTime;
                                        dbItem.Current.StartupTime = ipsStartupTime;
                                        SetStartupValue(dbItem, curVal);
                                    }

                                    // A restart is counted only if the stored startup time differs
                                    // from the IPS startup time by more than 360 s, and either the
                                    // last sample is more than 360 s old or the PIB has been up
                                    // for less than 360 s. With the default 300 s interval the gap
                                    // alone stays under 360 s, so a recent restart is caught by
                                    // its short uptime. A drift with a recent sample and a long
                                    // uptime leaves StartupTime unchanged, and the same test runs
                                    // again on the next pass.
                                    TimeSpan pibStartupTimeDelta = ipsStartupTime - dbItem.Current.StartupTime.Value; //If > POWER_CYCLE_LAPSE then power cycle or IPS restarted
                                    TimeSpan timeSinceLastSample = DateTime.Now - dbItem.Current.LastUpdated; //If > POWER_CYCLE_LAPSE then power cycle or IPS restarted
                                    //Check for pc reboot or ips restart
                                    if (Math.Abs(pibStartupTimeDelta.TotalSeconds) > POWER_CYCLE_LAPSE)
                                    {
                                        //Consider the robot rebooted
                                        if ( (timeSinceLastSample.TotalSeconds > POWER_CYCLE_LAPSE) || (powerTime.TotalSeconds < POWER_CYCLE_LAPSE) )
                                        {
                                            if (!powerCycled)
                                            {
                                                Internal.LogDebugMessage("LcmLogger", "IPS restarted on machine {0}, deltaOnTime: {1}, deltaTimeSinceUpdate: {2}, upTime: {3},", robot.Name, pibStartupTimeDelta.ToString(), timeSinceLastSample.ToString(), powerTime.ToString());
                                                powerCycled = true;                                                
                                            }
                                            SetRestartValue(dbItem);
                                            dbItem.Current.StartupTime = ipsStartupTime;
                                        }
                                    }

                                    // SetRestartValue must run before this call, because a reset
                                    // ValueSinceStartupTime is what makes the first reading after
                                    // a restart count in full.
                                    UpdateTotalValue(dbItem, curVal);

                                    dbItem.Current.LastUpdated = DateTime.Now;

                                    dbcontext.SaveChanges();
                                }
                                catch (System.Data.Entity.Infrastructure.DbUpdateConcurrencyException ex)
                                {
                                    // A conflict on one item is logged, and the loop goes on to
                                    // the next item.
                                    Internal.LogExceptionAsDebug(ex);
                                    //Give it another try
                                }
                                catch (Exception ex)
                                {
                                    // Any other error on an item is logged, and the remaining
                                    // items of the robot are still processed.
                                    Internal.LogException(ex);
                                }
                            }
                            Internal.LogDebugMessage("LcmLogger", "Time to read value from all lcm items from IPS:{0}, {1} ms", robot.IpsName, sw.ElapsedMilliseconds);
                        }
                    }

                    if (LcmController.Current != null)
                    {
                        // The event is raised once per pass, after all machines, and carries the
                        // time stamped by the tick.
                        LcmController.Current.FireDatabaseUpdated(_lastUpdated);
                    }
                }
                catch (Exception ex)
                {
                    // An error outside the per-item handlers, such as a failed robot query, marks
                    // the database as unreachable and ends the pass; the remaining machines are
                    // skipped.
                    LcmController.Current.DbConnectionOK = false;
                    Internal.LogException(ex);
                }
                finally
                {
                    // Clearing the flag in finally lets the next tick run even after a failure.
                    lock (_lockObject)
                    {
                        _updateRunning = false;
                    }
                }
            });            
        }

        /// <summary>
        /// Folds one reading into the current history record. For time, cycle and sum, the IPS
        /// gives a running total since its startup, and only the change is added: with Value 1000,
        /// ValueSinceStartupTime 40 and a reading of 55, the delta is 15, so Value becomes 1015 and
        /// ValueSinceStartupTime becomes 55.
        /// </summary>
        private static void UpdateTotalValue(LcmItemMetadata dbItem, double curVal)
        {
            switch (dbItem.Mode)
            {
                case "time":
                case "cycle":
                case "sum":
                    {
                        //Total value is a logsum since startup, calculate missing value since last update, ignore IPS errors
                        double delta = curVal - dbItem.Current.ValueSinceStartupTime;
                        // A zero delta leaves the record and its UpdateCounter unchanged.
                        if ( delta != 0)
                        {
                            dbItem.Current.UpdateCounter++;
                            dbItem.Current.Value += delta;
                            dbItem.Current.ValueSinceStartupTime = curVal;
                        }
                        //else IPS Error
                    }
                    break;
                case "peak":
                    //Max/min value since startup, ignore IPS errors
                    if ((dbItem.Variant == "max" && curVal > dbItem.Current.Value) ||
                        (dbItem.Variant == "min" && curVal < dbItem.Current.Value) ||
                        dbItem.Current.UpdateCounter == 0)
                    {
                        // The first reading, when UpdateCounter is 0, is always taken. After that,
                        // max keeps only higher readings and min keeps only lower ones. Any other
                        // variant keeps its first reading.
                        dbItem.Current.UpdateCounter++;
                        dbItem.Current.Value = curVal;
                    }
                    //else IPS Error
                    break;
                case "mean":
                    {
                        // For mean, ValueSinceStartupTime holds value × seconds from earlier runs,
                        // and PrevTotalRunTime holds their seconds.
                        dbItem.Current.UpdateCounter++;

                        // The current run is counted from the later of the IPS startup time and
                        // the record's Created time.
                        DateTime startTime = dbItem.Current.StartupTime.Value;
                        if (dbItem.Current.Created > startTime)
                        {
                            startTime = dbItem.Current.Created;
                        }

                        double deltaTime = (DateTime.Now - startTime).TotalSeconds;

                        if (deltaTime != 0)
                        {
                            dbItem.Current.TotalRunTime = dbItem.Current.PrevTotalRunTime + deltaTime;
                            // Example: earlier runs of 3600 s with a mean of 10 give 36000. After
                            // 1800 s more with a reading of 16, TotalRunTime is 5400, so Value =
                            // (36000 + 28800) / 5400 = 12.
                            dbItem.Current.Value = (dbItem.Current.ValueSinceStartupTime + curVal * deltaTime) / dbItem.Current.TotalRunTime;
                        }
                        else
                        {
                            // With no time elapsed, the reading itself becomes the mean.
                            dbItem.Current.Value = curVal;
                        }
                    }
                    break;
                default:
                    Internal.LogDebugMessage("LcmLogger", "unknown lcm mode");
                    break;
            }
        }

        /// <summary>
        /// A fixed date that marks an unsampled record; ReadLcmData compares Created against it by
        /// value.
        /// </summary>
        internal static DateTime defaultTime = new DateTime(1753, 1, 1);

        /// <summary>
        /// The timer callback writes this value, and the worker task reads it when it raises
        /// DataBaseUpdated.
        /// </summary>
        private static DateTime _lastUpdated = DateTime.Now;

        /// <summary>
        /// Static and guarded by _lockObject, so the flag is shared by every instance and every
        /// caller of ReadLcmData.
        /// </summary>
        private static bool _updateRunning = false;

        private static object _lockObject = new object();

        /// <summary>
        /// Sets the baseline for a newly seen item. Only mean needs one; it starts with no earlier
        /// runs, since the current run is counted from startup on each update.
        /// </summary>
        private static void SetStartupValue(LcmItemMetadata dbItem, double value)
        {
            switch (dbItem.Mode)
            {
                case "time":
                case "cycle":
                case "sum":
                case "peak":
                    //All IPS values are zero after power cycle
                    break;
                // For a new mean item, UpdateTotalValue then gives TotalRunTime = 0 + seconds
                // since startup, so Value = curVal × t / t = curVal.
                case "mean":
                    //IPS value is mean value since startup, the current run covers all of it
                    dbItem.Current.TotalRunTime = (DateTime.Now - dbItem.Current.StartupTime.Value).TotalSeconds;
                    dbItem.Current.ValueSinceStartupTime = 0;
                    dbItem.Current.PrevTotalRunTime = 0;
                    break;
                default:
                    Internal.LogDebugMessage("LcmLogger", "unknown lcm mode");
                    break;
            }
        }

        /// <summary>
        /// Adjusts the history record after a detected IPS restart, so the next UpdateTotalValue
        /// continues the long-term value instead of starting over.
        /// </summary>
        private static void SetRestartValue(LcmItemMetadata dbItem)
        {
            switch (dbItem.Mode)
            {
                case "time":
                case "cycle":
                case "sum":
                    //IPS value is total logsum since startup update delta starting from 0
                    dbItem.Current.ValueSinceStartupTime = 0;
                    // Starting from 0 means the first reading after the restart is added in full.
                    break;
                case "mean":
                    //IPS value is mean value since startup, keep following estimate of total value
                    dbItem.Current.ValueSinceStartupTime = dbItem.Current.Value * dbItem.Current.TotalRunTime;
                    // Example: Value 12 and TotalRunTime 5400 become ValueSinceStartupTime 64800
                    // and PrevTotalRunTime 5400, so later means weigh the old runs by their
                    // length.
                    dbItem.Current.PrevTotalRunTime = dbItem.Current.TotalRunTime;
                    break;
                // For peak, Value is kept as it is, so the max or min carries on across restarts.
                case "peak":
                    //IPS value is peak value since startup, keep following max/min value
                    break;
                default:
                    Internal.LogDebugMessage("LcmLogger", "unknown lcm mode");
                    break;
            }
        }

        /// <summary>
        /// Releases the container that InitializeComponent created, then lets the base class
        /// dispose the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets only basic form properties, size 800 × 450 and a title; no controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "LcmLoggerPlugin";
        }

        private IContainer components;
    }
}
