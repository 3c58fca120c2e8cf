/*
 * Holds the editable list of alarm rows for the alarm manager and coordinates saving, importing
 * and exporting. Rows are built from the manager's Alarm instances. Adding or removing rows sets a
 * flag that IsUpdated reports, while edits inside rows arrive through FireUpdated, which raises
 * Changed. Save turns every remaining row into a description, hands them to the manager, rebuilds
 * the rows from the manager and resets the pending state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using System.Collections.ObjectModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger; 

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    public class AlarmManagerConfigVm : BindableBase
    {
        private AlarmManager _alarmManager;
        private GlobalTaglist _globalTagList = GlobalTaglist.Instance;
        private ObservableCollection<AlarmConfigVm> _alarmConfigs = new ObservableCollection<AlarmConfigVm>();
        private List<AlarmConfigVm> _alarmConfigsToRemove = new List<AlarmConfigVm>();
        private AlarmConfigVm _selectedAlarmConfig;
        private bool _itemAddedOrRemoved = false; 
        public event EventHandler Changed;

        public AlarmManagerConfigVm(AlarmManager alarmManager)
        {
            _alarmManager = alarmManager;
            UpdateAlarmConfigList();
        }

        private void UpdateAlarmConfigList()
        {
            // Appends without clearing, so callers that reload must clear _alarmConfigs first, as
            // Save does; only items whose type is Alarm get a row.
            foreach (var alarm in _alarmManager.Alarms)
            {
                if (alarm is Alarm)
                {
                    _alarmConfigs.Add(new AlarmConfigVm(alarm, this));
                }
            }
        }

        public IEnumerable<string> AvailableSignals
        {
            get { return _globalTagList.TagNameList; }
        }

        public ObservableCollection<AlarmConfigVm> Alarms
        {
            get
            {
                return _alarmConfigs;
            }
        }

        public AlarmConfigVm SelectedAlarmConfig
        {
            get
            {
                return _selectedAlarmConfig;
            }
            set
            {
                SetProperty(ref _selectedAlarmConfig, value);
                // ShowConfigEdit depends on the selection but has no setter, so it is notified
                // here.
                OnPropertyChanged(() => ShowConfigEdit);
            }
        }

        public bool ShowConfigEdit
        {
            get { return _selectedAlarmConfig != null; }
        }
        public void AddAlarm()
        {
            _itemAddedOrRemoved = true;
            // The default name starts after the stored description count plus the unsaved new
            // rows. For example, 5 stored and 1 new gives Alarm7, and if Alarm7 already exists the
            // loop moves on to Alarm8 and so on.
            int alarmCount = GetAlarmCount() + _alarmConfigs.Where(x => x.IsNew).Count() + 1; 
            
            var alarmName = "Alarm" + alarmCount.ToString();
            while (_alarmConfigs.FirstOrDefault(x => x.Name.Equals(alarmName)) != null)
            {
                alarmCount++;
                alarmName = "Alarm" + alarmCount.ToString(); 
            }
            var newConfig =  AlarmConfigVm.CreateNew(new Alarm(new Data.AlarmDescription() { Name = alarmName, Source = "RobView", Severity = 100}), this); 
            _alarmConfigs.Add(newConfig);
            SelectedAlarmConfig = newConfig; 
            FireUpdated(); 
        }
        public void RemoveAlarm()
        {
            // Removal is ignored when nothing is selected; the removed row is left out of the list
            // Save passes to the manager.
            if(SelectedAlarmConfig != null)
            {
                _itemAddedOrRemoved = true; 
                _alarmConfigsToRemove.Add(SelectedAlarmConfig); 
                _alarmConfigs.Remove(SelectedAlarmConfig);
                FireUpdated(); 
            }
        }

        public bool HaveError()
        {
            foreach (var c in Alarms)
            {
                if (c.ShowError)
                {
                    return true; 
                }
            }
            return false; 
        }
        public void Save()
        {
            // Every remaining row contributes its description, edited or not, so the manager
            // receives the full list rather than only the changes.
            List<Data.AlarmDescription> alarmDescriptions = new List<Data.AlarmDescription>(); 
            foreach (var alarmConfig in _alarmConfigs)
            {
                alarmDescriptions.Add(alarmConfig.GetNewDescription());  
            }
            _alarmManager.Update(alarmDescriptions);
            _alarmConfigs.Clear(); 
            _alarmConfigsToRemove.Clear(); 
            UpdateAlarmConfigList();
            _itemAddedOrRemoved = false; 
        }

        public bool IsUpdated
        {
            get
            {
                foreach(var a in Alarms)
                {
                    if(a.IsUpdated)
                    {
                        return true; 
                    }
                }
                // Row edits are checked first; additions and removals since the last Save are
                // covered by the flag.
                return _itemAddedOrRemoved; 
            }
        }

        private int GetAlarmCount()
        {
            try
            {
                // If the database cannot be reached, the error is logged and the number of rows
                // shown is used instead.
                using (var context = Data.AlarmContext.GetContext())
                {
                    return context.AlarmDescription.Count();
                }
            }
            catch (Exception e)
            {
                Internal.LogException(e);
                return Alarms.Count; 
            }
        }

        internal void FireUpdated()
        {
            if(Changed != null)
            {
                Changed.Invoke(this, new EventArgs()); 
            }
        }

        public void Export(string filePath)
        {
            List<Data.AlarmDescription> alarmDescriptions = null;
            using (var context = Data.AlarmContext.GetContext())
            {
                alarmDescriptions = context.Set<Data.AlarmDescription>().ToList();           
            }
            if (alarmDescriptions != null)
            {
                Data.AlarmDescriptionLoader.SaveAlarmDescription(filePath, alarmDescriptions); 
            }

        }
        public void Import(string filePath)
        {
            // The file is read before the tables are truncated, so a load that throws leaves the
            // stored data untouched. Every loaded description becomes a new row, and Save then
            // pushes them to the manager and reloads.
            var alarmDescriptions = Data.AlarmDescriptionLoader.LoadFrom(filePath);

            using (var context = Data.AlarmContext.GetContext())
            {
                context.Database.ExecuteSqlCommand("TRUNCATE TABLE AlarmDescriptions");
                context.Database.ExecuteSqlCommand("TRUNCATE TABLE AlarmEvents");
            }
            _alarmConfigs.Clear(); 
            _alarmConfigsToRemove.Clear(); 
            foreach (var d in alarmDescriptions)
            {
                _alarmConfigs.Add(AlarmConfigVm.CreateNew(new Alarm(d), this)); 
            }
            Save(); 
        }

        public bool HaveDuplicateNames()
        {
            // Compares rows by name through LambdaComparer; fewer distinct rows than rows means at
            // least one name repeats.
            return _alarmConfigs.Distinct(new LambdaComparer<AlarmConfigVm>((a, b) => a.Name == b.Name)).Count() != _alarmConfigs.Count; 
        }
    }
}
