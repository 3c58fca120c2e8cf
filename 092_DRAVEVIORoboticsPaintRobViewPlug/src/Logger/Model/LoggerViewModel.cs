using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Server;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Model
{
    /// <summary>
    /// The logger as the views see it: the signals chosen for logging, start/stop, and the state of
    /// the log. The signals reach the logger (and its server tags) on Update; Start updates first.
    /// </summary>
    public class LoggerViewModel : BindableBase, IDisposable
    {
        private readonly Logger _logger;
        private readonly DispatchingCollection<ObservableCollection<SignalViewModel>, SignalViewModel> _signals;
        private readonly TriggerEngine _triggerEngine = new TriggerEngine();
        private LogInfo _logInfo = new LogInfo();

        public LoggerViewModel()
            : this(new Logger())
        {
        }

        internal LoggerViewModel(Logger logger)
        {
            _signals = new DispatchingCollection<ObservableCollection<SignalViewModel>, SignalViewModel>(
                new ObservableCollection<SignalViewModel>(), Dispatcher.CurrentDispatcher);
            _logger = logger;
            _logger.LoggerUpdate += (s, e) => LogInfo = e.LogInfo;
            TriggerEngineViewModel = new TriggerEngineViewModel(this, _triggerEngine);
        }

        public DispatchingCollection<ObservableCollection<SignalViewModel>, SignalViewModel> Signals
        {
            get { return _signals; }
        }

        internal TriggerEngineViewModel TriggerEngineViewModel { get; private set; }

        public bool Running
        {
            get { return _logger.Running; }
        }

        public LogInfo LogInfo
        {
            get { return _logInfo; }
            private set { SetProperty(ref _logInfo, value); }
        }

        internal IEnumerable<Triggers.Trigger> GetTriggers()
        {
            return _triggerEngine.GetAllTriggers();
        }

        /// <summary>
        /// Adds a server tag to the signals to log; a tag already in the list is not added twice.
        /// </summary>
        public void AddSignal(ServerSignalViewModel serverSignal)
        {
            string name = serverSignal.FullName;
            if (_signals.Any(s => s.Name == name))
            {
                return;
            }
            Signal signal = new Signal();
            signal.Name = name;
            signal.SignalType = serverSignal.Type == TagType.Boolean ? SignalType.Digital : SignalType.Analog;
            _signals.Add(new SignalViewModel(this, signal));
        }

        internal void RemoveSignal(SignalViewModel signal)
        {
            _signals.Remove(signal);
        }

        /// <summary>
        /// Hands the current signal list to the logger: new signals get their tags, removed ones
        /// lose them.
        /// </summary>
        public void Update()
        {
            _logger.Update(_signals.Select(s => s.Signal).ToList());
        }

        public void StartStop()
        {
            if (_logger.Running)
            {
                _logger.StopLog();
            }
            else
            {
                Update();
                _logger.StartLog();
            }
            OnPropertyChanged("Running");
        }

        public void Dispose()
        {
            _logger.Dispose();
        }
    }

    /// <summary>
    /// One signal in the logger's list.
    /// </summary>
    public class SignalViewModel : BindableBase
    {
        private readonly LoggerViewModel _owner;

        public SignalViewModel(LoggerViewModel owner, Signal signal)
        {
            _owner = owner;
            Signal = signal;
        }

        public Signal Signal { get; private set; }

        public string Name
        {
            get { return Signal.Name; }
        }

        public SignalType SignalType
        {
            get { return Signal.SignalType; }
        }

        /// <summary>Removes the signal from the logger's list.</summary>
        public ICommand DeleteCommand
        {
            get { return new RelayCommand(x => _owner.RemoveSignal(this)); }
        }
    }
}
