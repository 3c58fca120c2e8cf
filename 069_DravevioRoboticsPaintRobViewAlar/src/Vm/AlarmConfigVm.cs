/*
 * Wraps one alarm as an editable row. Each editable field has a nullable backing value that stays
 * null until the user sets it, and its getter falls back to the alarm's stored description while
 * it is null. Setting any field goes through the SetProperty override, which refreshes the derived
 * brushes and error text and notifies the owning AlarmManagerConfigVm through FireUpdated.
 * ErrorText collects validation messages, and two sentinel texts stand in for an unknown or unset
 * signal. When the manager saves, GetNewDescription writes only the changed fields onto the
 * alarm's description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.GlobalDataServerGroup;
using Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Model;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.Robotics.Paint.RobView.AlarmCenterPlugin.Vm
{
    public class AlarmConfigVm : BindableBase    
    {
        private IAlarm _alarm;
        /// <summary>
        /// These overrides stay null until set, and null means "keep the stored value"; IsUpdated
        /// and GetNewDescription both rely on that.
        /// </summary>
        private string _description;
        private bool _isNew;
        private AlarmManagerConfigVm _managerConfigVm;
        private string _name;
        private int? _severity;
        private bool? _autoAck;
        private string _signalName;
        private string _source;
        private string _title;
        private string _value;

        /// <summary>
        /// Sentinel strings shown as the signal name when the stored signal is empty or not found
        /// in the tag list; ErrorText and SignalNameBrush compare against them.
        /// </summary>
        private readonly string MissingSignalText = "Signal missing in Global Server Group"; 
        private readonly string NoSignalText = "No signal set"; 
       
        internal AlarmConfigVm(IAlarm alarm, AlarmManagerConfigVm managerConfigVm)
        {
            _managerConfigVm = managerConfigVm;
            _alarm = alarm;
        }
        public IEnumerable<string> AvailableSignals
        {
            get 
            {
                // With no signal override, the matching sentinel is added to the tag list so the
                // current SignalName value also appears among the options. With no tag list at
                // all, a one-item list holding only the sentinel is returned.
                var signals = GlobalTaglist.Instance.TagNameList;
                if (_signalName == null)
                {
                    if (string.IsNullOrWhiteSpace(_alarm.AlarmDescription.SignalName))
                    {
                        if (signals == null)
                        {
                            return new List<string>() { NoSignalText};
                        }
                        signals.Add(NoSignalText);
                    }
                    else if (signals == null)
                    {
                        return new List<string>() { MissingSignalText };
                    }
                    else if (!signals.Contains(_alarm.AlarmDescription.SignalName))
                    {
                        signals.Add(MissingSignalText);
                    }
                }
                return signals; 
            }
        }
        public string Description
        {
            get { return _description ?? _alarm.AlarmDescription.Description; }
            set { SetProperty(ref _description, value); }
        }
        public string ErrorText
        {
            get 
            {
                // Each failed rule appends one line, so an empty result means the row is valid;
                // ShowError and RowBrush read this.
                StringBuilder errors = new StringBuilder(); 
                if (SignalName.Equals(MissingSignalText))
                {
                    errors.AppendLine(string.Format("Alarm configured with signal '{0}' not in Global Server Group", _alarm.AlarmDescription.SignalName)); 
                }
                if(SignalName.Equals(NoSignalText))
                {
                    errors.AppendLine(string.Format("Alarm missing signal", SignalName)); 
                }
                if(string.IsNullOrWhiteSpace(SignalName))
                {
                    errors.AppendLine("Need to select a signal"); 
                }
                
                if (string.IsNullOrWhiteSpace(Name))
                {
                    errors.AppendLine("Name of alarm cannot be empty"); 
                }
                // The count includes this row itself, so finding more than one row with the same
                // name means a duplicate.
                if(_managerConfigVm.Alarms.Where(x=>x.Name == Name).Count() > 1)
                {
                    errors.AppendLine("Name of alarm must be unique");
                }
                // Only exactly zero is rejected.
                if(Severity == 0)
                {
                    errors.AppendLine("Severity must be grater than 0"); 
                }
                if(string.IsNullOrWhiteSpace(Source))
                {
                    errors.AppendLine("Source cannot be empty");
                }
                if(string.IsNullOrWhiteSpace(Title))
                {
                    errors.AppendLine("Title cannot be empty"); 
                }
                return errors.ToString(); 
            }
        }
        public bool IsNew
        {
            get { return _isNew; }
        }

        public bool IsUpdated
        {
            get { 
                // True once any field has been set, even if it was set back to its stored value. A
                // new row with no edits reports false, so the manager tracks additions separately.
                return _alarm != null && (_description != null || _name != null || _severity != null || _autoAck != null || _signalName != null || _source != null || _title != null || _value != null); 
            }
        }
        public string Name
        {
            get { return _name ?? _alarm.AlarmDescription.Name; }
            set { SetProperty(ref _name, value); }
        }

        public Brush NameBrush
        {
            get { 
                if(string.IsNullOrWhiteSpace(Name))
                {
                    return Brushes.Red; 
                }
                return SystemColors.ControlDarkBrush;
            }
        }

        public int Severity
        {
            get { return _severity ?? _alarm.AlarmDescription.Severity; }
            set { SetProperty(ref _severity, value); }
        }
        public bool AutoAck
        {
            get { return _autoAck ?? _alarm.AlarmDescription.AutoAcknowledge; }
            set { SetProperty(ref _autoAck, value); }
        }
        public string SeverityName
        {
            get 
            {
                // Maps severity to a band: above 500 is Error, 201 to 500 is Warning, and anything
                // else is Information. For example, the sample severity 200 gives Information and
                // 550 gives Error.
                var s = 0; 
                if(_severity == null)
                {
                    s= _alarm.AlarmDescription.Severity; 
                }
                else
                {
                    s = _severity.Value;
                }
                if (s > 500)
                    return "Error";
                else if (s > 200)
                    return "Warning";
                else
                    return "Information"; 
            }
            set
            {
                // Writes a value inside each band through the Severity setter, so the change is
                // recorded as an override. 550 reads back as Error, 220 as Warning and 100 as
                // Information, and any unknown text falls to Information.
                switch (value)
                {
                    case "Error":
                        Severity = 550;
                        break;
                    case "Warning":
                        Severity = 220; 
                        break;
                    case "Information":
                    default:
                        Severity = 100; 
                        break;
                }
                
            }
        }

        public List<string> SeverityOptions
        {
            get { return new List<string>() { "Information", "Warning", "Error" }; }
        }

        public Brush SeverityBrush
        {
            get { 
                if(Severity == 0)
                { return Brushes.Red; }
                return SystemColors.ControlDarkBrush; 
            }
        }

        public bool ShowError
        {
            get { 
                return !string.IsNullOrWhiteSpace(ErrorText); 
            }
        }

        public string SignalName
        {
            get 
            {
                // With no override, an empty stored signal shows NoSignalText, and a stored signal
                // found in AvailableSignals shows itself. Any other stored signal shows
                // MissingSignalText, so the row is flagged.
                if(_signalName == null)
                {
                    if(string.IsNullOrWhiteSpace(_alarm.AlarmDescription.SignalName))
                    {
                        return NoSignalText; 
                    }
                    if(AvailableSignals.Contains(_alarm.AlarmDescription.SignalName))
                    {
                        return _alarm.AlarmDescription.SignalName; 
                    }
                    return MissingSignalText; 
                }
                return _signalName; 
                
            }
            set { SetProperty(ref _signalName, value); }
        }
        public Brush SignalNameBrush
        {
            get
            {
                if (string.IsNullOrWhiteSpace(SignalName) || SignalName.Equals(MissingSignalText) || SignalName.Equals(NoSignalText))
                {
                    return Brushes.Red;
                }
                return SystemColors.ControlDarkBrush; 
            }
        }

        public string Source
        {
            get { return _source ?? _alarm.AlarmDescription.Source; }
            set { SetProperty(ref _source, value); }
        }

        public Brush SourceBrush
        {
            get {
                if (string.IsNullOrWhiteSpace(Source))
                {
                    return Brushes.Red;
                }
                return SystemColors.ControlDarkBrush; 
            }
        }
        public Brush RowBrush
        {
            get {
                if (ShowError)
                {
                    return Brushes.Red; 
                }
                return SystemColors.WindowBrush; 
            }
        }

        public string Title
        {
            get { return _title ?? _alarm.AlarmDescription.Title; }
            set { SetProperty(ref _title, value); }
        }

        public Brush TitleBrush
        {
            get {
                if (string.IsNullOrWhiteSpace(Title))
                {
                    return Brushes.Red;
                }
                return SystemColors.ControlDarkBrush; 
            }
        }

        public string Value
        {
            // A stored true or false renders through ToString as True or False, matching
            // ValueOptions; GetNewDescription converts the chosen text back with
            // Convert.ToBoolean.
            get { return _value ?? _alarm.AlarmDescription.Value.ToString(); }
            set { SetProperty(ref _value, value); }
        }
        public IEnumerable<string> ValueOptions
        {
            get { return new List<string>() { "True", "False" }; }
        }
        /// <summary>
        /// Runs after every override change. Besides the changed property, it raises notifications
        /// for all derived brushes, ErrorText, ShowError and RowBrush, because these are computed
        /// from several fields and have no setters of their own. It then notifies the manager so
        /// its Changed listeners see the edit.
        /// </summary>
        protected override bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var retVal = base.SetProperty<T>(ref storage, value, propertyName);
            OnPropertyChanged(() => SourceBrush);
            OnPropertyChanged(() => SignalNameBrush);
            OnPropertyChanged(() => TitleBrush);
            OnPropertyChanged(() => SeverityBrush);
            OnPropertyChanged(() => NameBrush);
            OnPropertyChanged(() => ErrorText);
            OnPropertyChanged(() => ShowError);
            OnPropertyChanged(() => RowBrush); 
            _managerConfigVm.FireUpdated();
            return retVal; 
        }

        /// <summary>
        /// Marks the row as not yet saved; AddAlarm counts such rows when choosing a default name,
        /// and Import creates every loaded row this way.
        /// </summary>
        internal static AlarmConfigVm CreateNew(Alarm alarm, AlarmManagerConfigVm managerConfigVm)
        {
            return new AlarmConfigVm(alarm, managerConfigVm) { _isNew = true };
        }

        /// <summary>
        /// Returns the description as stored, ignoring any pending overrides; it is null only when
        /// no alarm is held.
        /// </summary>
        internal Data.AlarmDescription GetAlarmDescription()
        {
            if (_alarm != null)
            {
                return _alarm.AlarmDescription;
            }
            return null;
        }

        /// <summary>
        /// Applies each non-null override onto the alarm's description object and returns it, so
        /// fields never edited keep their stored values. Value text must parse with
        /// Convert.ToBoolean, which accepts True or False in any casing and throws FormatException
        /// otherwise.
        /// </summary>
        internal Data.AlarmDescription GetNewDescription()
        {
            var description = _alarm.AlarmDescription;
            if(_description != null)
            {
                description.Description = _description;
            }
            if (_name != null)
            {
                description.Name = _name;
            }
            if(_severity != null)
            {
                description.Severity = _severity.Value;
            }
            if(_signalName != null)
            {
                description.SignalName = _signalName;
            }
            if (_source != null)
            {
                description.Source = _source;
            }
            if (_title != null)
            {
                description.Title = _title;
            }
            if (_value != null)
            {
                description.Value = Convert.ToBoolean(_value);
            }
            if(_autoAck != null)
            {
                description.AutoAcknowledge = _autoAck.Value; 
            }

            return description; 
        }

        private bool RunValidation()
        {
            return true; 
        }
    }
}
