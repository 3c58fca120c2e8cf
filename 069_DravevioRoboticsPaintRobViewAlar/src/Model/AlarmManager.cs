using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Migrations;
using System.IO;
using System.Data.Entity.Migrations;
using System.Data.Entity;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model
{
    /// <summary>
    /// Process-wide singleton that owns the alarm list; callers lock on _alarms when they iterate
    /// or replace it.
    /// </summary>
    public class AlarmManager
    {
        private static object _lockObject = new object();
        private static AlarmManager _instance;
        private bool _databaseAlarmAdded = false;
        private DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GlobalTaglist _globalTagList;
        private InternalAlarm _dbAlarm;

        public static AlarmManager Instance
        {
            get
            {
                lock (_lockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new AlarmManager();
                        // Setup runs inside the lock, so a second caller waits until the tag
                        // subscription and the first load are finished.
                        _instance.Setup();
                    }
                }
                return _instance;
            }
        }

        public event EventHandler<ActiveAlarmsChangedEventArgs> ActiveAlarmsChanged;

        private List<IAlarm> _alarms = new List<IAlarm>(); 

        internal List<IAlarm> Alarms 
        { 
            get
            {
                return _alarms;
            }
 
        }

        /// <summary>
        /// Builds a manager without Setup, so there is no tag subscription, migration or database
        /// access.
        /// </summary>
        public static AlarmManager GetTestInstance(List<AlarmDescription> desc)
        {
            
            AlarmManager man = new AlarmManager();
            man.AddAlarms(desc);
            return man;
        } 

        private AlarmManager()
        {
            
        }

        /// <summary>
        /// At most one database error alarm is present; later failures are dropped until
        /// ClearDatabaseAlarm runs.
        /// </summary>
        internal void AddDatabaseAlarm(Exception ex)
        {
            if (_databaseAlarmAdded)
            {
                return;
            }
            _databaseAlarmAdded = true;
            CreateDatabaseErrorAlarm(ex);
            _alarms.Add(_dbAlarm);
        }

        internal void ClearDatabaseAlarm()
        {
            _databaseAlarmAdded = false;
            _alarms.Remove(_dbAlarm);
        }

        /// <summary>
        /// Rebuilds every alarm from the file. Duplicate and database alarms are regenerated, and
        /// database state is reloaded through the Alarm constructor.
        /// </summary>
        internal void ConfigChanged()
        {
            lock (_alarms)
            {
                _alarms.Clear();
                _databaseAlarmAdded = false;
                LoadAlarmsFromPlantStructure();
                FireAlarmsChangedEvent();
            }
        }

        internal void SaveToPlantStrucutre(List<AlarmDescription> alarmDescList)
        {
            var alarmConfigPath = GetAlarmConfigPath();
            if (alarmDescList != null)
            {
                AlarmDescriptionLoader.SaveAlarmDescription(alarmConfigPath, alarmDescList);
            }
        }

        internal void Update(List<AlarmDescription> alarmDesc)
        {
            SaveToPlantStrucutre(alarmDesc);
            ConfigChanged();
        }

        private static string GetAlarmConfigPath()
        {
            var cellFolder = Path.Combine(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.PlantStructure.Path, "Cell");
            return Path.Combine(cellFolder, "alarmConfig.xml");
        }

        private void _globalTagList_OnDataUpdateCallback(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag[] value)
        {
            bool hasChanged = false;
            lock (_alarms)
            {
                foreach (var currentAlarm in _alarms)
                {
                    // |= keeps CheckAlarm running on every alarm, so none of them misses the
                    // update.
                    hasChanged |= currentAlarm.CheckAlarm(value);
                }
            }
            // The event is raised outside the lock to keep handlers from holding _alarms.
            if (hasChanged)
            {
                FireAlarmsChangedEvent();
            }
        }

        private void CreateDatabaseErrorAlarm(Exception ex)
        {
            AlarmDescription alarmDesc = new AlarmDescription()
            {
                Name = "AlarmCenterDatabaseError",
                Title = Translation.GetString("textId28"),
                Severity = 300,
                Source = "Alarm Center",
                Description = Translation.GetString("textId29") + ex.Message
            };
            _dbAlarm = new InternalAlarm(alarmDesc, AlarmState.Unacknowledged);
        }

        private void FireAlarmsChangedEvent()
        {
            if (ActiveAlarmsChanged != null)
            {
                ActiveAlarmsChanged(this, new ActiveAlarmsChangedEventArgs(GetActiveAlarms()));
            }
        }

        private IEnumerable<IAlarm> GetActiveAlarms()
        {
            // The sequence is copied under the lock, so handlers see the list as it was when
            // the event was raised.
            lock (_alarms)
            {
                return _alarms.Where(x=>x.State != AlarmState.Normal).ToList();
            }
        }

        private void LoadAlarmsFromPlantStructure()
        {
            var alarmConfigPath = GetAlarmConfigPath();
            var ss = DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.PlantStructure;
            var plantStructureName = ss.Name;

            // GroupBy is deferred, so the file is loaded again on each enumeration below.
            var alarmDescsGrouped = AlarmDescriptionLoader.LoadFrom(alarmConfigPath).GroupBy(x=>x.Name);
            // Each name that appears more than once gets one internal alarm, and only the first
            // description of that name is used later.
            foreach (var alarmDescGroup in alarmDescsGrouped.Where(x=>x.Count()>1))
            {
                var desc = new AlarmDescription()
                {
                    Name = "AlarmCenterDuplicateAlarmName",
                    Title = string.Format(Translation.GetString("textId26"), alarmDescGroup.Key),
                    Severity = 300,
                    Source = Translation.GetString("textId25"),
                    Description = string.Format(Translation.GetString("textId27"), alarmDescGroup.Key)
                };
                var alarm = new InternalAlarm(desc, AlarmState.Unacknowledged);
                _alarms.Add(alarm);
            }
            try
            {
                // Descriptions are matched by name and plant structure. An existing row is updated
                // and its id is copied back so each Alarm reads its own stored state.
                using (AlarmContext context = AlarmContext.GetContext())
                {
                    foreach (var group in alarmDescsGrouped)
                    {
                        var alarmDesc = group.FirstOrDefault();
                        if (alarmDesc is AlarmDescriptionConfigurationError) continue;
                        alarmDesc.PlantStructureName = plantStructureName;
                        var dbAlarmDesc = context.AlarmDescription.Where(x => x.Name.Equals(alarmDesc.Name) && x.PlantStructureName.Equals(plantStructureName)).FirstOrDefault();
                        if (dbAlarmDesc == null)
                        {
                            context.AlarmDescription.Add(alarmDesc);
                        }
                        else
                        {
                            dbAlarmDesc.Update(alarmDesc);
                            alarmDesc.AlarmDescriptionId = dbAlarmDesc.AlarmDescriptionId;
                        }

                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                AddDatabaseAlarm(ex);
            }

            var alarmDescs = alarmDescsGrouped.Select(x => x.FirstOrDefault());

            AddAlarms(alarmDescs);
        }

        private void AddAlarms(IEnumerable<AlarmDescription> alarmsToAdd)
        {
            foreach (var alarm in alarmsToAdd)
            {
                if (alarm is AlarmDescriptionConfigurationError)
                {
                    _alarms.Add(new InternalAlarm(alarm, AlarmState.Unacknowledged));
                }
                else
                {
                    _alarms.Add(new Alarm(alarm));
                }
            }
        }

        private void RunMigrationsIfNeeded()
        {
            try
            {
                // The probe query's only purpose is to trigger the exception;
                // InvalidOperationException is taken to mean the schema needs migrating.
                using (AlarmContext context = AlarmContext.GetContext())
                {
                    var probe = context.AlarmDescription.FirstOrDefault();
                }
            }
            catch (InvalidOperationException ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                try
                {
                    var config = new Migrations.Configuration();
                    var migrator = new DbMigrator(config);
                    migrator.Update();
                }
                catch (Exception migrationEx)
                {
                    // A failed migration is a database error like any other, not a failed start.
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(migrationEx);
                    AddDatabaseAlarm(migrationEx);
                }
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                AddDatabaseAlarm(ex);
            }
        }

        private void Setup()
        {
            _globalTagList = DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.GlobalTaglist.Instance;
            // The subscription is made before loading. Updates that arrive early wait on the
            // _alarms lock in the callback until the loading, which holds that lock, is done.
            _globalTagList.OnDataUpdateCallback += new DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup.DataUpdateCallback(_globalTagList_OnDataUpdateCallback);

            lock (_alarms)
            {
                RunMigrationsIfNeeded();
                LoadAlarmsFromPlantStructure();
            }
        }
    }
}
