/*
 * Searches one log for the times at which a chosen signal starts to meet a condition, and lists
 * those times for selection. SetLogId sets the log and fills the signal list. Search then runs on
 * a worker thread, opens a SignalLogContext and hands off to SearchAnalog or SearchDigital, which
 * share the LastSearchFrom cursor. Each call stops after 200 hits and raises ShowNextButton, so
 * ContinueSearch can resume from the cursor. Picking a hit sets Selected, which raises
 * SelectedSearchResultChanged with a trigger-shaped event argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class SearchVm : BindableBase
    {
        /// <summary>
        /// Fills the fixed choice lists. The operator strings must match the cases in SearchAnalog,
        /// and the bool strings match bool.ToString so SelecetedBool can parse them back.
        /// </summary>
        public SearchVm()
            : base()
        {
            _operations.Add("=");
            _operations.Add("<");
            _operations.Add(">");
            _selectedOp = "<";

            _boolVals.Add("True");
            _boolVals.Add("False");
        }

        /// <summary>
        /// Raised each time Selected is set, carrying the chosen hit as a trigger event named
        /// Search.
        /// </summary>
        public event EventHandler<SelectedTriggerChangedEventArgs> SelectedSearchResultChanged;

        public bool HaveLog { get { return _logId != -1; } }

        List<string> _operations = new List<string>();
        ObservableCollection<DateTime> _results = new ObservableCollection<DateTime>();
        /// <summary>
        /// Log whose values are searched; SetLogId sets it and Search reads it to find the log
        /// start.
        /// </summary>
        int _logId;
        DateTime _selected;
        string _selectedOp;
        Signal _selectedSignal;
        ObservableCollection<Signal> _signals = new ObservableCollection<Signal>();

        public bool CanSearch { get { return SelectedSignal != null; } }

        public bool IsDigital { get { return _selectedSignal != null && _selectedSignal.SignalType == SignalType.Digital; } }
        public List<string> Operations { get { return _operations; } }
        public ObservableCollection<DateTime> Results { get { return _results; } }

        public ICommand SearchCommand
        {
            get
            {
                // A new command object is built on every read, and the async lambda awaits the
                // task that the worker thread completes.
                return new PluginAPI.Util.RelayCommand(async d =>
                {
                    await Search();
                }
                );
            }
        }

        public ICommand SearchNextCommand
        {
            get
            {
                return new PluginAPI.Util.RelayCommand(async d =>
                {
                    await ContinueSearch();
                }
                );
            }
        }

        /// <summary>
        /// Resumes from LastSearchFrom without clearing Results, so the next batch of up to 200
        /// hits is appended to those already listed. The returned task completes once the worker
        /// finishes, whether it found nothing, found hits or threw.
        /// </summary>
        Task ContinueSearch()
        {
            TaskCompletionSource<Task> tcs = new TaskCompletionSource<Task>();
            Task.Run(() =>
        {
            try
            {
                if (_selectedSignal == null)
                {
                    tcs.SetResult(null);
                    return;
                }
                using (SignalLogContext context = new SignalLogContext())
                {
                    // The analog search takes SearchValue, while the digital search uses the
                    // current SelecetedBool field instead.
                    var searchValue = SearchValue;
                    var signalId = _selectedSignal.SignalId;
                    if (IsDigital)
                    {
                        SearchDigital(context, _selecetedBool, signalId);
                    }
                    else
                    {
                        SearchAnalog(context, searchValue, signalId);          
                    }
                }
            }
            catch (Exception ex)
            {
                PluginAPI.Logger.Internal.LogException(ex);
                tcs.SetResult(null);
                return;
            }
            tcs.SetResult(null);
        });
            return tcs.Task;
        }

        public double SearchValue { get; set; }
        public DateTime Selected
        {
            get { return _selected; }

            set
            {
                // FireSelectedChanged is called even when the value did not change, so reselecting
                // the same hit still notifies listeners.
                SetProperty(ref _selected, value);
                FireSelectedChanged();
            }
        }

        public string SelectedOp
        {
            get { return _selectedOp; }
            set
            {
                SetProperty(ref _selectedOp, value);
                // Changing the operator hides the Next button, because LastSearchFrom was advanced
                // under the old condition and a fresh Search is needed.
                ShowNextButton = false;
            }
        }

        public string SelectedSignalName { get { if (_selectedSignal != null) { return _selectedSignal.Name; } return string.Empty; } }

        public Signal SelectedSignal
        {
            get
            {
                return _selectedSignal;
            }
            set
            {
                // Also notifies the derived IsDigital, CanSearch and SelectedSignalName
                // properties, which have no setters of their own.
                SetProperty(ref _selectedSignal, value);
                OnPropertyChanged("IsDigital");
                OnPropertyChanged("CanSearch");
                OnPropertyChanged("SelectedSignalName");
                ShowNextButton = false;
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<Signal> Signals { get { return _signals; } }
        /// <summary>
        /// Tick cursor shared by both search methods. Only values strictly later than it are
        /// examined, and each hit and each run end moves it forward.
        /// </summary>
        long LastSearchFrom { get; set; }
        bool _selecetedBool = true;
        public string SelecetedBool
        {
            get { return _selecetedBool.ToString(); }
            // bool.Parse accepts only true or false text, in any case, and throws otherwise;
            // BoolVals supplies matching strings.
            set { SetProperty(ref _selecetedBool, bool.Parse(value));
            ShowNextButton = false;
        }
        }

        public List<string> BoolVals { get { return _boolVals; } }
        List<string> _boolVals = new List<string>();

        private bool _showNextButton = false;
        public bool ShowNextButton
        {
            get { return _showNextButton; }
            private set
            {
                SetProperty(ref _showNextButton, value);
            }
        }

        void FireSelectedChanged()
        {
            if (SelectedSearchResultChanged != null)
            {
                // Wraps the hit time in a TriggerEvent so listeners can treat search hits like
                // logged triggers; these Ticks become a DateTime again in
                // TriggerEventVm.Timestamp.
                SelectedSearchResultChanged(this, new SelectedTriggerChangedEventArgs(new TriggerEventVm(new TriggerEvent() { TriggerName = "Search", TimeStamp = this.Selected.Ticks })));
            }
        }

        /// <summary>
        /// Starts a new search: clears earlier hits, hides the Next button and, on a worker thread,
        /// resets the cursor to the start of the current log before scanning.
        /// </summary>
        Task Search()
        {
            _results.Clear();
            ShowNextButton = false;
            TaskCompletionSource<Task> tcs = new TaskCompletionSource<Task>();

            if (SelectedSignal != null)
            {
                Task.Run(() =>
                {
                    try
                    {
                        using (SignalLogContext context = new SignalLogContext())
                        {
                            var log = context.Log.FirstOrDefault(x => x.LogId == _logId);
                            if (log == null)
                            {
                                return;
                            }
                            // Values stamped exactly at the log start are skipped, because the
                            // queries compare with a strict greater-than.
                            this.LastSearchFrom = log.Start;
                            var searchValue = SearchValue;
                            var signalId = SelectedSignal.SignalId;
                            if (IsDigital)
                            {
                                SearchDigital(context, _selecetedBool, signalId);
                            }
                            else
                            {
                                SearchAnalog(context, searchValue, signalId);                          
                            }
                            tcs.SetResult(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        PluginAPI.Logger.Internal.LogException(ex);
                        tcs.SetResult(null);
                    }
                });
            }
            return tcs.Task;
        }

        /// <summary>
        /// Reports the start of each run in which the signal meets the condition, not every
        /// matching sample. Example with operator &gt; and value 5, and samples 3, 6, 7, 4, 8 at
        /// times t1 to t5: the first hit is t2, the run ends at t4 because 4 &lt; 5, and the cursor
        /// jumps to t4. The next hit is then t5, and t3 is never reported.
        /// </summary>
        void SearchAnalog(SignalLogContext context, double searchValue, int signalId)
        {
                                int searchlimit = 200;
                        while (searchlimit > 0)
                        {
                            searchlimit--;
                            // Declared inside the loop so each queued BeginInvoke callback keeps
                            // its own sample; a variable shared across passes would be read by
                            // those callbacks after it had moved on.
                            AnalogValue av = null;

                            switch (_selectedOp)
                            {
                                case ">":
                                    av = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value > searchValue);
                                    break;
                                case "<":
                                    av = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value < searchValue);
                                    break;
                                // Any operator other than > or < lands here and compares doubles
                                // for exact equality.
                                default:
                                    av = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value == searchValue);
                                    break;
                            }

                            if (av == null)
                            {
                                break;
                            }
                            // Timestamp is a tick count. The add goes through BeginInvoke rather
                            // than changing the bound collection directly from this worker thread.
                            BeginInvoke(() => { Results.Add(new DateTime(av.Timestamp.Value)); });

                            LastSearchFrom = av.Timestamp.Value;
                            AnalogValue runEnd = null;
                            switch (_selectedOp)
                            {
                                case ">":
                                    // The run ends at the first later sample strictly below the
                                    // threshold, so samples equal to it keep a > run going; the <
                                    // case mirrors this.
                                    runEnd = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value < searchValue);
                                    break;
                                case "<":
                                    runEnd = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value > searchValue);
                                    break;
                                default:
                                    runEnd = context.AnalogValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value != searchValue);
                                    break;
                            }

                            // With no run end, the signal meets the condition to the end of the
                            // data, so no further hit can follow.
                            if (runEnd == null)
                            {
                                break;
                            }
                            LastSearchFrom = runEnd.Timestamp.Value;
                        }
            // searchlimit reaches 0 only when all 200 passes were started, which shows the Next
            // button for ContinueSearch.
            ShowNextButton = searchlimit == 0; 
            }

        /// <summary>
        /// Runs the same run-start scan as SearchAnalog on the DigitalValue table. A hit is the
        /// first sample equal to the chosen bool, and its run ends at the next sample with the
        /// other value.
        /// </summary>
        void SearchDigital(SignalLogContext context, bool searchValue, int signalId)
        {
            int searchlimit = 200;
            while (searchlimit > 0)
            {
                searchlimit--;
                var av = context.DigitalValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value == searchValue);

                if (av == null)
                {
                    break;
                }
                BeginInvoke(() => { Results.Add(new DateTime(av.Timestamp.Value)); });

                LastSearchFrom = av.Timestamp.Value;

                var runEnd = context.DigitalValue.OrderBy(x => x.Timestamp).FirstOrDefault(x => x.SignalId == signalId && x.Timestamp > LastSearchFrom && x.Value != searchValue);

                if (runEnd == null)
                {
                    break;
                }
                LastSearchFrom = runEnd.Timestamp.Value;
            }
            ShowNextButton = searchlimit == 0;
        }

        /// <summary>
        /// Called from TriggerEngineVm.SetLogId. The clear is queued ahead of the additions so the
        /// list is refilled for the new log, and it stays empty if the log is not found.
        /// </summary>
        internal void SetLogId(int logId)
        {
            BeginInvoke(() => { Signals.Clear(); });

            _logId = logId;
            BeginInvoke(() => { OnPropertyChanged("HaveLog"); });

            using (SignalLogContext context = new SignalLogContext())
            {
                var log = context.Log.FirstOrDefault(x => x.LogId == _logId);
                if (log == null)
                {
                    return;
                }
                foreach (var sig in log.Signal)
                {
                    // sig is the foreach variable, which C# captures per iteration, so each
                    // callback adds its own signal.
                    BeginInvoke(() => { Signals.Add(sig); });
                }
            }
        }
    }
}
