/*
 * Runs controller file operations one at a time on a single thread-pool worker, behind Begin/End
 * pairs and blocking wrappers. Each Begin method builds a command object, attaches the caller's
 * callback and state, and queues it. The command itself is the IAsyncResult handed back. The
 * worker dequeues commands in order, makes sure the shared file browser belongs to the calling
 * user, runs the command and stores any exception on it. Each End method waits for its command and
 * rethrows that stored exception. After about four idle seconds the worker exits and disposes the
 * browser, and the next queued command starts a new worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Threading;

using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using DRAVEVIO.Robotics.Internal;
using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class FileSystem : ControllerBoundObject
    {
        /// <summary>
        /// Disposes the browser directly rather than through DisposeBrowser, so an exception from
        /// the browser's Dispose propagates out of this method.
        /// </summary>
        public override void Dispose()
        {
            if (_browser != null)
            {
                _browser.Dispose();
            }
            base.Dispose();
        }

        #region Members
        private const string WildCard = "*";

        /// <summary>
        /// Pending commands in arrival order. Every access happens under lock(this), which is also
        /// the monitor the worker waits on.
        /// </summary>
        private Queue<FileSystemCmd> _cmdQueue = new Queue<FileSystemCmd>();
        /// <summary>
        /// Browser used while commands run. It is created lazily for the caller's user and set back
        /// to null when the worker stops or the user changes.
        /// </summary>
        private Adapters.FileBrowser _browser = null;
        /// <summary>
        /// User id the current browser was created for; 0 while there is no browser.
        /// </summary>
        private int _userId = 0;
        /// <summary>
        /// Taken from the controller in Init, so ExpandPath needs Init to have run first.
        /// </summary>
        private Environment _env;

        /// <summary>
        /// Non-null from the moment a worker is scheduled until it exits. EnqeueCommand starts a
        /// worker only when this is null, and the worker clears it under the same lock when it
        /// leaves.
        /// </summary>
        private WaitCallback _workerProc;

        #endregion

        #region Constructor & Initialization
        public FileSystem(Controller ctrl)
            : base(ctrl)
        {
        }

        public override void Init()
        {
            base.Init();
            _env = Controller.Environment;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the worker's current browser, which is null before any command has run and after
        /// the worker shuts down.
        /// </summary>
        public Adapters.FileBrowser Browser
        {
            get { return _browser; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every Begin method follows this shape. Callback and state are attached before queuing
        /// because the worker may pick the command up at once and complete it before this method
        /// returns. The command is returned as the IAsyncResult that the matching End method
        /// expects.
        /// </summary>
        public IAsyncResult BeginCopyDirectory(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            CopyDirectoryCmd cmd = new CopyDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginCopyFile(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            CopyFileCmd cmd = new CopyFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginCreateDirectory(string path, AsyncCallback callback, object state)
        {
            CreateDirectoryCmd cmd = new CreateDirectoryCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginDirectoryExists(string path, AsyncCallback callback, object state)
        {
            DirectoryExistsCmd cmd = new DirectoryExistsCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginDownloadDirectory(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            DownloadDirectoryCmd cmd = new DownloadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginDownloadFile(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            DownloadFileCmd cmd = new DownloadFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginFileExists(string path, AsyncCallback callback, object state)
        {
            FileExistsCmd cmd = new FileExistsCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginGetEntry(string path, bool directory, AsyncCallback callback, object state)
        {
            GetEntryCmd cmd = new GetEntryCmd(path, directory);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginListDirectory(string filter, AsyncCallback callback, object state)
        {
            ListDirectoryCmd cmd = new ListDirectoryCmd(filter);
			PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginRemoveDirectory(string path, bool recursive, AsyncCallback callback, object state)
        {
            RemoveDirectoryCmd cmd = new RemoveDirectoryCmd(path, recursive);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginRemoveFile(string path, AsyncCallback callback, object state)
        {
            RemoveFileCmd cmd = new RemoveFileCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginRename(string path, string name, AsyncCallback callback, object state)
        {
            RenameCmd cmd = new RenameCmd(path, name);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginUploadDirectory(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            UploadDirectoryCmd cmd = new UploadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginUploadFile(string source, string destination, bool overwrite, AsyncCallback callback, object state)
        {
            UploadFileCmd cmd = new UploadFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        /// <summary>
        /// Blocking download that passes overwrite as false.
        /// </summary>
        public void Download(string source, string destination)
        {
            Download(source, destination, false);
        }

        /// <summary>
        /// Waits on the command's handle and then calls EndDownloadFile, so a failure on the worker
        /// is rethrown on this thread. The other blocking wrappers use the same sequence.
        /// </summary>
        public void Download(string source, string destination, bool overwrite)
        {
            IAsyncResult res = BeginDownloadFile(source, destination, overwrite, null, null);
            res.AsyncWaitHandle.WaitOne();
            EndDownloadFile(res);
        }

        /// <summary>
        /// Path.GetTempFileName already creates an empty file at that path, so the download passes
        /// overwrite as true to replace it. Nothing here deletes the file afterwards.
        /// </summary>
        public FileInfo DownloadToTemp(string source)
        {
            FileInfo fi = new FileInfo(Path.GetTempFileName());
            Download(source, fi.FullName, true);
            return fi;
        }

        /// <summary>
        /// Each End method casts the result back to its own command type. A result from a different
        /// Begin method becomes null, which PostProcessCmd rejects with ArgumentException.
        /// </summary>
        public void EndCopyDirectory(IAsyncResult result)
        {
            CopyDirectoryCmd cmd = result as CopyDirectoryCmd;
            PostProcessCmd(cmd);
        }

        public void EndCopyFile(IAsyncResult result)
        {
            CopyFileCmd cmd = result as CopyFileCmd;
            PostProcessCmd(cmd);
        }

        public ControllerFileEntry EndCreateDirectory(IAsyncResult result)
        {
            CreateDirectoryCmd cmd = result as CreateDirectoryCmd;
            PostProcessCmd(cmd);
            // Results such as Entry are read only after PostProcessCmd has waited for completion
            // and rethrown any stored failure.
            return cmd.Entry;
        }

        public bool EndDirectoryExists(IAsyncResult ar)
        {
            DirectoryExistsCmd cmd = ar as DirectoryExistsCmd;
            PostProcessCmd(cmd);
            return cmd.Exists;
        }

        public string EndDownloadDirectory(IAsyncResult ar)
        {
            DownloadDirectoryCmd cmd = ar as DownloadDirectoryCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;
        }

        public string EndDownloadFile(IAsyncResult ar)
        {
            DownloadFileCmd cmd = ar as DownloadFileCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;
        }

        public bool EndFileExists(IAsyncResult ar)
        {
            FileExistsCmd cmd = ar as FileExistsCmd;
            PostProcessCmd(cmd);
            return cmd.Exists;
        }

        public ControllerFileEntry EndGetEntry(IAsyncResult ar)
        {
            GetEntryCmd cmd = ar as GetEntryCmd;
            PostProcessCmd(cmd);
            return cmd.Entry;
        }

        public List<ControllerFileEntry> EndListDirectory(IAsyncResult ar)
        {
            ListDirectoryCmd cmd = ar as ListDirectoryCmd;
            PostProcessCmd(cmd);
            return cmd.Found;
        }

        public void EndRemoveDirectory(IAsyncResult ar)
        {
            RemoveDirectoryCmd cmd = ar as RemoveDirectoryCmd;
            PostProcessCmd(cmd);
        }

        public void EndRemoveFile(IAsyncResult ar)
        {
            RemoveFileCmd cmd = ar as RemoveFileCmd;
            PostProcessCmd(cmd);
        }

        public string EndRename(IAsyncResult ar)
        {
            RenameCmd cmd = ar as RenameCmd;
            PostProcessCmd(cmd);
            return cmd.NewPath;
        }

        public string EndUploadFile(IAsyncResult ar)
        {
            UploadFileCmd cmd = ar as UploadFileCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;
        }

        public string EndUploadDirectory(IAsyncResult ar)
        {
            UploadDirectoryCmd cmd = ar as UploadDirectoryCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;
        }

        /// <summary>
        /// Variables are expanded first so that the full-path step works on the substituted text.
        /// </summary>
        public string ExpandPath(string path)
        {
            path = _env.ExpandEnvironmentVariables(path);
            return FileSystemPath.GetFullPath(path);
        }

        public bool FileExists(string path)
        {
            IAsyncResult res = BeginFileExists(path, null, null);
            res.AsyncWaitHandle.WaitOne();
            return EndFileExists(res);
        }

        /// <summary>
        /// Runs on the calling thread through the controller adapter, not through the command
        /// queue. It neither waits behind queued commands nor touches the browser.
        /// </summary>
        public StorageDeviceInfo[] GetDevices()
        {
            Adapters.Controller adapter = Controller.AdapterCache.ControllerAdapter;
            List<Adapters.StorageDeviceInfo> devices = adapter.GetStorageDevices();
            return CreateStorageDevices(devices);
        }

        public void RemoveDirectory(string path)
        {
            RemoveDirectory(path, false);
        }

        public void RemoveDirectory(string path, bool recursive)
        {
            IAsyncResult res = BeginRemoveDirectory(path, recursive, null, null);
            res.AsyncWaitHandle.WaitOne();
            EndRemoveDirectory(res);
        }

        public void RemoveFile(string path)
        {
            IAsyncResult res = BeginRemoveFile(path, null, null);
            res.AsyncWaitHandle.WaitOne();
            EndRemoveFile(res);
        }

        public void UploadFile(string source, string destination, bool overwrite)
        {
            IAsyncResult res = BeginUploadFile(source, destination, overwrite, null, null);
            res.AsyncWaitHandle.WaitOne();
            EndUploadFile(res);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Skips the wait when the command has already completed.
        /// </summary>
        private static void AwaitCompletion(FileSystemCmd cmd)
        {
            if (!cmd.IsCompleted)
            {
                cmd.AsyncWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Copies each adapter device into a public StorageDeviceInfo, keeping the same order.
        /// SetReadOnly is called after all four fields are assigned. An empty adapter list gives an
        /// empty array.
        /// </summary>
        private static StorageDeviceInfo[] CreateStorageDevices(List<Adapters.StorageDeviceInfo> adapterDevices)
        {
            StorageDeviceInfo[] devices = new StorageDeviceInfo[adapterDevices.Count];
            for (int i = 0; i < adapterDevices.Count; i++)
            {
                Adapters.StorageDeviceInfo ad = adapterDevices[i];
                StorageDeviceInfo d = new StorageDeviceInfo();
                d.Name = ad.Name;
                d.ReadOnly = ad.ReadOnly;
                d.Enabled = ad.Enabled;
                d.DriveType = ad.Type;
                d.SetReadOnly();
                devices[i] = d;
            }
            return devices;
        }

        /// <summary>
        /// Rethrows the exception the worker stored on the command, on the thread that calls End.
        /// </summary>
        private static void DemandExceptionFree(FileSystemCmd cmd)
        {
            if (cmd.Exception != null)
            {
                throw cmd.Exception;
            }
        }

        /// <summary>
        /// Used on the worker's shutdown and on a user switch, where a failing dispose is traced
        /// and dropped instead of escaping.
        /// </summary>
        private static void DisposeBrowser(Adapters.FileBrowser browser)
        {
            if (browser != null)
            {
                try
                {
                    browser.Dispose();
                }
                catch (Exception e)
                {
                    CapiDebug.TraceException(e, "[FileSystem.DisposeBrowser]");
                }
            }
        }

        /// <summary>
        /// Reports the queue length seen under the lock through cmdCount, and returns null only
        /// when that length was zero.
        /// </summary>
        private FileSystemCmd Dequeue( ref int cmdCount )
        {
            lock (this)
            {
                cmdCount = _cmdQueue.Count;
                if( cmdCount > 0 )
                {
                    return _cmdQueue.Dequeue();
                }
            }
            return null;
        }

        /// <summary>
        /// Either schedules a new worker when none exists, or pulses the monitor to wake the
        /// existing worker early from its idle Wait. Both happen under the lock the worker uses to
        /// decide whether to exit. So a command enqueued while the worker is stopping is either
        /// seen by that worker or gets a new one.
        /// </summary>
        private void EnqeueCommand(FileSystemCmd cmd)
        {
            lock (this)
            {
                _cmdQueue.Enqueue(cmd);
                if (_workerProc == null)
                {
                    _workerProc = new WaitCallback(WorkerProc);
                    ThreadPool.QueueUserWorkItem(_workerProc);
                }
                else
                {
                    Monitor.Pulse(this);
                }
            }
        }

        /// <summary>
        /// Refreshes the browser for the calling user, then lets the command run against this
        /// object.
        /// </summary>
        private void Execute(FileSystemCmd cmd)
        {
            Exception exception = null;
            try
            {
                using (new FileSystemCmd.CallerScope(cmd))
                {
                    // UpdateBrowser reads the user id from ControllerContext.Current, so it is
                    // called while the command's CallerScope is active.
                    UpdateBrowser();
                    cmd.Execute(this);
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            finally
            {
                // RaiseCallback sets IsCompleted before the callback runs, so a callback that calls
                // the End method does not block. Failures are stored, not thrown, so one bad command
                // never stops the worker.
                cmd.RaiseCallback(exception);
            }
        }

        /// <summary>
        /// Shared tail of every End method. It rejects a null command, blocks until the worker has
        /// finished the command, then rethrows its stored failure.
        /// </summary>
        private static void PostProcessCmd(FileSystemCmd cmd)
        {
            if (cmd == null)
            {
                throw new ArgumentException();
            }
            AwaitCompletion(cmd);
            DemandExceptionFree(cmd);
        }

        private static void PreProcessCmd(FileSystemCmd cmd, AsyncCallback callback, object state)
        {
            cmd.Callback = callback;
            cmd.State = state;
        }

        /// <summary>
        /// Keeps one browser per user. When the caller's id differs from the one the browser was
        /// made for, the old browser is dropped and disposed, and a new one is opened on the
        /// controller URL for the caller. Example: a browser made for user 5, followed by a command
        /// from user 7, is closed and replaced by one tagged 7.
        /// </summary>
        private void UpdateBrowser()
        {
            int uidOfCaller = ControllerContext.Current.UserId;
            if (_browser != null && _userId != uidOfCaller)
            {
                Adapters.FileBrowser toBeDisposed = _browser;
                _userId = 0;
                _browser = null;
                DisposeBrowser(toBeDisposed);
            }
            if (_browser == null)
            {
                _browser = new Adapters.FileBrowser(Controller.Url);
                _userId = uidOfCaller;
            }
        }

        /// <summary>
        /// Monitor.Wait releases the lock while sleeping and takes it back before returning. It
        /// ends on a Pulse from EnqeueCommand or on the timeout, and the loop re-checks the queue
        /// either way.
        /// </summary>
        private void Wait(int timeout)
        {
            try
            {
                Monitor.Enter(this);
                Monitor.Wait(this, timeout);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Worker loop with growing back-off. Each empty poll raises the idle count and waits 10 ms
        /// times that count, so waits run 10, 20, … 290 ms, and at the 30th empty poll the loop
        /// tries to exit. A fully idle worker therefore lingers about 4.35 s (10 × (1+…+29) ms)
        /// unless a command arrives, and any dequeued command resets the count.
        /// </summary>
        private void WorkerProc(object state)
        {
            bool runAgain = true;

            FileSystemCmd cmd = null;

            int outerLoopNoWork = 0;
            int cmdCount = 0;

            while (runAgain)
            {
                cmd = Dequeue( ref cmdCount );
                // Dequeue returns null only when the count it saw was zero, so this branch is
                // taken exactly on an empty poll.
                if( cmd == null && cmdCount <= 0 )
                {
                    outerLoopNoWork++;
                }
                else
                {
                    outerLoopNoWork = 0;
                }

                if( cmd != null )
                {
                    Execute(cmd);
                }
                else
                {
                    runAgain = outerLoopNoWork < 30;
                    if( runAgain )
                    {
                        Wait( 10 * outerLoopNoWork );
                    }
                }

                // The exit is decided again under the lock. If a command slipped in after the last
                // empty poll, the loop keeps running. Otherwise the worker clears _workerProc, so
                // the next EnqeueCommand starts a fresh worker, and releases the browser.
                if( !runAgain )
                {
                    lock (this)
                    {
                        if (_cmdQueue.Count == 0)
                        {
                            _workerProc = null;
                            Adapters.FileBrowser toBeDisposed = _browser;
                            _browser = null;
                            DisposeBrowser(toBeDisposed);
                        }
                        else
                        {
                            runAgain = true;
                        }
                    }
                }
            }

            // Traced only when the configured trace level is above Info.
            Trace.WriteLineIf(CapiConfig.TraceLevel > System.Diagnostics.TraceLevel.Info, "Terminating!",
                              "[FileSystem.WorkerProc]");
        }
        #endregion
    }
}
