/*
 * Keeps the Alarms collection in step with AlarmManager.Instance. The parameterless constructor
 * subscribes to ActiveAlarmsChanged, and each notification reruns UpdateAlarmList, which changes
 * the collection only inside a BeginInvoke callback. A placeholder entry saying there are no
 * active alarms is shown while the manager holds no alarms. The bool constructor leaves the
 * manager null and subscribes to nothing; SampleData uses it to fill Alarms by hand.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    #region Using Directives

    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Data;
    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

    #endregion

    internal class AlarmManagerVm : BindableBase
    {
        private AlarmVm _selectedAlarm;

        private AlarmManager _alarmManager;

        /// <summary>
        /// The placeholder is present only while the manager has zero alarms, and it is exempt from
        /// the stale-entry sweep in UpdateAlarmList.
        /// </summary>
        private AlarmVm _noAlarms;

        private ObservableCollection<AlarmVm> _alarms = new ObservableCollection<AlarmVm>();

        public AlarmManagerVm()
        {
            _alarmManager = AlarmManager.Instance;
            _alarmManager.ActiveAlarmsChanged += _alarmManager_ActiveAlarmsChanged;
            UpdateAlarmList();
            SetupNoAlarmMessage();
        }


        public AlarmManagerVm(bool test) { }

        private void SetupNoAlarmMessage()
        {
            var alarm = new Alarm(new AlarmDescription()
            {
                Name = "RobView",
                Description = "The system does not have any alarms",
                Severity = 1,
                Source = "RobView",
                Title = "No active alarms",
            });
            // With state Acknowledge and severity 1, the placeholder gets "Blue" from
            // BackgroundColor and false from ShowAcknowledge.
            alarm.SetAlarmStateDebug(AlarmState.Acknowledge);
            _noAlarms = new AlarmVm(alarm);
        }

        private void _alarmManager_ActiveAlarmsChanged(object sender, ActiveAlarmsChangedEventArgs e)
        {
            UpdateAlarmList();
        }

        private void UpdateAlarmList()
        {
            // There are three steps: toggle the placeholder; add, refresh or remove a view model
            // for each manager alarm according to its state; then drop any view model whose alarm
            // is no longer in the manager.
            BeginInvoke(() =>
                        {
                            if (_alarmManager.Alarms.Count == 0)
                            {
                                if (!Alarms.Contains(_noAlarms))
                                {
                                    Alarms.Add(_noAlarms);
                                }
                            }
                            else
                            {
                                Alarms.Remove(_noAlarms);
                            }
                            
                            foreach (var activeAlarm in _alarmManager.Alarms)
                            {
                                // View models are matched to alarms by reference, so a new IAlarm
                                // instance for the same description gets a new AlarmVm.
                                var alarm = Alarms.FirstOrDefault(d => d.Alarm == activeAlarm);
                                if (activeAlarm.State == AlarmState.Normal)
                                {
                                    if (alarm != null)
                                    {
                                        Alarms.Remove(alarm);
                                    }
                                }
                                else if(alarm == null) 
                                {
                                    Alarms.Add(new AlarmVm(activeAlarm));
                                }
                                else
                                {
                                    alarm.Update();
                                }
                            }

                            // The loop walks backwards so that removing an entry does not shift
                            // the indexes still to be visited.
                            for (int i = Alarms.Count - 1; i >= 0; i--)
                            {
                                if (Alarms[i] != _noAlarms && !_alarmManager.Alarms.Any(x => x == Alarms[i].Alarm))
                                {
                                    Alarms.Remove(Alarms[i]);
                                }
                            }

                            // HaveAlarms is computed from Count and has no setter, so its change
                            // has to be raised by hand after the collection edits.
                            this.OnPropertyChanged("HaveAlarms");
                        });
        }

        public ObservableCollection<AlarmVm> Alarms
        {
            get
            {
                return _alarms;
            }
        }

        /// <summary>
        /// The placeholder counts as an entry, so this is also true while the no-alarms message is
        /// shown.
        /// </summary>
        public bool HaveAlarms
        {
            get
            {
                return Alarms.Count > 0;
            }
        }

        public AlarmVm SelectedAlarm
        {
            get
            {
                return _selectedAlarm;
            }

            set
            {
                this.SetProperty(ref _selectedAlarm, value, "SelectedAlarm");
            }
        }

        /// <summary>
        /// Expose AlarmManager for testing purpose
        /// </summary>
        internal AlarmManager AlarmManager
        {
            get { return _alarmManager; }
        }
    }
}
