/*
 * View model behind the device list. It loads devices and machines from the database into an
 * observable list, and refills that list each time the controller raises its database-updated
 * event. A one-shot timer, re-armed each second, counts down to the next expected update. Commands
 * open a device's detail dialog or start a data read while a wait cursor is shown, and that cursor
 * is cleared when the next update event arrives. The internal edit methods write to the database
 * and then reload the list. Dispose detaches the event and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm.GUI
{
    public class ControllerVm : BindableBase, IDisposable
    {
        private ObservableCollection<LcmDeviceVm> _items = new ObservableCollection<LcmDeviceVm>();
        private bool _hideOffline = true;
        private ListCollectionView _collectionView;
        private bool _groupByMachine;
        /// <summary>
        /// Both commands are created on first read of their properties and reused after that.
        /// </summary>
        private Command _refreshCommand;
        private Command _viewItemDetailsCommand;
        /// <summary>
        /// Captured at construction, so the object must be created on the UI thread for the later
        /// Send calls to run there.
        /// </summary>
        private SynchronizationContext _uiContext;
        private double _dataBaseUpdateTimeInMs;
        private double _timeLeftToNextUpdateInMs;
        private string _dbErrorText;
        private DateTime _dueTime;
        private Timer _timer;
        private bool _loading;
        private List<Robot> _robots;
        private LcmDeviceVm _selectedItem;
        private object _timerLock = new object();
        /// <summary>
        /// Static, so every instance shares one lock for the items collection.
        /// </summary>
        private static readonly object _itemsLock = new object();

        public ControllerVm()
        {
            DataBaseUpdateTimeInMs = LcmController.DatabaseUpdateIntervalInMs;
            _dueTime = LcmController.LastUpdated.AddMilliseconds(DataBaseUpdateTimeInMs);

            _uiContext = SynchronizationContext.Current;

            _collectionView = new ListCollectionView(_items);

            // Lets WPF bindings read Items from other threads, as long as changes hold the shared
            // lock.
            BindingOperations.EnableCollectionSynchronization(Items, _itemsLock);

            // Without a controller there is no update event to follow and no countdown timer.
            if (LcmController.Current != null)
            {
                LcmController.Current.DataBaseUpdated += Current_DataBaseUpdated;


                lock (_timerLock)
                {
                    if (_timer == null)
                    {
                        // Due in 1000 ms with an infinite period, so it fires once; the callback
                        // re-arms it.
                        _timer = new Timer(TimerCallback, null, 1000, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the countdown and re-arms for one more second, so two ticks never overlap.
        /// For example, a due time of 10:00:30 read at 10:00:25 gives 5000; after the due time
        /// passes the value goes negative.
        /// </summary>
        private void TimerCallback(object state)
        {
            // Shares this lock with Dispose, so a tick already in progress cannot re-arm a timer
            // that was just disposed.
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    TimeLeftToNextUpdateInMs = _dueTime.Subtract(DateTime.Now).TotalMilliseconds;
                    _timer.Change(1000, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Takes the new interval and last-update time from the event. It then sets or clears the
        /// connection error, reloads the list, and clears the wait cursor set by
        /// ExecuteRefreshCommand, which enables RefreshCommand again.
        /// </summary>
        private void Current_DataBaseUpdated(object sender, LcmDatabaseUpdatedEventArgs e)
        {
            DataBaseUpdateTimeInMs = e.DatabaseUpdateIntervalInMs;
            _dueTime = e.LastUpdated.AddMilliseconds(DataBaseUpdateTimeInMs);

            if (e.DbConnectionOK)
            {
                ErrorText = String.Empty;
            }
            else
            {
                ErrorText = Translation.GetString("lcmConnectionFailure");
            }

            OnPropertyChanged("EmptyList");
            GetData();

            // Send blocks until the UI thread has run the delegate, because the cursor may only be
            // changed there.
            _uiContext.Send(o => { Mouse.OverrideCursor = null; }, null);
        }

        public double DataBaseUpdateTimeInMs
        {
            get { return _dataBaseUpdateTimeInMs; }
            set { SetProperty(ref _dataBaseUpdateTimeInMs, value); }
        }

        public double TimeLeftToNextUpdateInMs
        {
            get { return _timeLeftToNextUpdateInMs; }
            set { SetProperty(ref _timeLeftToNextUpdateInMs, value); }
        }

        public string TimerToolTipValue
        {
            get { return Translation.GetString("lblTimerTooltip"); }
        }

        /// <summary>
        /// Checked in order: while loading it returns a fixed loading text; with no stored error it
        /// returns the translated empty-list text; otherwise it returns the database error.
        /// </summary>
        public string ErrorText
        {
            get
            {
                if (Loading)
                {
                    return "Loading data..";
                }

                if (string.IsNullOrEmpty(_dbErrorText))
                {
                    return Translation.GetString("lblEmpty");
                }

                return _dbErrorText;
            }
            set { SetProperty(ref _dbErrorText, value); }
        }

        public ICommand ViewItemDetailsCommand
        {
            get
            {
                return _viewItemDetailsCommand ??
                       (_viewItemDetailsCommand = new Command(ExecuteViewItemDetailsCommand,
                           CanExecuteViewItemDetailsCommand));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ??
                       (_refreshCommand = new Command(ExecuteRefreshCommand,
                           CanExecuteRefreshCommand));
            }
        }

        public void ExecuteViewItemDetailsCommand(object parameter)
        {
            // Runs on the UI thread and returns only after the modal dialog closes. Nothing
            // happens when no item is selected.
            _uiContext.Send(o =>
            {
                if (SelectedItem != null)
                {
                    DetailLcmItemWindow window = new DetailLcmItemWindow();
                    window.Databind(SelectedItem);
                    window.Translate();
                    window.ViewMode();
                    window.ShowDialog();
                }

            }, null);
        }

        public void ExecuteRefreshCommand(object parameter)
        {
            // The wait cursor makes CanExecuteRefreshCommand return false until
            // Current_DataBaseUpdated clears it.
            _uiContext.Send(o => { Mouse.OverrideCursor = Cursors.Wait; }, null);
            LcmLoggerPlugin.ReadLcmData();
           
        }

        public bool CanExecuteRefreshCommand(object parameter)
        {
            return Mouse.OverrideCursor != Cursors.Wait;
        }

        public bool CanExecuteViewItemDetailsCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Each change also raises ErrorText, because that text depends on this flag.
        /// </summary>
        private bool Loading
        {
            get { return _loading; }
            set
            {
                _loading = value;
                OnPropertyChanged("ErrorText");
            }
        }

        /// <summary>
        /// Reloads all items and their robots, keeps the items whose robot is visible, and queues a
        /// rebuild of Items. Errors are logged and not thrown.
        /// </summary>
        internal void GetData()
        {
            try
            {
                Loading = true;

                // -1 means nothing was selected before the reload.
                int selectedItemMetadataId = -1;
                if (SelectedItem != null) selectedItemMetadataId = SelectedItem.LcmItem.LcmItemMetadataId;

                using (var db = Data.LcmDataContext.GetContext())
                {
                    _robots = db.Robots.ToList();

                    var itemMetadata = db.LcmItems.ToList();

                    foreach (var item in itemMetadata)
                    {
                        // load current 
                        item.GetCurrent(db);

                        // load robot for visible flag
                        db.Entry(item).Reference("Robot").Load();
                    }

                    // Deferred: the query runs over the loaded list only when the queued refill
                    // enumerates it, and it creates new view models at that time.
                    var vms = itemMetadata.Where(x => x.Robot.Visible).Select(x => new LcmDeviceVm(x));

                    // Clear and refill run as queued actions after this method returns, so Items
                    // is not yet updated when EmptyList is raised below; the refill raises it again.
                    BeginInvoke(new Action(() => _items.Clear()));
                    BeginInvoke(new Action(
                        () =>
                        {
                            foreach (var vm in vms)
                            {
                                _items.Add(vm);
                            }

                            if (_items.Any())
                            {
                                // Keeps the selection across reloads. For example, if id 7 was
                                // selected and is still listed, it is selected again; if it is
                                // gone, the first item is selected; if the list is empty, the
                                // selection is null.
                                if (selectedItemMetadataId != -1)
                                {
                                    SelectedItem = _items.Where(x => x.LcmItem.LcmItemMetadataId == selectedItemMetadataId).FirstOrDefault();
                                }

                                if (SelectedItem == null)
                                {
                                    SelectedItem = _items.First();
                                }
                            }
                            else
                            {
                                SelectedItem = null;
                            }

                            OnPropertyChanged("EmptyList");
                        }));
                }

                OnPropertyChanged("EmptyList");
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
            finally
            {
                Loading = false;
            }
        }

        public bool GroupByMachine
        {
            get { return _groupByMachine; }
            set
            {
                SetProperty(ref _groupByMachine, value);
                OnPropertyChanged("ItemsFiltered");
            }
        }

        public bool EmptyList
        {
            get
            {
                return Items.Count == 0;
            }
        }

        public void Dispose()
        {
            if (LcmController.Current != null)
            {
                LcmController.Current.DataBaseUpdated -= Current_DataBaseUpdated;
            }

            // The timer is nulled under the lock, so a tick that is already running sees null and
            // does not re-arm.
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        /// <summary>
        /// Each read resets grouping and sets the offline filter from the current flags, so the
        /// setters of GroupByMachine and HideOffline raise a change for this property to make
        /// bindings read it again.
        /// </summary>
        public ListCollectionView ItemsFiltered
        {
            get
            {
                _collectionView.GroupDescriptions.Clear();
                if (GroupByMachine)
                {
                    // Groups by the MachineName property of each LcmDeviceVm.
                    _collectionView.GroupDescriptions.Add(new PropertyGroupDescription("MachineName"));
                }
               
                if (HideOffline)
                {
                    _collectionView.Filter = HideOfflineFilter;
                }
                else
                {
                    _collectionView.Filter = null;
                }

                return _collectionView;
            }
        }

        /// <summary>
        /// Hides anything that is not an LcmDeviceVm, as well as devices that are not online.
        /// </summary>
        private bool HideOfflineFilter(object obj)
        {
            LcmDeviceVm vm = obj as LcmDeviceVm;
            return vm != null && vm.IsOnline;
        }

        public ObservableCollection<LcmDeviceVm> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Null until the first GetData; after that it holds the robots from the last load.
        /// </summary>
        public List<Robot> Robots
        {
            get { return _robots; }
        }

        public bool HideOffline
        {
            get { return _hideOffline; }
            set
            {
                SetProperty(ref _hideOffline, value);
                OnPropertyChanged("ItemsFiltered");
            }
        }

        public LcmDeviceVm SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }


        /// <summary>
        /// Starts a new history for the item and then runs a full refresh, which shows the wait
        /// cursor and reads the data again, rather than only calling GetData.
        /// </summary>
        internal void ResetLcmItem(LcmDeviceVm selectedItem)
        {
            using (var lcmDb = Data.LcmDataContext.GetContext())
            {
                var item = lcmDb.LcmItems.FirstOrDefault(x => x.LcmItemMetadataId == selectedItem.LcmItem.LcmItemMetadataId);
                item.CreateNewHistory(lcmDb);

                lcmDb.SaveChanges();
            }

            ExecuteRefreshCommand(null);
        }

        internal void DeleteItem(LcmDeviceVm selectedItem)
        {
            using (var lcmDb = Data.LcmDataContext.GetContext())
            {
                var item = lcmDb.LcmItems.FirstOrDefault(x => x.LcmItemMetadataId == selectedItem.LcmItem.LcmItemMetadataId);
                // Only flags the row as deleted; the row itself stays in the database.
                item.Deleted = true;
                lcmDb.SaveChanges();
            }

            // don't wait for refresh, update list
            GetData();
        }

        internal void DeleteMachine(string machineName)
        {
            try
            {
                using (var lcmDb = Data.LcmDataContext.GetContext())
                {
                    var robot = lcmDb.Robots.FirstOrDefault(x => x.Name == machineName);
                    // Deletes the robot row by its id with raw SQL, after looking up the robot by
                    // name.
                    lcmDb.Database.ExecuteSqlCommand("delete from [LcmData].[dbo].[Robots] where [RobotId] = @p0", robot.RobotId);
                }

                // don't wait for refresh, update list
                GetData();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }

        /// <summary>
        /// Copies each machine's Visible flag to its robot and saves all the changes at once.
        /// GetData then drops the items of hidden robots.
        /// </summary>
        internal void UpdateMachinesVisible(List<MachineVm> machines)
        {
            try
            {
                using (var lcmDb = Data.LcmDataContext.GetContext())
                {
                    foreach (var machine in machines)
                    {
                        var robot = lcmDb.Robots.FirstOrDefault(x => x.RobotId == machine.RobotId);
                        robot.Visible = machine.Visible;
                    }

                    // One SaveChanges call for the whole list.
                    lcmDb.SaveChanges();
                }

                // don't wait for refresh, update list
                GetData();
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }
        }
    }
}
