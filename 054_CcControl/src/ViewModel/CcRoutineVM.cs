using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CcControl.Model;
using CcControl.ViewModel.Commands;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace CcControl.ViewModel
{
    /// <summary>
    /// View model of one routine. It holds one SignalVM per model signal plus any configured
    /// signals the model lacks. Edits go through the command manager so they can be undone.
    /// </summary>
    public class CcRoutineVM : BindableBase 
    {    
        /// <summary>
        /// Evnent to signal that the underlaying model have been changed
        /// </summary>
        public event EventHandler ModelChanged;
        
      

        private CommandManager _commandManager = new CommandManager();

        private CcRoutine _model;

        /// <summary>
        /// Collection over signals in the routine
        /// </summary>
        private ObservableCollection<SignalVM> _signals = new ObservableCollection<SignalVM>();

        /// <summary>
        /// Collection of SetTm signals used to show info about script line and to do some other checks
        /// </summary>
        private ObservableCollection<SetTmSignalVm> _setTmSignals = new ObservableCollection<SetTmSignalVm>();

        /// <summary>
        /// Drag property used in the MainWindow.xaml view to keep track of what main signal is used
        /// in the drag operation
        /// </summary>
        private SignalVM _dragSignal;

        /// <summary>
        /// Blocksize of signals in script viewer
        /// </summary>
        private double _timeBlocks = 0.5;

        /// <summary>
        /// The vm have a state where is keep track of settings that is used for displaying the script
        /// These settings shold be placed in a state object whitch have changed events OBS! 
        /// and instanse of the object should  be injected in the view model. 
        /// </summary>
        private int _pixelsPerBlock = 25;

        private Facade _facade = new Facade();

        private IEnumerable<ConfigSignalVM> _configSignals;

        /// <summary>
        /// Routine view model contructor
        /// The view model contructor takes a routine model as arguments
        /// </summary>
        public CcRoutineVM(CcRoutine model):this(model, null)
        {
            ;
        }

        /// <summary>
        /// Routine view model contructor
        /// The view model contructor takes a routine model as arguments
        /// </summary>
        public CcRoutineVM(CcRoutine model, IEnumerable<ConfigSignalVM> config)
        {
            _model = model;
            _configSignals = config;

            BuildVM();
        }
        
        /// <summary>
        /// Order matters here. Model signals come first so config entries attach to them.
        /// Config-only signals follow, then the SetTm list is rebuilt, and everything is sorted by
        /// Order.
        /// </summary>
        private void BuildVM()
        {
            _signals.Clear();
            if (_model != null)
            {
                foreach (CcControl.Model.Signal item in _model)
                {
                    ConfigSignalVM conSig = GetConfigSignal(_configSignals, item);

                    _signals.Add(new SignalVM(item, this, conSig));
                }

                AddConfigSignals();

                ClearAndAddSetTmSignalsVm();

                OrderSignals();
            }
        }

        private void AddConfigSignals()
        {
            if (_configSignals != null)
            {
                // Matches names case-insensitively, so a configured signal that already exists is
                // never added twice.
                var newSignals =
                    from c in _configSignals
                    where !_signals.Any(x => x.Name.Equals(c.Name, StringComparison.OrdinalIgnoreCase))
                    select c;

                foreach (var item in newSignals)
                {
                    _signals.Add(new SignalVM(new CcControl.Model.Signal(item.Name, _model), this, item));
                }
            }
        }

        private ConfigSignalVM GetConfigSignal(IEnumerable<ConfigSignalVM> config, CcControl.Model.Signal item)
        {
            if (config == null)
            {
                return null;
            }

            // Returns null when there is no config. The first entry wins if a name repeats.
            return config.Where(x => x.Name.Equals(item.Name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        #region Properties
        /// <summary>
        /// Collection of SetTm signals used to show info about script line and to do some other checks
        /// </summary>
        public ObservableCollection<SetTmSignalVm> SetTmSignals
        {
            get { return _setTmSignals; }
        }


        internal RwMode Mode
        {
            get { return _model.Mode; }
        }

        /// <summary>
        /// Has error, indicates if the model contains any syntax errors
        /// </summary>
        public bool HasError { get { return _model.ErrorList.Count > 0; } }

        /// <summary>
        /// The name of the script(routine)
        /// </summary>
        public String Name { get { return _model.Name; } }

        public bool CanUndo
        {
            get { return _commandManager.CanUndo; }
        }

        public int PixelsPerBlock
        {
            get { return _pixelsPerBlock; }
        }

        /// <summary>
        /// The underlying routine model
        /// </summary>
        public CcRoutine Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Get or Set the timeblock
        /// </summary>
        public double BlockSize
        {
            get { return _timeBlocks; }
            set { SetProperty(ref _timeBlocks, value, null); }
        }

        /// <summary>
        /// Hit tolerance is 20% of a block, e.g. 0.1 for BlockSize 0.5. Drag checks use it as is;
        /// SetTm picking uses twice this value.
        /// </summary>
        public double DragCheckValue
        {
            get { return BlockSize * 0.2; }
        }

        public ObservableCollection<SignalVM> Signals
        {
            get { return _signals; }
        }

        /// <summary>
        /// Gets the end of the seqence time
        /// </summary>
        public double SequenceEndTime
        {
            get 
            { 
                // -1 signals that no routine is loaded.
                if(_model == null)
                {
                    return -1;
                }
                return _model.SequenceEndTime;
            }
        }

        public Thickness SequenceEndTimeMargin
        {
            get
            {
                // Left margin equal to the sequence end in pixels, e.g. 3.0 / 0.5 * 25 = 150.
                return new Thickness(SequenceEndTime / BlockSize * PixelsPerBlock, 0, 0, 0);
            }
        }

        public double ScreenEndTime
        {
            get
            {
                // Adds 25 time units past the sequence end, not pixels or blocks.
                return SequenceEndTime + 25;
            }
        }

        public bool InDrag
        {
            get { return _dragSignal != null; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Execute the command, update the view model 
        /// </summary>
        public bool Execute(Command command)
        {
            bool res = _commandManager.Execute(command);

            // Only a successful command refreshes the view model and raises ModelChanged.
            if (res)
            {
                Update();
                FireModelChanged();
            }

            return res;
        }

        public void Undo()
        {
            if (_commandManager.Undo())
            {
                Update();
                FireModelChanged();
            }
        }

        public SignalVM GetSignal(string signalName)
        {
            return _signals.Where(c => c.Name.Equals(signalName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        public string ToRw6String()
        {
            return _model.ToSequenceString(ccSequenceType.RW6);
        }

        public string ToRw5String()
        {
            return _model.ToSequenceString(ccSequenceType.RW5);
        }

        internal void Update()
        {
            foreach (var item in _signals)
            {
                item.Update();
            }

            ClearAndAddSetTmSignalsVm();
        }

        public bool ClickAt(double timeSinceStart, SignalVM signal)
        {
            // Any drag in progress is cancelled first, so the click is not mixed with a pending
            // drag.
            if (InDrag)
            {
                CancelDrag();
            }

           

            Command cmd = CommandFactory.GetCommand(this, timeSinceStart, signal);
            return  Execute(cmd) ;
        }

        /// <summary>
        /// Changes the value of the signal at position
        /// </summary>
        /// <param name="newValue">String with the new value</param>
        /// <param name="timeSinceStart">The time the value should be changed</param>
        /// <param name="signal">The signal</param>
        public bool SetValue(double newValue,double timeSinceStart, SignalVM signal)
        {
            SegmentVM segment = signal.GetSegmentAt(timeSinceStart);

            // With no segment at that time, no command is created and false is returned.
            if(segment != null)
            {
                ChangeSetTmCommand cmd = new ChangeSetTmCommand(segment.StartSetTmSignal, newValue, double.NaN);
                return Execute(cmd);
            }
            else
            {
                return false;
            }
        }


        public bool StartDrag(SignalVM signal, double startTime)
        {

            bool res = signal.StartDrag(startTime, BlockSize);

            if(res)
            {
                _dragSignal = signal;
            }

            return res;
        }

        /// <summary>
        /// Requires a successful StartDrag; otherwise _dragSignal is null.
        /// </summary>
        public void UpdateDrag(double currentTime)
        {
            _dragSignal.UpdateDrag(currentTime);
        }

        public void CancelDrag()
        {
            if (_dragSignal != null)
            {    
                _dragSignal.CancelDrag();
                _dragSignal = null;
            }
        }

        private double TimeToStartOfBlock(double time)
        {
            return TimeToStartOfBlock(time, BlockSize);
        }

        /// <summary>
        /// Snaps down to a block boundary, e.g. 1.3 with 0.5 gives 1.0. Exact multiples are
        /// unchanged, and blockSize must be nonzero.
        /// </summary>
        internal static double TimeToStartOfBlock(double time, double blockSize)
        {
            double t = time / blockSize;
            double ret = Math.Floor(t) * blockSize;

            return ret;
        }

        private double TimeToEndOfBlock(double time)
        {
            return TimeToEndOfBlock(time, BlockSize);
        }

        /// <summary>
        /// Snaps up to a block boundary, e.g. 1.3 with 0.5 gives 1.5.
        /// </summary>
        internal static double TimeToEndOfBlock(double time, double blockSize)
        {
            double t = time / blockSize;
            double ret = Math.Ceiling(t) * blockSize;

            return ret;
        }

        internal SetTmSignalVm GetSetTmSignalAt(Point pos)
        {
            int signalIndex = GetSignalIndex(pos);

            if (signalIndex >= 0 && _signals.Count > signalIndex)
            {
                double x = GetTimeAtPos(pos);

                return GetSetTmSignalAt(x, _signals[signalIndex]);
            }

            return null;
        }

        /// <summary>
        /// Get and set tm signal that where click, if no signal is at time point null is returned
        /// </summary>
        /// <param name="timeAtClick">The time that is zero or more blocks to start or end off a set tm signal</param>
        /// <param name="signal">The signal to search in</param>
        /// <returns>Null or an instanse of set tm</returns>
        public SetTmSignalVm GetSetTmSignalAt(double timeAtClick, SignalVM signal)
        {
            // Accepts SetTm signals on the row within 2 * DragCheckValue, i.e. 0.2 for BlockSize
            // 0.5. When more than one matches, the result is null rather than a guess.
            var setTm = 
                SetTmSignals.Where(x => 
                    (x.SignalName.Equals(signal.Name, StringComparison.OrdinalIgnoreCase))
                    && Math.Abs(x.WaitFromStart - timeAtClick) <= DragCheckValue * 2).ToList();

            if(setTm.Count() == 1)
            {
                return setTm.FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        internal void ClickAt(Point pos)
        {
            int signalIndex = GetSignalIndex(pos);

            if (signalIndex >= 0 && _signals.Count > signalIndex)
            {
                double x = GetTimeAtPos(pos);

                ClickAt(x, _signals[signalIndex]);
            }
        }

        internal bool StartDrag(Point pos)
        {
            int signalIndex = GetSignalIndex(pos);

            return (signalIndex >= 0 && _signals.Count > signalIndex
                     && StartDrag(_signals[signalIndex], GetTimeAtPos(pos)));
        }

        internal void UpdateDrag(Point currentPos)
        {
            double time = GetTimeAtPos(currentPos);
            UpdateDrag(time);
        }

        internal bool IsDragAllowed(Point pos)
        {
            int signalIndex = GetSignalIndex(pos);

            if (signalIndex > -1 && _signals.Count > signalIndex)
            {
                double x = GetTimeAtPos(pos);
                foreach (var item in _signals[signalIndex].Segments)
                {
                    // Dragging is allowed only strictly within DragCheckValue of some segment's
                    // start or end.
                    if ((item.EndSetTmSignal != null && Math.Abs(item.EndSetTmSignal.WaitFromStart - x) < DragCheckValue) ||
                        (item.StartSetTmSignal != null && Math.Abs(item.StartSetTmSignal.WaitFromStart - x) < DragCheckValue))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private int GetSignalIndex(Point pos)
        {
            //Space between signal rows
            int spacingY = 6;

            // Rows are PixelsPerBlock plus 6 px apart: with 25, y 0–30.9 is row 0 and y 31–61.9 is
            // row 1. Negative y gives -1, which the callers reject.
            return (int)Math.Floor(pos.Y / (PixelsPerBlock + spacingY));
        }

        internal double GetTimeAtPos(Point pos)
        {
            // Inverse of the panel mapping, e.g. x 75 with 25 px per block of 0.5 gives 1.5.
            return (pos.X / PixelsPerBlock) * BlockSize;
        }

        void FireModelChanged()
        {
            if (ModelChanged != null)
            {
                ModelChanged(this, null);
            }
        }

        public void FinishDrag()
        {
            // _dragSignal is cleared before Execute, so InDrag is already false while the view
            // model refreshes.
            DragSegmentVm dragSegment = _dragSignal.FinishDrag();
            Command cmd = CommandFactory.GetCommand(_dragSignal, dragSegment);
            _dragSignal = null;
            Execute(cmd);
        }

        private void ClearAndAddSetTmSignalsVm()
        {
            _setTmSignals.Clear();

            foreach(SetTmSignal item in _model.SetTmSignals)
            {
                _setTmSignals.Add(new SetTmSignalVm(this, item));
            }

            // Commands may have moved the sequence end, so the bound margin is re-notified here.
            OnPropertyChanged("SequenceEndTimeMargin");
        }
        #endregion


        internal string ToRwString()
        {
            if (_model == null)
            {
                return string.Empty;
            }
            
            // Any mode other than RW6 is written as RW5.
            if (_model.Mode == RwMode.RW6)
            {
                return ToRw6String();
            }
            else
            {
                return ToRw5String();
            }
        }

        /// <summary>
        /// Update the routine model
        /// Only support RW5 mode, giving RW6 routine as a parameter will result in an exception
        /// Changes to alter length of the script will not be reflect in the view model, and no commands will be
        /// comitted in the view model.
        /// These changees will be reflected in the underlaying model though.
        /// </summary>
        /// <param name="routineModel"> New cc routine model </param>
        public void UpdateModel(CcRoutine routineModel)
        {
            // Both the current and the new routine must be RW5. The check runs before anything is
            // changed.
            if(Mode != RwMode.RW5 || routineModel.Mode != RwMode.RW5)
            {
                throw new CcControlException("Only support update of model in RW5 mode");
            }

            _model.UpdateModel(routineModel);
            // Stored commands hold segment view models that BuildVM discards, so the undo history
            // is cleared.
            _commandManager.Clear();
            BuildVM();
        }

        public void OrderSignals()
        {
            // The sorted list is copied before Clear, because OrderBy reads _signals lazily. Equal
            // Order values keep their current relative order.
            var order = _signals.OrderBy(d => d.Order).ToList();
            _signals.Clear();

            foreach (var item in order)
            {
                _signals.Add(item);
            }
        }

        public override string ToString()
        {
            return Name;
        }

        internal void AddSignal(SignalVM signalVm)
        {
            _signals.Add(signalVm);
        }

        internal void RemoveSignal(SignalVM signalVm)
        {
            _signals.Remove(signalVm);
        }

        public void UpdateConfig(IEnumerable<ConfigSignalVM> config)
        {
            _configSignals = config;

            // config must not be null here, unlike in the constructor.
            foreach (ConfigSignalVM configSig in config)
            {
                // This match is case-sensitive, unlike the removal test below.
                SignalVM itemFromModel =
                    _signals.Where(x => x.Name == configSig.Name).FirstOrDefault();

                if (itemFromModel != null)
                {
                    configSig.UpdateSignalVm(itemFromModel);
                }
            }
      
            // Collected into a list first, so deleting through the facade does not change _signals
            // while it is being enumerated.
            var signalToRemove =  _signals.Where(x => !config.Any(c => c.Name.Equals(x.Name, StringComparison.OrdinalIgnoreCase))).ToList();

            foreach (var s in signalToRemove)
            {
                _facade.DeleteSignalConfig(s, this);
            }

            // Configured signals missing after the removals are added again, then the list is
            // re-sorted.
            AddConfigSignals();
            OrderSignals();
        }
    }    
}
