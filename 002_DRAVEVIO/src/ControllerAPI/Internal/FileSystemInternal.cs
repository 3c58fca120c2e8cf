/*
 * Runs controller file operations one at a time on a single thread-pool worker. Each Begin method
 * builds a command, attaches the caller's callback and state, queues it and returns it as the
 * IAsyncResult. The worker takes commands in queue order, makes sure a file browser exists for the
 * caller's user, runs the command and signals completion. Each End method waits for that
 * completion, rethrows any exception the command raised and reads the result from the command. The
 * sync methods are a Begin followed by an End. The queue and the starting and stopping of the
 * worker are guarded by _lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class FileSystemInternal : ControllerBoundObject
    {
//> Construction

        public FileSystemInternal(ControllerInternal ctrl)
            : base(ctrl)
        {
        }

        /// <summary>
        /// The _disposed flag makes a second call do nothing. The browser is disposed directly
        /// here, not through DisposeBrowser, so an error from it is not suppressed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (_browser != null)
            {
                _browser.Dispose();
            }
            _disposed = true;
            base.Dispose(disposing);
        }

#region PC SDK

#region AsyncBegin and AsyncEnd Methods

        /// <summary>
        /// Every Begin method keeps this order: callback and state are set before the command is
        /// queued, so the worker can never complete it without them.
        /// </summary>
        public IAsyncResult BeginCopyDirectory(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            CopyDirectoryCmd cmd = new CopyDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }
        
        /// <summary>
        /// A result of another command type becomes null here and PostProcessCmd throws
        /// ArgumentException. Otherwise this blocks until the command finishes and rethrows its
        /// exception.
        /// </summary>
        public void EndCopyDirectory(IAsyncResult result)
        {
            PostProcessCmd(result as CopyDirectoryCmd);            
        }

        public IAsyncResult BeginCopyFile(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            CopyFileCmd cmd = new CopyFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;
        }
        
        public void EndCopyFile(IAsyncResult result)
        {
            PostProcessCmd(result as CopyFileCmd);            
        }

        public IAsyncResult BeginCreateDirectory(String path, AsyncCallback callback, Object state)
        {
            CreateDirectoryCmd cmd = new CreateDirectoryCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public ControllerFileEntry EndCreateDirectory(IAsyncResult result)
        {
            CreateDirectoryCmd cmd = result as CreateDirectoryCmd;
            PostProcessCmd(cmd);
            // Entry is read only after PostProcessCmd, so it holds the value the worker stored.
            return cmd.Entry;
        }

        public IAsyncResult BeginDirectoryExists(String path, AsyncCallback callback, Object state)
        {
            DirectoryExistsCmd cmd = new DirectoryExistsCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }
        
        public bool EndDirectoryExists(IAsyncResult ar)
        {
            DirectoryExistsCmd cmd = ar as DirectoryExistsCmd;
            PostProcessCmd(cmd);
            return cmd.Exists;            
        }

		public IAsyncResult BeginDownloadDirectory(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            DownloadDirectoryCmd cmd = new DownloadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public String EndDownloadDirectory(IAsyncResult ar)
        {
            DownloadDirectoryCmd cmd = ar as DownloadDirectoryCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;            
        }

		public IAsyncResult BeginDownloadFile(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            DownloadFileCmd cmd = new DownloadFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public String EndDownloadFile(IAsyncResult ar)
        {
            DownloadFileCmd cmd = ar as DownloadFileCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;            
        }

        public IAsyncResult BeginFileExists(String path, AsyncCallback callback, Object state)
        {
            FileExistsCmd cmd = new FileExistsCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }
        
        public bool EndFileExists(IAsyncResult ar)
        {
            FileExistsCmd cmd = ar as FileExistsCmd;
            PostProcessCmd(cmd);
            return cmd.Exists;            
        }

        public IAsyncResult BeginGetEntry(String path, Boolean directory, AsyncCallback callback, Object state)
        {
            GetEntryCmd cmd = new GetEntryCmd(path, directory);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public ControllerFileEntry EndGetEntry(IAsyncResult ar)
        {
            GetEntryCmd cmd = ar as GetEntryCmd;
            PostProcessCmd(cmd);
             return cmd.Entry;            
        }

        public IAsyncResult BeginListDirectory(String filter, AsyncCallback callback, Object state)
        {
            ListDirectoryCmd cmd = new ListDirectoryCmd(filter);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }  
      
        public List<ControllerFileEntry> EndListDirectory(IAsyncResult ar)
        {
            ListDirectoryCmd cmd = ar as ListDirectoryCmd;
            PostProcessCmd(cmd);
            // Found is read after completion; whatever the command built during Execute is
            // returned as is.
            return cmd.Found;            
        }

        public IAsyncResult BeginRemoveDirectory(String path, Boolean recursive, AsyncCallback callback, Object state)
        {
            RemoveDirectoryCmd cmd = new RemoveDirectoryCmd(path, recursive);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public void EndRemoveDirectory(IAsyncResult ar)
        {
            PostProcessCmd(ar as RemoveDirectoryCmd);            
        }

        public IAsyncResult BeginRemoveFile(String path, AsyncCallback callback, Object state)
        {
            RemoveFileCmd cmd = new RemoveFileCmd(path);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public void EndRemoveFile(IAsyncResult ar)
        {
            PostProcessCmd(ar as RemoveFileCmd);            
        }

        public IAsyncResult BeginRename(String path, String name, AsyncCallback callback, Object state)
        {
            RenameCmd cmd = new RenameCmd(path, name);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }        

        public String EndRename(IAsyncResult ar)
        {
            RenameCmd cmd = ar as RenameCmd;
            PostProcessCmd(cmd);
            return cmd.NewPath;                        
        }

        public IAsyncResult BeginUploadDirectory(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            UploadDirectoryCmd cmd = new UploadDirectoryCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

        public String EndUploadDirectory(IAsyncResult ar)
        {
            UploadDirectoryCmd cmd = ar as UploadDirectoryCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;            
        }

		public IAsyncResult BeginUploadFile(String source, String destination, Boolean overwrite, AsyncCallback callback, Object state)
        {
            UploadFileCmd cmd = new UploadFileCmd(source, destination, overwrite);
            PreProcessCmd(cmd, callback, state);
            EnqeueCommand(cmd);
            return cmd;            
        }

		public String EndUploadFile(IAsyncResult ar)
        {
            UploadFileCmd cmd = ar as UploadFileCmd;
            PostProcessCmd(cmd);
            return cmd.Destination;            
        }

#endregion

#region Sync Methods

        public void Download(String source, String destination)
        {
            Download(source, destination, false);
        }

        /// <summary>
        /// The wait here and the one inside EndDownloadFile are on the same command; the second
        /// returns at once because IsCompleted is already set.
        /// </summary>
        public void Download(String source, String destination, Boolean overwrite)
        {
            // Command callbacks run on the worker thread. Called from one, this would wait for a
            // command that only that same busy thread can run, so it would never return.
            IAsyncResult ar = BeginDownloadFile(source, destination, overwrite, null, null);
            ar.AsyncWaitHandle.WaitOne();
            EndDownloadFile(ar);
        }

        public System.IO.FileInfo DownloadToTemp(String source)
        {
            // TempFileNameHelper supplies a fresh name and creates the PCSDK folder. Overwrite is
            // passed as true. Nothing here deletes the returned file.
            System.IO.FileInfo file = new System.IO.FileInfo(TempFileNameHelper.GetTempFileName());
            Download(source, file.FullName, true);
            return file;
        }

        public bool FileExists(String path)
        {
            IAsyncResult ar = BeginFileExists(path, null, null);
            ar.AsyncWaitHandle.WaitOne();
            return EndFileExists(ar);
        }

        public void RemoveDirectory(String path)
        {
            RemoveDirectory(path, false);
        }

        public void RemoveDirectory(String path, Boolean recursive)
        {
            IAsyncResult ar = BeginRemoveDirectory(path, recursive, null, null);
            ar.AsyncWaitHandle.WaitOne();
            EndRemoveDirectory(ar);           
        }

        public void RemoveFile(String path)
        {
            IAsyncResult ar = BeginRemoveFile(path, null, null);
            ar.AsyncWaitHandle.WaitOne();
            EndRemoveFile(ar);            
        }

        public void UploadFile(String source, String destination, Boolean overwrite)
        {
            IAsyncResult ar = BeginUploadFile(source, destination, overwrite, null, null);
            ar.AsyncWaitHandle.WaitOne();
            EndUploadFile(ar);           
        }

#endregion

#region Provider Support

        /// <summary>
        /// Null until the worker runs its first command, and null again after the worker stops.
        /// Commands read it during Execute, after UpdateBrowser has set it.
        /// </summary>
        public Adapters.FileBrowser Browser
        {
            get
            {
                return _browser;
            }
        }

        public String ExpandPath(String path)
        {
            return FileSystemPath.EnsureCtrlPathFormat(path);
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// Queries the adapter directly on the calling thread instead of going through the command
        /// queue.
        /// </summary>
        public StorageDeviceInfo[] GetDevices()
        {
            return CreateStorageDevices(ControllerInternal.ControllerAdapter.GetStorageDevices());
        }
#endregion

#endregion

//> Helpers

        /// <summary>
        /// Waits for the command to complete.
        /// </summary>
        static void AwaitCompletion(FileSystemCmd cmd)
        {
            // Skips the wait handle when the command has already finished, as it has for End calls
            // made from inside the callback.
            if (!cmd.IsCompleted)
            {
                cmd.AsyncWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Creates storage device domain objects from the adapter level structures.
        /// </summary>
        static StorageDeviceInfo[] CreateStorageDevices(List<Adapters.StorageDeviceInfo> adapterDevices)
        {
            // An empty adapter list yields an empty array.
            StorageDeviceInfo[] devices = new StorageDeviceInfo[adapterDevices.Count];
            for (int i = 0; i < adapterDevices.Count; i++)
            {
                Adapters.StorageDeviceInfo adapterDevice = adapterDevices[i];

                StorageDeviceInfo device = new StorageDeviceInfo();
                device.Name = adapterDevice.Name;
                device.ReadOnly = adapterDevice.ReadOnly;
                device.Enabled = adapterDevice.Enabled;
                device.DriveType = adapterDevice.Type;
                // Called only after every field has been copied from the adapter structure.
                device.SetReadOnly();
                devices[i] = device;
            }
            return devices;
        }

        /// <summary>
        /// Throws whatever exception that occurred during execution.
        /// </summary>
        static void DemandExceptionFree(FileSystemCmd cmd)
        {
            if (cmd.Exception != null)
            {
                // The exception is thrown on the thread that calls the End method, not on the
                // worker where it occurred.
                throw cmd.Exception;
            }
        }

        /// <summary>
        /// Disposes a given Browser instance - suppresses all errors.
        /// </summary>
        static void DisposeBrowser(Adapters.FileBrowser browser)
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

        FileSystemCmd Dequeue(ref int cmdCount)
        {
            lock (_lock)
            {
                // The count is taken before dequeuing, so a non-null command always comes with a
                // count above zero, and a null one comes with zero.
                cmdCount = _cmdQueue.Count;
                if (cmdCount > 0)
                {
                    return _cmdQueue.Dequeue();
                }
            }
            return null;
        }

        void EnqeueCommand(FileSystemCmd cmd)
        {
            lock (_lock)
            {
                // Enqueueing and checking the worker happen under one lock, matching the guarded
                // shutdown in WorkerProc. Either the exiting worker sees this command and keeps
                // running, or it has already cleared _workerProc and a new worker starts here.
                _cmdQueue.Enqueue(cmd);

                // Start a thread only if there isn't one already.
                if (_workerProc == null)
                {
                    _workerProc = WorkerProc;
                    ThreadPool.QueueUserWorkItem(_workerProc);
                }
                else
                {
                    // Wakes a worker sleeping in Wait. If the worker is busy running a command,
                    // nothing is waiting on the lock and the command is picked up on its next
                    // Dequeue.
                    System.Threading.Monitor.Pulse(_lock);
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread, and the command's callback is invoked here too, so a slow
        /// callback delays every command queued behind it.
        /// </summary>
        void Execute(FileSystemCmd cmd)
        {
            Exception execEx = null;
            try
            {
                // The creator's controller context is active for the run and the previous one is
                // restored afterwards, so UpdateBrowser sees the user who created the command.
                using (new FileSystemCmd.CallerScope(cmd))
                {
                    UpdateBrowser();
                    cmd.Execute(this);
                }
            }
            catch (Exception ex)
            {
                // Every exception is captured instead of ending the worker thread; the End method
                // rethrows it.
                execEx = ex;
            }
            finally
            {
                // RaiseCallback stores the outcome and sets IsCompleted before the callback runs,
                // so waiters woken by the pulse see completion.
                cmd.RaiseCallback(execEx);
            }
        }

        /// <summary>
        /// Checks that the command has completed and no exception occurrs, also some
        /// tidying.
        /// </summary>
        static void PostProcessCmd(FileSystemCmd cmd)
        {
            if (cmd == null)
            {
                // Reached when an End method gets an IAsyncResult of another command type, because
                // its as cast yields null.
                throw new ArgumentException();
            }
            AwaitCompletion(cmd);
            DemandExceptionFree(cmd);            
        }

        static void PreProcessCmd(FileSystemCmd cmd, AsyncCallback callback, Object state)
        {
            cmd.Callback = callback;
            cmd.State = state;
        }

        void UpdateBrowser()
        {
            // Reads the user from the context that CallerScope has just installed.
            int id = ControllerContext.Current.UserId;
            // A browser made for another user is dropped. The fields are reset before disposal, so
            // _browser never refers to a browser being disposed.
            if (_browser != null && _userId != id)
            {
                Adapters.FileBrowser browser = _browser;
                _userId = 0;
                _browser = null;
                DisposeBrowser(browser);
            }
            if (_browser == null)
            {
                // If this constructor throws, _browser stays null and the exception reaches
                // Execute, which reports it on the command.
                _browser = new Adapters.FileBrowser(ControllerInternal, ControllerInternal.Url);
                _userId = id;
            }
        }

        /// <summary>
        /// Returns when EnqeueCommand pulses the lock or when the timeout in milliseconds elapses.
        /// </summary>
        void Wait(int timeout)
        {
            try
            {
                System.Threading.Monitor.Enter(_lock);
                System.Threading.Monitor.Wait(_lock, timeout);
            }
            finally
            {
                System.Threading.Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Loops until the queue has stayed empty long enough, and any command it sees resets the
        /// idle counter.
        /// </summary>
        void WorkerProc(object state)
        {
            bool running = true;
            FileSystemCmd cmd = null;
            int wakeupCount = 0;
            int cmdCount = 0;

            while (running)
            {
                // Dequeue one command
                cmd = Dequeue(ref cmdCount);

                // Upon success, reset the wake-up counter
                if (cmd != null || cmdCount > 0) wakeupCount = 0;

                // None to execute ?
                if (cmd == null && cmdCount <= 0)
                {
                    // Increase the wake-up counter
                    wakeupCount++;
                }


                // Execute if there was a command left to execute
                if (cmd != null)
                {
                    Execute(cmd);
                }
                // Otherwise wait for a while or terminate
                else
                {
                    // Waits grow by 10 ms per empty poll: 10, 20, up to 290 ms. On the 30th empty
                    // poll the loop stops, about 10 × (1 + … + 29) = 4350 ms after the last
                    // command, unless a pulse cuts a wait short.
                    running = wakeupCount < 30;

                    if (running)
                        Wait(10 * wakeupCount);
                }

                // Guarded shutdown preventing late arrivals from entering with 
                // no or dead worker thread.
                if (!running)
                {
                    lock (_lock)
                    {
                        // The worker exits only with an empty queue. _workerProc is cleared under
                        // the same lock EnqeueCommand uses, and the browser is released until a
                        // new worker creates one.
                        if (_cmdQueue.Count == 0)
                        {
                            _workerProc = null;
                            Adapters.FileBrowser browser = _browser;
                            _browser = null;
                            DisposeBrowser(browser);
                        }
                        else
                        {
                            // A command arrived after the last poll, so the loop goes on with the
                            // counter at 30. The next poll finds the command and resets the
                            // counter.
                            running = true;
                        }
                    }
                }
            }

            // Written only when CapiConfig.TraceLevel is above 3.
            System.Diagnostics.Trace.WriteLineIf((int)CapiConfig.TraceLevel > 3, "Terminating!", "[FileSystem.WorkerProc]");
        }

//> Data Members

        private Adapters.FileBrowser _browser;
        /// <summary>
        /// User id of the context the current browser was made for; 0 when there is none.
        /// </summary>
        private int _userId;

        /// <summary>
        /// Pending commands in arrival order, touched only under _lock.
        /// </summary>
        private Queue<FileSystemCmd> _cmdQueue = new Queue<FileSystemCmd>();
        private Object _lock = new Object();
        /// <summary>
        /// Non-null while a worker is running or about to start; only the exiting worker clears it.
        /// </summary>
        private WaitCallback _workerProc;
        private Boolean _disposed;

//< Data Members
    }
}
