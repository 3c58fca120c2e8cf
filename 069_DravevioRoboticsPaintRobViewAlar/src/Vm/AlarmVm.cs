/*
 * Presents one alarm for binding. Values come from the IAlarm when the IAlarm constructor is used,
 * and from the title, source, description and state given to the four-argument constructor
 * otherwise. ReceivedTime, ClearedTime, BackgroundColor, SignalValue, SeverityImage and
 * AcknowledgeAlarm read _alarm directly, so they require the IAlarm constructor. Nothing is
 * cached: each getter reads the current alarm, and Update raises change notifications so bindings
 * read the values again.
 */
namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    #region Using Directives

    using System;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
    using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

    #endregion

    using Microsoft.Win32;

    using Model;

    internal class AlarmVm : BindableBase
    {
        #region Fields

        /// <summary>
        /// This is null when the instance was built from plain values. The getters that have
        /// fallbacks test it before choosing their source.
        /// </summary>
        private IAlarm _alarm;

        private string _description;

        private string _source;

        private AlarmState _state;

        private string _title;

        #endregion

        #region Constructors and Destructors

        public AlarmVm(string title, string source, string description, AlarmState state)
        {
            _title = title;
            _description = description;
            _source = source;
            _state = state;

        }

        public AlarmVm(IAlarm alarm)
        {
            _alarm = alarm;
        }

        #endregion

        #region Properties

        /// <summary>
        /// A new RelayCommand is created on each get. After acknowledging, only State is raised;
        /// the other state-dependent properties refresh when Update is called.
        /// </summary>
        public ICommand AcknowledgeAlarm
        {
            get
            {
                return new RelayCommand(
                    d =>
                        {
                            _alarm.Acknowledge();
                            this.OnPropertyChanged(nameof(this.State));
                        });
            }
        }

        /// <summary>
        /// Ignores its parameter and asks the plugin host to activate the plugin named "Event
        /// view".
        /// </summary>
        public ICommand AlarmCommand
        {
            get
            {
                return new RelayCommand(
                    (d) => { API.Plugins.ActivatePlugin("Event view"); });
            }
        }

        public string ReceivedTime
        {
            get
            {
                return _alarm.ReceivedTime.ToString();
            }
        }

        public string ClearedTime
        {
            get
            {
                // DateTime.MinValue marks an alarm that has not been cleared, and it is shown as
                // an empty string.
                if (_alarm.ClearedTime == DateTime.MinValue)
                {
                    return string.Empty;
                }

                return _alarm.ClearedTime.ToString();
            }
        }

        public string AlarmName
        {
            get
            {
                if (_alarm != null)
                {
                    return _alarm.AlarmDescription.Name;
                }

                // Without an alarm, the title with spaces removed serves as the name; for example,
                // "test title" gives "testtitle".
                return _title.Replace(" ", "");
            }
        }

        public string BackgroundColor
        {
            get
            {
                // Thresholds are strict: severity 600 gives Red, 300 gives Yellow, and 200 gives
                // Blue. Any other state gives WhiteSmoke whatever the severity.
                if (_alarm.State == AlarmState.Unacknowledged || _alarm.State == AlarmState.Acknowledge)
                {
                    return this.Severity > 500 ? "Red" : this.Severity > 200 ? "Yellow" : "Blue";                    
                }
                return "WhiteSmoke";
            }
        }

        public string Description
        {
            get
            {
                if (_alarm != null)
                {
                    return _alarm.AlarmDescription.Description;
                }

                return _description;
            }
        }

        public string SignalValue
        {
            get
            {
                return _alarm.Value;
            }
        }

        public bool IsActive { get; set; }

        public int Severity
        {
            get
            {
                if (_alarm != null)
                {
                    return _alarm.AlarmDescription.Severity;
                }

                // Plain-value instances have no severity and report 0.
                return 0;
            }
        }

        public BitmapImage SeverityImage
        {
            get
            {
                // States ordered at or below Normal get the unknown icon. Other states use the
                // same strict 500 and 200 thresholds as BackgroundColor, and a new image is built
                // on each get.
                if (_alarm.State <= AlarmState.Normal)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/unknown.png"));
                }

                if (this.Severity > 500)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/error.png"));
                }

                if (this.Severity > 200)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/warning.png"));
                }

                return new BitmapImage(new Uri("pack://application:,,,/Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin;component/Resources/information.png"));
            }
        }

        public bool ShowAcknowledge
        {
            get
            {
                if (_alarm != null)
                {
                    // Alarms that acknowledge themselves never show the button, whatever their
                    // state.
                    if (_alarm.AlarmDescription.AutoAcknowledge)
                    {
                        return false;
                    }

                    return _alarm.State == AlarmState.Unacknowledged || _alarm.State == AlarmState.ReturnUnacknowledged;
                }

                // For plain values, only Unacknowledged shows the button, while for a real alarm
                // ReturnUnacknowledged does as well.
                return _state == AlarmState.Unacknowledged;
            }
        }

        public string Source
        {
            get
            {
                if (_alarm != null)
                {
                    return _alarm.AlarmDescription.Source;
                }

                return _source;
            }
        }

        public bool ShowState
        {
            get
            {
                // Uses the live alarm state when an alarm exists, and the constructor state
                // otherwise, the same way as State below.
                var state = _state;
                if (_alarm != null)
                {
                    state = _alarm.State;
                }

                return state <= AlarmState.Normal || state == AlarmState.ReturnUnacknowledged || state == AlarmState.Acknowledge;
            }
        }

        public string State
        {
            get
            {
                var state = _state;
                if (_alarm != null)
                {
                    state = _alarm.State;
                }

                // Every state listed with a translation key gets localized text. Normal,
                // OutOfService and any unlisted value give an empty string.
                switch (state)
                {
                    case AlarmState.TitleMissing:
                        return Translation.GetString("textId34");
                    case AlarmState.SignalValueMissing:
                        return Translation.GetString("textId35");
                    case AlarmState.SignalMissing:
                        return Translation.GetString("textId36");
                    case AlarmState.Unkown:
                        return Translation.GetString("textId37");
                    case AlarmState.Normal:
                        return string.Empty;
                    case AlarmState.Unacknowledged:
                        return Translation.GetString("textId38");
                    case AlarmState.Acknowledge:
                        return Translation.GetString("textId39");
                    case AlarmState.ReturnUnacknowledged:
                        return Translation.GetString("textId40");
                    case AlarmState.OutOfService:
                        return "";
                }

                return "";
            }
        }

        public string Title
        {
            get
            {
                if (_alarm != null)
                {
                    return this._alarm.AlarmDescription.Title;
                }

                return _title;
            }
        }

        internal IAlarm Alarm
        {
            get { return _alarm; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises only the properties that depend on alarm state or values. Title, Description,
        /// Source, Severity and AlarmName read AlarmDescription and are not raised again here.
        /// </summary>
        internal void Update()
        {
            OnPropertyChanged("State");
            OnPropertyChanged("SeverityImage");
            OnPropertyChanged("ShowAcknowledge");
            OnPropertyChanged("SignalValue");
            OnPropertyChanged("ReceivedTime");
            OnPropertyChanged("ClearedTime");
            OnPropertyChanged("BackgroundColor");
            OnPropertyChanged("ShowState");
        }

        #endregion
    }
}
