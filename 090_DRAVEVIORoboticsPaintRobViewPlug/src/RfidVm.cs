/*
 * View models behind the RFID table. RfidTableVm loads rows on a thread-pool thread, gets the
 * result back through a TaskCompletionSource, and then fills one of three list view models that it
 * exposes through Data; IsLoading and IsDataReady mirror each other while a load runs. RfidEntryVm
 * shows either a stored reading or a last-seen record and decodes tag fields on read. RfidUsageVm
 * pairs a reading with the reading that ended its period, or with the last-seen record, to show
 * hours in use. Selection changes flow back to RfidTableVm, which raises Updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Runtime.CompilerServices;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using System.Data.Entity;
using System.Linq.Expressions;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    /// <summary>
    /// Each constructor sets one of the two wrapped records, and every getter checks the last-seen
    /// record first.
    /// </summary>
    public class RfidEntryVm : BindableBase
    {
        static string SN1_FORMAT = "534E01";                                        // SN1
        RfidEntry _entry;
        RfidEntryLastSeen _lastEntry;

        public RfidEntryVm(RfidEntry entry)
        {
            _entry = entry;
        }

        public RfidEntryVm(RfidEntryLastSeen lastEntry)
        {
            _lastEntry = lastEntry;
        }

        /// <summary>
        /// Prefers LastSeen when it is present. A last-seen wrapper without LastSeen uses its own
        /// Timestamp instead.
        /// </summary>
        public string Timestamp
        {
            get
            {
                if (_lastEntry != null)
                {
                    if (_lastEntry.LastSeen.HasValue)
                    {
                        // Shown as two-digit day, month and year followed by a 24-hour time.
                        return _lastEntry.LastSeen.Value.ToString("dd.MM.yy HH:mm:ss");
                    }
                    return _lastEntry.Timestamp.ToString("dd.MM.yy HH:mm:ss");
                }
                return _entry.Timestamp.ToString("dd.MM.yy HH:mm:ss");
            }
        }

        public string RobotSerialNumber
        {
            get
            {
                if (_lastEntry != null)
                    return _lastEntry.RobotSerialNumber;
                return _entry.RobotSerialNumber;
            }
        }

        public string SystemName
        {
            get
            {
                if (_lastEntry != null)
                    return _lastEntry.SystemName ?? string.Empty;
                return _entry.SystemName ?? string.Empty;
            }
        }

        public string RfidTag
        {
            get
            {
                if (_lastEntry != null)
                    return _lastEntry.RfidTag;
                return _entry.RfidTag;
            }
        }

        public string ModuleArticle
        {
            get
            {
                if (_lastEntry != null)
                    return ConvertToModuleArticleString(_lastEntry.ModuleArticle);
                return ConvertToModuleArticleString(_entry.ModuleArticle);
            }
        }

        public string ManufacturingNumber
        {
            get
            {
                // Decodes from the RfidTag property, so it works for either wrapped record: for
                // the digits 01FFF8 at offset 18, the masked bits 3 to 16 give 16383 and bits 17
                // to 23 give 0, so the result is 016383.
                var mH = Convert.ToInt32(RfidTag.Substring(18, 6), 16);
                int filterMH = 0x01FFF8;
                int manufacturingH = (mH & filterMH) >> 3;
                int filterM = 0xFE0000;
                int manufacturing = (mH & filterM) >> (5 * 4 - 3);
                return Convert.ToString(manufacturing) + manufacturingH.ToString("00000");
            }
        }

        public string DrawingNumber
        {
            get
            {
                // Stripping SN1_FORMAT first makes offsets 6 to 9 and 10 count in the remaining
                // text; a tag that is too short throws ArgumentOutOfRangeException.
                var dA = RfidTag.Replace(SN1_FORMAT, "");
                var dH = dA.Substring(6, 4);
                var dM = dA.Substring(10, 1);
                var i_dH = Convert.ToInt32(dH, 16);
                var i_dM = Convert.ToInt32(dM, 16);
                return i_dH.ToString("00000") + "-" + i_dM.ToString("00");
            }
        }

        /// <summary>
        /// Static so that RfidUsageVm can name module articles with the same mapping.
        /// </summary>
        public static string ConvertToModuleArticleString(byte moduleArticle)
        {
            switch (moduleArticle)
            {
                case 0:
                    return "Air Motor";
                case 1:
                    return "Bellcup";
                case 2:
                    return "Shaping nozzle";
                default:
                    return "N/a";
            }
        }
    }
    /// <summary>
    /// Owns the three list view models for the life of the table and switches Data between them.
    /// Each loader sets IsLoading, clears Data, queries on a worker thread and refills the chosen
    /// list once the worker's result arrives.
    /// </summary>
    public class RfidTableVm : BindableBase
    {
        private object _data;
        private bool _isLoading;
        private RfidEntryVm _selectedItem;
        public event EventHandler<RfidTableVmUpdatedEventArgs> Updated;
        RfidEntryListVm _rfidEntryListVm;
        RfidUsageListVm _rfidUsageListVm;
        RawEntryListVm _rawEntryListVm;
        /// <summary>
        /// Starts true and is afterwards kept as the inverse of IsLoading by that property's
        /// setter.
        /// </summary>
        bool _isDataReady = true;

        public RfidTableVm()
        {
            _rfidEntryListVm = new RfidEntryListVm(this);
            _rfidUsageListVm = new RfidUsageListVm(this);
            _rawEntryListVm = new RawEntryListVm(this);
        }
        public async Task GetData()
        {

            IsLoading = true;
            Data = null;

            var tcs = new TaskCompletionSource<List<RfidEntryVm>>();

            // Not awaited directly; the result arrives through tcs. An exception inside is passed
            // on to tcs, and loading is turned off either way.
            Task.Run(() =>
            {
                List<RfidEntryVm> vmComponents = null;
                using (var db = RfidContext.GetContext())
                {
                    // ToList before Select pulls the entities into memory, because LINQ to
                    // Entities cannot translate a constructor call with arguments.
                    vmComponents = db.LastRfIdEntry.OrderByDescending(x => x.Timestamp)
                        .Take(GetNumberOfRows()).ToList()
                        .Select(x => new RfidEntryVm(x)).ToList();
                }
                tcs.SetResult(vmComponents);
            }).ContinueWith(t =>
            {
                // Passing InnerExceptions unwraps the AggregateException, so the await below
                // rethrows the exception that the query itself raised.
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
            });
            // Data points at the list before the result arrives, so the view shows the previous
            // items until UpdateData replaces them.
            Data = _rfidEntryListVm;
            try
            {
                // The await resumes on the caller's context, so when called from the UI the
                // collection is refilled on the UI thread.
                _rfidEntryListVm.UpdateData(await tcs.Task);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Row cap for every query; 1000 when no settings have been assigned.
        /// </summary>
        private int GetNumberOfRows()
        {
            if (Settings == null)
            {
                return 1000;
            }
            return Settings.NumberOfRows;
        }


        public RfidEntryVm SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Updated fires on every assignment, even of the same item, and no PropertyChanged
                // is raised for SelectedItem.
                _selectedItem = value;
                if (Updated != null)
                    Updated.Invoke(this, new RfidTableVmUpdatedEventArgs());

            }
        }
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                // Raises PropertyChanged even when the value is unchanged, which lets loaders set
                // null and then a list to make the view drop its content.
                _data = value;
                OnPropertyChanged("Data");
            }
        }

        public bool IsDataReady
        {
            get { return _isDataReady; }
            set
            {
                SetProperty(ref _isDataReady, value);
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
                IsDataReady = !value;
            }
        }

        /// <summary>
        /// Read by GetNumberOfRows on worker threads.
        /// </summary>
        public RfidSettings Settings { get; internal set; }

        internal async Task TrackSelectedOnRobots()
        {
            if (SelectedItem == null)
                return;
            IsLoading = true;
            // Captured on the calling thread so that the query uses the tag selected when tracking
            // started, not a later selection.
            var tag = SelectedItem.RfidTag;
            Data = null;
            var tcs = new TaskCompletionSource<List<RfidEntryVm>>();

            Task.Run(() =>
            {
                var vmComponents = new List<RfidEntryVm>();
                using (var db = RfidContext.GetContext())
                {
                    // The last OrderBy sets the final order, so rows come oldest first.
                    var q = db.RfId.OrderByDescending(x => x.Timestamp).Where(x => x.RfidTag == tag).OrderBy(x => x.Timestamp);
                    var first = q.FirstOrDefault();
                    vmComponents.Add(new RfidEntryVm(first));
                    // Runs the query again and adds a row whenever the robot serial differs from
                    // the last added one, so consecutive readings on one robot collapse: serials
                    // A, A, B, B, A give rows A, B, A.
                    foreach (var item in q)
                    {
                        if (first.RobotSerialNumber != item.RobotSerialNumber)
                        {
                            vmComponents.Add(new RfidEntryVm(item));
                            first = item;
                        }
                    }
                }
                tcs.SetResult(vmComponents);
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
            });
            Data = _rfidEntryListVm;
            try
            {
                _rfidEntryListVm.UpdateData(await tcs.Task);
            }
            finally
            {
                IsLoading = false;
            }
        }

        internal async Task TrackPartUsage()
        {
            if (SelectedItem == null)
                return;
            IsLoading = true;
            var tag = SelectedItem.RfidTag;
            Data = null;
            var tcs = new TaskCompletionSource<List<RfidUsageVm>>();

            Task.Run(() =>
            {
                var vmComponents = new List<RfidUsageVm>();
                using (var db = RfidContext.GetContext())
                {
                    // Readings of the selected tag, oldest first and capped by GetNumberOfRows;
                    // each one then costs one or two further queries.
                    var reference = db.RfId.Where(x => x.RfidTag == tag).OrderBy(x => x.Timestamp).Take(GetNumberOfRows()).ToList() ;
                    foreach (var item in reference)
                    {
                        // The end of a period is the first reading of another tag for the same
                        // robot and module, taken in time order.
                        var next = db.RfId.Where(x =>
                                    x.RfidTag != item.RfidTag &&
                                    x.RobotSerialNumber == item.RobotSerialNumber &&
                                    x.ModuleArticle == item.ModuleArticle &&
                                    x.Timestamp > item.Timestamp).OrderBy(x => x.Timestamp).FirstOrDefault();
                        // With no later reading of another tag, the period ends at the last-seen
                        // record for this tag and robot. That record may be null, which leaves To
                        // and UsageTime empty.
                        if (next == null)
                        {
                            var lastSeen = db.LastRfIdEntry.Where(x =>
                                                    x.RfidTag == item.RfidTag &&
                                                    x.RobotSerialNumber == item.RobotSerialNumber).FirstOrDefault();
                            vmComponents.Add(new RfidUsageVm(item, lastSeen));
                            continue;
                        }
                        // Example: tag T read on robot R at 08:00 and 10:00, and tag U read on R
                        // for the same module at 12:00, give two rows ending at 12:00, of 4 and 2
                        // hours.
                        vmComponents.Add(new RfidUsageVm(item, next));
                    }
                }
                tcs.SetResult(vmComponents);
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
            });
            Data = _rfidUsageListVm;
            try
            {
                _rfidUsageListVm.UpdateData(await tcs.Task);
            }
            finally
            {
                IsLoading = false;
            }
        }

        internal async Task GetRaw()
        {
            // Unlike the other loaders, this one switches Data to the raw list at once, before the
            // load starts.
            IsLoading = true;
            Data = null;
            Data = _rawEntryListVm;
            try
            {
                _rawEntryListVm.UpdateData(await GetRawData());
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Same worker and TaskCompletionSource pattern as GetData, on the RawData table; it
        /// returns the wrapped rows without touching Data or IsLoading.
        /// </summary>
        internal async Task<List<RawEntryVm>> GetRawData()
        {
            var tcs = new TaskCompletionSource<List<RawEntryVm>>();

            Task.Run(() =>
            {
                List<RawEntryVm> vmComponents = null;
                using (var db = RfidContext.GetContext())
                {
                    vmComponents = db.RawData.OrderByDescending(x => x.Timestamp)
                        .Take(GetNumberOfRows()).ToList()
                        .Select(x => new RawEntryVm(x)).ToList();
                }
                tcs.SetResult(vmComponents);
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
            });
            return (await tcs.Task);
        }
    }

    /// <summary>
    /// Built either with the reading that ended the period or with a last-seen record. To and
    /// UsageTime prefer the ending reading, then LastSeen, then the last-seen Timestamp, and are
    /// empty when neither record exists.
    /// </summary>
    public class RfidUsageVm : BindableBase
    {
        RfidEntry _from;
        RfidEntry _to;
        RfidEntryLastSeen _lastSeen;

        public RfidUsageVm(RfidEntry from, RfidEntry toItem)
        {
            _from = from;
            _to = toItem;
        }

        public RfidUsageVm(RfidEntry item, RfidEntryLastSeen lastSeen)
        {
            _from = item;
            _lastSeen = lastSeen;
        }

        /// <summary>
        /// Returned as a DateTime, while To is preformatted text.
        /// </summary>
        public DateTime From
        {
            get
            {
                return _from.Timestamp;
            }
        }

        public string To
        {
            get
            {
                if (_to != null)
                    return _to.Timestamp.ToString("dd.MM.yy HH:mm:ss");
                if(_lastSeen != null)
                {
                    if (_lastSeen.LastSeen.HasValue)
                        return _lastSeen.LastSeen.Value.ToString("dd.MM.yy HH:mm:ss");
                    return _lastSeen.Timestamp.ToString("dd.MM.yy HH:mm:ss");
                }
                return "";
            }
        }

        public string RfidTag
        {
            get
            {
                return _from.RfidTag;
            }
        }
        public string UsageTime
        {
            get
            {
                // Formatted with up to two decimals in the current culture: a period of 1 hour 20
                // minutes shows as 1.33 hours.
                if (_to != null)
                    return $"{(_to.Timestamp - _from.Timestamp).TotalHours.ToString("0.##")} hours";

                if(_lastSeen != null)
                {
                    if (_lastSeen.LastSeen.HasValue)
                        return $"{(_lastSeen.LastSeen.Value - _from.Timestamp).TotalHours.ToString("0.##")} hours";
                    return $"{(_lastSeen.Timestamp - _from.Timestamp).TotalHours.ToString("0.##")} hours";
                }
                return "";
            }
        }
        public string RobotSerialNumber
        {
            get
            {
                return _from.RobotSerialNumber;
            }
        }

        public string ModuleArticle
        {
            get
            {
                return RfidEntryVm.ConvertToModuleArticleString(_from.ModuleArticle);
            }
        }
    }
}
