/*
 * Keeps an in-memory list of brush tables for one brush device in step with the .bt files in that
 * device's folder of the IPS replica. Both constructors end in Initialize, which waits for the
 * replica, subscribes to its FileChanged event and then fills the list from GetFiles. After that,
 * file events add, remove or pass along tables, and RefreshTables adds only files that are not yet
 * listed. The list is the shared state: every change to it takes a lock on the list, and each
 * insert is followed by a sort by table number. CreateBrushTable(int, int) and DeleteBrushTable
 * work on replica files first and then update the list, and Dispose detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.Logging;
using System.Linq;
using File = DRAVEVIO.Robotics.Paint.IO.File;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    internal class BrushDevice : IBrushDevice, IDisposable
    {
        #region event(s)
        public event BrushTableChangeDelegate OnBrushTableChanged;
        public event EventHandler OnBrushFilesLoaded;
        #endregion event(s)

        #region types
        #endregion types

        #region data
        /// <summary>
        /// The shared table list, which is also the lock object. It is re-sorted by
        /// BrushTable.Number after each insert.
        /// </summary>
        private List<IBrushTable> m_BrushTables = new List<IBrushTable>();
        private IIPS m_IPS;
        /// <summary>
        /// Set only by the device-based constructor. Name and Path fall back to it when their own
        /// fields are empty.
        /// </summary>
        private Device _brushDevice;

        private List<IBrushChannel> m_Channels;
        private string m_Name;
        private string m_Path;
        #endregion data

        #region construction
        /// <summary>
        /// Construction blocks in Initialize until the replica exists and the tables are loaded.
        /// The first OnBrushFilesLoaded is raised before any caller can have attached to it.
        /// </summary>
        internal BrushDevice (string name, string path, List<IBrushChannel> channels, IIPS ips)
        {
            m_Name = name;
            m_Path = path;
            m_Channels = channels;
            m_IPS = ips;
            Initialize();
        }

        /// <summary>
        /// Builds one channel per child connection, casting each child to DeviceConnection, so a
        /// child of another type throws here. A device with no children only logs a warning and
        /// gets an empty channel list.
        /// </summary>
        internal BrushDevice (Device brushDevice, IIPS ips)
        {
            m_IPS = ips;
            _brushDevice = brushDevice;

            m_Channels = new List<IBrushChannel>();
            IList<IDeviceConnection> list = _brushDevice.Children;
            if (list != null)
            {
                foreach (DeviceConnection connection in list)
                {
                    m_Channels.Add(new BrushChannel (connection));
                }
            }

            if (m_Channels.Count == 0)
                Logger.Internal.LogWarningMessage(m_IPS.Name, "BrushDevice has no channels - {0}", brushDevice.Name);

            Initialize();
        }

        /// <summary>
        /// Blocks the calling thread, polling every 500 ms with no timeout, until the replica
        /// exists. The handler is attached before the tables are loaded, so a file the replica
        /// fetches during the load is still added.
        /// </summary>
        private void Initialize()
        {
            //Wait for the Replica to be initialized!
            while (m_IPS.Replica == null)
            {
                System.Threading.Thread.Sleep(500);
            }

            m_IPS.Replica.FileChanged += Replica_FileChanged;
            LoadBrushFiles();
        }

        private void Replica_FileChanged(object sender, FileChangedEventArgs e)
        {
            // The folder test is a case-insensitive substring match on the event path, while the
            // extension test is case-sensitive. For example, a path containing 'a1brush' passes
            // for Path 'A1Brush', but a name ending in '.BT' is ignored.
            if (e.FileServiceInfo.Path.ToLower().Contains(Path.ToLower()) && e.FileServiceInfo.Name.EndsWith(".bt"))
            {
                // Looks up by exact file name, whereas CreateBrushTable matches table names
                // ignoring case.
                IBrushTable table = this.FindBrushTable(e.FileServiceInfo.Name);
                FileChangedType changeType = e.FileChangeType;
                // Only Removed, Added and a change of a file with no table yet change the list. The
                // replica reports every file it fetches as Changed, so a table fetched after the
                // list was read is added here and reported as Added. Any other change passes along
                // the existing table, if there is one, without reloading it.
                if (e.FileChangeType == FileChangedType.Deleted)
                {
                    // A deleted file with no known table removes nothing, and since table is null
                    // no event is raised.
                    this.RemoveBrushTable(table as BrushTable);
                }
                else if (table == null && (e.FileChangeType == FileChangedType.Added || e.FileChangeType == FileChangedType.Changed))
                {
                    table = this.CreateBrushTable(e.FileServiceInfo);
                    changeType = FileChangedType.Added;
                }
                // This runs outside the list lock, on the thread that raised FileChanged.
                if (OnBrushTableChanged != null && table != null)
                {
                    OnBrushTableChanged(this, table, changeType);
                    Logger.Operator.LogInformationMessage(m_IPS.Name, "BrushTable named '{0}' has been changed", table.Name);
                }
            }
        }

        /// <summary>
        /// Casts every entry to BrushTable to reach its file, so the list must hold only BrushTable
        /// instances, as CreateBrushTable ensures. Returns null when no file name matches exactly.
        /// </summary>
        private IBrushTable FindBrushTable(string name)
        {
            foreach (IBrushTable table in m_BrushTables)
            {
                if (((BrushTable)table).File.Name == name)
                {
                    return table;
                }
            }
            return null;
        }



        #endregion construction


        #region brush files
        private void LoadBrushFiles()
        {
            // The whole reload holds the list lock. The nested CreateBrushTable calls take the
            // same lock again, which a lock allows on the same thread.
            lock (m_BrushTables)
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                Logger.Internal.LogDebugMessage(m_IPS.Name, "Started loading brush tables");

                if (!String.IsNullOrEmpty(Path))
                {
                    // The list is cleared before fetching, so if GetFiles throws a
                    // ReplicaException the device is left with no tables.
                    m_BrushTables.Clear();

                    IList<IFile> files = new List<IFile>();
                    try
                    {
                        files = m_IPS.Replica.GetFiles(Path, "*.bt");
                    }
                    catch (ReplicaException ex)
                    {
                        string ipsname = null != m_IPS && null != m_IPS.ParentMachine ? m_IPS.ParentMachine.Name : "Unknown machine";
                        Logger.Internal.LogExceptionAsDebug(ex);
                        Logger.Operator.LogWarningMessage("IPS", "Error communicating with Machine(IPS):{0} could not get brush files", ipsname);
                    }

                    if (files != null)
                    {
                        foreach (IFile file in files)
                        {
                            CreateBrushTable(file);
                        }

                        m_BrushTables.Sort();
                    }
                    else
                    {
                        Logger.Internal.LogDebugMessage(Name, "No brushfiles was found");
                    }
                }

                stopWatch.Stop();
                Logger.Internal.LogDebugMessage(m_IPS.Name, "Finished loading brush tables (Table count = {0}, Elapsed time {1} msec)", m_BrushTables.Count, stopWatch.Elapsed.TotalMilliseconds);
            }
            // Raised after the lock is released, so handlers can read BrushTables or call back
            // into this object.
            if (OnBrushFilesLoaded != null)
                OnBrushFilesLoaded(this, EventArgs.Empty);
        }

        #endregion brush files
        
        #region public methods

        #region IBrushDevice Members
        /// <summary>
        /// Returns the list itself rather than a copy, so later adds, removals and sorts show
        /// through to callers.
        /// </summary>
        public IList<IBrushTable> BrushTables
        {
            get 
            {
                lock (m_BrushTables)
                {
                    return m_BrushTables;
                }
            }
        }

        /// <summary>
        /// Removing a table that is not in the list has no effect, so repeated removal does nothing
        /// further.
        /// </summary>
        private void RemoveBrushTable(BrushTable table)
        {
            if (table != null)
            {
                lock (m_BrushTables)
                {
                    m_BrushTables.Remove(table); 
                }
            }
        }

        /// <summary>
        /// Returns null when the replica yields no file for the info, and the file event handler
        /// then raises nothing.
        /// </summary>
        internal IBrushTable CreateBrushTable(IFileServiceInfo fsi)
        {
            IFile f = m_IPS.Replica.GetFile(fsi);
            if (f != null)
                return CreateBrushTable(f);
            return null;
        }

        /// <summary>
        /// Replaces at most one listed table whose name matches ignoring case, then adds the new
        /// table and re-sorts. For example, loading 'table3.bt' while 'Table3' is listed swaps in a
        /// fresh, unloaded table, whose brushes are read from the file on next access.
        /// </summary>
        internal IBrushTable CreateBrushTable(IFile file)
        {
            BrushTable tbl = new BrushTable(file);
            lock (m_BrushTables)
            {
                // check if a table with the same name already exist
                for (int n = 0; n < m_BrushTables.Count; n++)
                {
                    if (m_BrushTables[n].Name.ToLower() == tbl.Name.ToLower())
                    {
                        m_BrushTables.RemoveAt(n);
                        break;
                    }
                }
                m_BrushTables.Add(tbl);
                m_BrushTables.Sort();
            }
            return tbl;
        } 

        /// <summary>
        /// Writes a new file of zeros, sized from the current channel count and the requested brush
        /// count, then registers it like a fetched file. For example, Path 'A1Brush' with
        /// tableNumber 3 gives 'A1Brush\Table3.bt'. A listed table with the same name is replaced,
        /// and any exception is logged and yields null.
        /// </summary>
        public IBrushTable CreateBrushTable(int brushes, int tableNumber)
        {
            try
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    string filepath = Path + @"\Table" + tableNumber.ToString() + ".bt";
                    IFile f = m_IPS.Replica.CreateFileObject(filepath);
                    File.CSV file = new File.CSV(Channels.Count, brushes, "0");
                    System.IO.Stream writer = f.GetWriteStream();
                    file.Save(writer);
                    writer.Close();
                    return CreateBrushTable(f);
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return null;
            }
        }

        /// <summary>
        /// The replica file is deleted first, so if that throws, the table stays listed and false
        /// is returned. A table that is not a BrushTable also ends in false, through the failed
        /// cast.
        /// </summary>
        public bool DeleteBrushTable(IBrushTable brushTable)
        {
            try
            {
                m_IPS.Replica.DeleteFile(((BrushTable)brushTable).File);
                RemoveBrushTable(brushTable as BrushTable);
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// A read-only wrapper over the channel list. Its count sizes the tables made by
        /// CreateBrushTable(int, int).
        /// </summary>
        public IList<IBrushChannel> Channels
        {
            get { return m_Channels.AsReadOnly(); }
        }

        /// <summary>
        /// The tables are listed from the device's folder in the replica, so they are offered as a
        /// list and not typed in by number.
        /// </summary>
        public bool FolderMode
        {
            get { return false; }
        }

        public bool IgnoreBrushInReplica
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the first table with that number, or null. Tables whose names do not start with
        /// 'table' carry number -1.
        /// </summary>
        public IBrushTable GetBrushTable(int tableNumber)
        {
            lock (m_BrushTables)
            {
                return m_BrushTables.FirstOrDefault(t => t.Number == tableNumber);
            }
        }
        #endregion IBrushDevice Members

        /// <summary>
        /// Caches the device name on first read. The 'A1Brush' fallback is not cached, so each read
        /// while the name is empty logs the warning again.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrEmpty(m_Name) && null != _brushDevice)
                    m_Name = _brushDevice.Name;
                if (String.IsNullOrEmpty(m_Name))
                {
                    Logger.Internal.LogWarningMessage(m_IPS.Name, "BrushDevice has no name (problem with cache or device), defaulting to A1Brush");
                    return "A1Brush";
                }
                return m_Name;
            }
        }

        /// <summary>
        /// Controller path for brush device e.g. "A1Brush"
        /// </summary>
        internal string Path
        {
            // Uses the same lazy caching and uncached 'A1Brush' fallback as Name. The value is
            // both the replica folder searched for .bt files and the prefix of new table paths.
            get
            {
                if (String.IsNullOrEmpty(m_Path) && null != _brushDevice)
                    m_Path = _brushDevice.Path;
                if (String.IsNullOrEmpty(m_Path))
                {
                    Logger.Internal.LogWarningMessage(m_IPS.Name, "BrushDevice has no path (problem with cache or device), defaulting to A1Brush");
                    return "A1Brush";
                }
                return m_Path;
            }
        }

        #region Object methods
        public override string ToString()
        {
            return Name;
        }
        #endregion Object methods
        #endregion public methods

        #region IDisposable Members

        /// <summary>
        /// Only detaches the file event handler; the tables stay in the list.
        /// </summary>
        public void Dispose()
        {
            m_IPS.Replica.FileChanged -= Replica_FileChanged;
        }

        #endregion

        #region IBrushDevice Members

        /// <summary>
        /// Unlike LoadBrushFiles, this keeps the current list. It adds only files whose name
        /// without extension matches no listed table, existing tables are not reloaded, and tables
        /// whose files are gone stay listed. For example, with Table1 listed and files Table1.bt
        /// and Table2.bt present, only Table2 is created.
        /// </summary>
        public void RefreshTables()
        {
            lock (m_BrushTables)
            {
                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();

                Logger.Internal.LogDebugMessage(m_IPS.Name, "Started loading brush tables");

                if (!String.IsNullOrEmpty(Path))
                {
                    IList<IFile> files = new List<IFile>();
                    try
                    {
                        files = m_IPS.Replica.GetFiles(Path, "*.bt");
                    }
                    catch (ReplicaException ex)
                    {
                        string ipsname = null != m_IPS && null != m_IPS.ParentMachine ? m_IPS.ParentMachine.Name : "Unknown machine";
                        Logger.Internal.LogExceptionAsDebug(ex);
                        Logger.Operator.LogWarningMessage("IPS", "Error communicating with Machine(IPS):{0} could not get brush files", ipsname);
                    }

                    if (files != null)
                    {
                        foreach (IFile file in files)
                        {
                            if (!m_BrushTables.Any(d => d.Name.Equals(System.IO.Path.GetFileNameWithoutExtension(file.Name), StringComparison.OrdinalIgnoreCase)))
                                CreateBrushTable(file);
                        }

                        m_BrushTables.Sort();
                    }

                    else
                    {
                        Logger.Internal.LogDebugMessage(Name, "No brushfiles was found");
                    }
                }

                stopWatch.Stop();
                Logger.Internal.LogDebugMessage(m_IPS.Name, "Finished loading brush tables (Table count = {0}, Elapsed time {1} msec)", m_BrushTables.Count, stopWatch.Elapsed.TotalMilliseconds);
            }
            if (OnBrushFilesLoaded != null)
                OnBrushFilesLoaded(this, EventArgs.Empty);
        }

        #endregion

    }
}
