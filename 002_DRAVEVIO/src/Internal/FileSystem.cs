/*
 * Runs controller file operations one at a time on a single background worker, fed by a locked
 * queue. Each Begin method builds a command object, which also serves as the IAsyncResult,
 * attaches the callback and state, and enqueues it. Enqueuing starts a thread-pool worker if none
 * is running; otherwise it pulses the waiting one. The worker refreshes the shared file browser
 * for the current user before each command and then raises the command's callback with any
 * exception. End methods wait for completion and rethrow that exception; the synchronous wrappers
 * chain Begin, wait and End.
 */
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using Adapters = RobotStudio.Services.RobApi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace Internal
{
    #region FileSystem
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class FileSystem : ControllerBoundObject
    {
        private const string WildCard = "*";
        /// <summary>
        /// Pending commands, shared between calling threads and the worker. Every access happens
        /// under _lock.
        /// </summary>
        private Queue<FileSystemCmd> _cmdQueue = new Queue<FileSystemCmd>();
        /// <summary>
        /// Guards the queue, _workerProc and the browser hand-off. It is also the monitor the idle
        /// worker waits on and that EnqeueCommand pulses.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Created lazily on the worker thread by UpdateBrowser and bound to the user recorded in
        /// _userId. It is set back to null when the worker retires or the user changes.
        /// </summary>
        private Adapters.FileBrowser _browser;
        private int _userId;
        /// <summary>
        /// Assigned only in Init, so ExpandPath needs Init to have run first.
        /// </summary>
        private Environment _env;

        #region Construction

        public FileSystem(ControllerInternal ctrl)
            : base(ctrl)
        {
        }

        #endregion

        #region Members

        /// <summary>
        /// Can be null before the first command runs and after the worker has retired, because both
        /// UpdateBrowser and WorkerProc clear _browser.
        /// </summary>
        public Adapters.FileBrowser Browser
        {
            get { return _browser; }
        }

        #endregion

        #region Asynchronous operations

        /// <summary>
        /// Each Begin method follows the same pattern: build the command, attach the callback and
        /// state, then enqueue it. The returned command is the object the matching End method later
        /// downcasts.
        /// </summary>
        public IAsyncResult BeginCopyDirectory(string source, string destination, bool overwrite,
                                               AsyncCallback callback, object state)
        {
            CopyDirectoryCmd cmd = new CopyDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginCopyFile(string source, string destination, bool overwrite,
                                          AsyncCallback callback, object state)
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

        public IAsyncResult BeginDownloadDirectory(string source, string destination, bool overwrite,
                                                   AsyncCallback callback, object state)
        {
            DownloadDirectoryCmd cmd = new DownloadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginDownloadFile(string source, string destination, bool overwrite,
                                              AsyncCallback callback, object state)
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

        public IAsyncResult BeginUploadDirectory(string source, string destination, bool overwrite,
                                                 AsyncCallback callback, object state)
        {
            UploadDirectoryCmd cmd = new UploadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        public IAsyncResult BeginUploadFile(string source, string destination, bool overwrite,
                                            AsyncCallback callback, object state)
        {
            UploadFileCmd cmd = new UploadFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }

        #endregion

        #region Operations

        public void Download(string source, string destination)
        {
            Download(source, destination, false);
        }

        /// <summary>
        /// Synchronous form: blocks the caller until the worker has run the command.
        /// EndDownloadFile then rethrows any failure from the worker.
        /// </summary>
        public void Download(string source, string destination, bool overwrite)
        {
            IAsyncResult cmd = BeginDownloadFile(source, destination, overwrite, null, null);
            cmd.AsyncWaitHandle.WaitOne();
            EndDownloadFile(cmd);
        }

        /// <summary>
        /// Passes overwrite as true, so a file already at the generated temp path is replaced. The
        /// caller owns the returned file.
        /// </summary>
        public FileInfo DownloadToTemp(string source)
        {
            FileInfo tmp = new FileInfo(TempFileNameHelper.GetTempFileName());
            Download(source, tmp.FullName, true);
            return tmp;
        }

        #endregion

        #region End calls

        public override void Dispose()
        {
            if (_browser != null)
            {
                _browser.Dispose();
            }
            base.Dispose();
        }

        /// <summary>
        /// Every End method casts the result to its own command type. A null or mismatched result
        /// becomes null and makes PostProcessCmd throw ArgumentException. The result fields are
        /// read only after PostProcessCmd has awaited completion.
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

        #endregion

        #region Misc

        /// <summary>
        /// Expands variables through the controller's Environment first, then normalizes the result
        /// with FileSystemPath.GetFullPath.
        /// </summary>
        public string ExpandPath(string path)
        {
            path = _env.ExpandEnvironmentVariables(path);
            return FileSystemPath.GetFullPath(path);
        }

        public bool FileExists(string path)
        {
            IAsyncResult cmd = BeginFileExists(path, null, null);
            cmd.AsyncWaitHandle.WaitOne();
            return EndFileExists(cmd);
        }

        /// <summary>
        /// Bypasses the command queue. It calls the controller adapter directly on the caller's
        /// thread.
        /// </summary>
        public StorageDeviceInfo[] GetDevices()
        {
            Adapters.Controller adapter = Controller.AdapterCache.ControllerAdapter;
            List<Adapters.StorageDeviceInfo> adapterDevices = adapter.GetStorageDevices();
            return CreateStorageDevices(adapterDevices);
        }

        public void RemoveDirectory(string path)
        {
            RemoveDirectory(path, false);
        }

        public void RemoveDirectory(string path, bool recursive)
        {
            IAsyncResult cmd = BeginRemoveDirectory(path, recursive, null, null);
            cmd.AsyncWaitHandle.WaitOne();
            EndRemoveDirectory(cmd);
        }

        public void RemoveFile(string path)
        {
            IAsyncResult cmd = BeginRemoveFile(path, null, null);
            cmd.AsyncWaitHandle.WaitOne();
            EndRemoveFile(cmd);
        }

        public void UploadFile(string source, string destination, bool overwrite)
        {
            IAsyncResult cmd = BeginUploadFile(source, destination, overwrite, null, null);
            cmd.AsyncWaitHandle.WaitOne();
            EndUploadFile(cmd);
        }

        public override void Init()
        {
            base.Init();
            // Caches the controller environment for ExpandPath. It must follow base.Init.
            _env = Controller.Environment;
        }

        #endregion

        #region Supporting methods

        /// <summary>
        /// Skips blocking when the worker has already finished the command.
        /// </summary>
        private static void AwaitCompletion(FileSystemCmd cmd)
        {
            if (!cmd.IsCompleted)
            {
                cmd.AsyncWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Builds an array with the same length and order as the adapter list; an empty list gives
        /// an empty array. The four fields are copied before SetReadOnly is called on each entry.
        /// </summary>
        private static StorageDeviceInfo[] CreateStorageDevices(List<Adapters.StorageDeviceInfo> adapterDevices)
        {
            StorageDeviceInfo[] devices = new StorageDeviceInfo[adapterDevices.Count];

            for (int i = 0; i < adapterDevices.Count; ++i)
            {
                Adapters.StorageDeviceInfo dev = adapterDevices[i];

                StorageDeviceInfo deviceInfo = new StorageDeviceInfo();
                deviceInfo.Name = dev.Name;
                deviceInfo.ReadOnly = dev.ReadOnly;
                deviceInfo.Enabled = dev.Enabled;
                deviceInfo.DriveType = dev.Type;

                deviceInfo.SetReadOnly();

                devices[i] = deviceInfo;
            }
            return devices;
        }

        /// <summary>
        /// Moves a failure captured on the worker thread to the thread that calls End.
        /// </summary>
        private static void DemandExceptionFree(FileSystemCmd cmd)
        {
            if (cmd.Exception != null)
            {
                throw cmd.Exception;
            }
        }

        /// <summary>
        /// Catches and traces disposal errors so that a failing browser can neither break the user
        /// switch in UpdateBrowser nor stop the worker's shutdown.
        /// </summary>
        private static void DisposeBrowser(Adapters.FileBrowser browser)
        {
            if (browser != null)
            {
                try
                {
                    browser.Dispose();
                }
                catch (Exception ex)
                {
                    CapiDebug.TraceException(ex, "[FileSystem.DisposeBrowser]");
                }
            }
        }

        /// <summary>
        /// Reports through cmdCount the queue length seen under the lock. A count of zero is
        /// exactly the case in which null is returned.
        /// </summary>
        private FileSystemCmd Dequeue(ref int cmdCount)
        {
            lock (_lock)
            {
                cmdCount = _cmdQueue.Count;
                if (cmdCount > 0)
                {
                    return _cmdQueue.Dequeue();
                }
            }
            return null;
        }

        /// <summary>
        /// Holding _lock makes the check and the start atomic. _workerProc is set before the work
        /// item is queued, so a concurrent caller sees a running worker and pulses it instead of
        /// starting a second one.
        /// </summary>
        private void EnqeueCommand(FileSystemCmd cmd)
        {
            lock (_lock)
            {
                _cmdQueue.Enqueue(cmd);
                if (_workerProc == null)
                {
                    _workerProc = WorkerProc;
                    ThreadPool.QueueUserWorkItem(_workerProc);
                }
                else
                {
                    // Wakes a worker that is sleeping in Wait, so it does not sit out its idle
                    // timeout.
                    Monitor.Pulse(_lock);
                }
            }
        }

        /// <summary>
        /// Any exception from UpdateBrowser or cmd.Execute is captured, not thrown. The finally
        /// block hands it to RaiseCallback, so every dequeued command is finished whether it failed
        /// or not. A throw here would end the worker loop and leave _workerProc set.
        /// </summary>
        private void Execute(FileSystemCmd cmd)
        {
            Exception cmdException = null;

            try
            {
                using (FileSystemCmd.CallerScope scope = new FileSystemCmd.CallerScope(cmd))
                {
                    UpdateBrowser();
                    cmd.Execute(this);
                }
            }
            catch (Exception ex)
            {
                cmdException = ex;
            }
            finally
            {
                cmd.RaiseCallback(cmdException);
            }
        }

        /// <summary>
        /// The null check catches an IAsyncResult that belongs to another command type or to no
        /// command at all.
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

        /// <summary>
        /// Runs before EnqeueCommand, so the callback and state are in place before the worker can
        /// pick the command up.
        /// </summary>
        private static void PreProcessCmd(FileSystemCmd cmd, AsyncCallback callback, object state)
        {
            cmd.Callback = callback;
            cmd.State = state;
        }

        /// <summary>
        /// Runs on the worker thread before each command. Example: the browser was created for user
        /// 5 and the next command comes from user 7. The old browser is detached and disposed, and
        /// a new one is created for the controller URL with _userId set to 7.
        /// </summary>
        private void UpdateBrowser()
        {
            int userId = ControllerContext.Current.UserId;

            if (_browser != null && _userId != userId)
            {
                Adapters.FileBrowser browser = _browser;
                // The fields are cleared before disposal, so the block below always rebuilds the
                // browser even if disposal fails.
                _userId = 0;
                _browser = null;
                DisposeBrowser(browser);
            }

            if (_browser == null)
            {
                _browser = new Adapters.FileBrowser(Controller.Url);
                _userId = userId;
            }
        }

        /// <summary>
        /// Returns after the timeout in milliseconds or earlier when EnqeueCommand pulses _lock.
        /// Monitor.Wait needs the lock held, so Enter and Exit bracket it.
        /// </summary>
        private void Wait(int timeout)
        {
            try
            {
                Monitor.Enter(_lock);
                Monitor.Wait(_lock, timeout);
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Doubles as the "worker running" flag. It is non-null from the first enqueue until the
        /// worker retires under the lock.
        /// </summary>
        private WaitCallback _workerProc;

        /// <summary>
        /// Processes commands until it has been idle long enough. The idle counter resets whenever
        /// the queue held anything.
        /// </summary>
        private void WorkerProc(object state)
        {
            bool keepGoing = true;
            FileSystemCmd cmd = null;
            int count = 0;
            int cmdCount = 0;
            while (keepGoing)
            {
                cmd = Dequeue(ref cmdCount);
                if (cmd == null && cmdCount <= 0)
                {
                    ++count;
                }
                else
                {
                    count = 0;
                }
                if (cmd != null)
                {
                    Execute(cmd);
                }
                else
                {
                    // The idle waits grow linearly: after 1 to 29 empty polls the worker sleeps
                    // 10, 20, ... 290 ms, about 4.35 s in total. On the 30th empty poll it stops
                    // waiting and tries to retire.
                    keepGoing = count < 30;
                    if (keepGoing)
                    {
                        Wait(10 * count);
                    }
                }
                if (!keepGoing)
                {
                    // Rechecks the queue under the lock, because a command may have arrived after
                    // the last Dequeue. EnqeueCommand takes the same lock, so it either sees
                    // _workerProc still set and the worker resumes, or sees null and starts a
                    // fresh worker. Either way no command is stranded.
                    lock (_lock)
                    {
                        if (_cmdQueue.Count == 0)
                        {
                            _workerProc = null;
                            Adapters.FileBrowser browser = _browser;
                            _browser = null;
                            // An idle retirement also releases the browser, so the next worker
                            // builds a new one for its current user.
                            DisposeBrowser(browser);
                        }
                        else
                        {
                            keepGoing = true;
                        }
                    }
                }
            }
            // Written only when the configured trace level is above Info.
            Trace.WriteLineIf(CapiConfig.TraceLevel > TraceLevel.Info, "Terminating!", "[FileSystem.WorkerProc]");
        }

        #endregion
    }
    #endregion
}
