using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using RobotStudio.API.Core;
using RobotStudio.API.Internal;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// The Robot Studio engine API. 
    /// </summary>
    public sealed class RobotStudioAPI
    {
        /// <summary>
        /// Obsolete, do not use.
        /// </summary>
        public RobotStudioAPI()
        {
            // All members are static, and creating an instance always throws.
            throw new InvalidOperationException();
        }

        private static bool _initialized = false;

		[Obsolete("No longer supported")]
		public static bool InternalLicense
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a bool indicating if Initialize has been called.
		/// </summary>
        public static bool Initialized
        {
            get { return _initialized; }
        }

		/// <summary>
		/// Assert on main thread
		/// </summary>
		[Conditional("DEBUG")]
		public static void AssertMainThread()
		{
			if (_skipThreadAffinityChecks)
				return;
			// Compares against the thread captured by InternalInitialize. Before Initialize,
			// _mainThread is null and this dereference throws.
			if (Thread.CurrentThread.ManagedThreadId != _mainThread.ManagedThreadId)
                throw new InvalidOperationException("Invalid thread");
		}

		/// <summary>
		/// Enables or disables the main thread checks.
		/// </summary>
		/// <param name="skip">true to skip the checks</param>
		[Conditional("DEBUG")]
		public static void SkipThreadAffinityChecks(bool skip)
		{
			_skipThreadAffinityChecks = skip;
		}

        private static bool _skipThreadAffinityChecks = false;

        /// <summary>
        /// Gets the Main thread of the application
        /// </summary>
        public static Thread MainThread => _mainThread;

        private static string _dataDirectory;
        private static Thread _mainThread;

		/// <summary>
		/// Gets the path to the RobotStudio.Data directory
		/// </summary>
		public static string DataDirectory
		{
			get { return _dataDirectory; }
		}

		/// <summary>
		/// If true, a asynchronous event (on another thread than UI) will be fired when
		/// ModelChangedInfo is called on IRsProjectObject.
		/// If false, each such asynchronous event will cause a forced context switch
		/// between UI thread and worker thread, which can lead to poor performance.
		/// setting this to false will have the same effect as the previous RsModelUtil.DisableProtectedEvents = true; 
		/// </summary>
		public static bool EnableProjectObjectChangedEvents
        {
            get { return _enableProjectObjectChangedEvents; }
            set { _enableProjectObjectChangedEvents = value; }
        }
        private static bool _enableProjectObjectChangedEvents = true;

        public static bool IsCondemned { get; set; }

		/// <summary>
		/// Optionally contains the ISynchronizeInvoke used to invoke events on the main thread
		/// Required when the client application is not a Windows Forms application.
		/// </summary>
		public static ISynchronizeInvoke SynchronizeInvoke { get; set; }

		public static SynchronizationContext SyncContext { get; private set; }

		public static void RunOnMainThread(Action a)
		{
			// Runs the action inline when no synchronization context was captured at Initialize,
			// or when already on the main thread. Otherwise the action is posted and runs later,
			// asynchronously.
			if (SyncContext == null || Thread.CurrentThread == _mainThread)
			{
				a();
				return;
			}

			SyncContext.Post(delegate { a(); }, null);
		}

		/// <summary>
		/// Initialize the RobotStudio API by supplying the path to the current RobotStudio.Data directory.
		/// </summary>
		/// <param name="dataDirectory">The path to the current RobotStudio.Data directory</param>
		public static void Initialize(string dataDirectory)
        {
			InternalInitialize(dataDirectory);
        }

		/// <summary>
		/// Initialize the RobotStudio API
		/// </summary>
		public static void Initialize()
		{
			var startDir = System.AppDomain.CurrentDomain.BaseDirectory;
			// Looks for a data folder relative to the executable first. If it is absent, it falls
			// back to the parent of the start directory.
			var devDataDirectory = Path.GetFullPath(Path.Combine(startDir, @"..\..\..\..\Deploy\Components\Data"));
			if (!Directory.Exists(devDataDirectory))
				devDataDirectory = Path.GetFullPath(Path.Combine(startDir, @".."));
			InternalInitialize(devDataDirectory);
		}

		private static void InternalInitialize(string dataDirectory)
		{
			// Initialization is single-shot. Calling it again requires Shutdown first, which
			// clears _initialized.
			if (_initialized)
				throw new InvalidOperationException("API already initialized");

			// Refuses to initialize while an undo step is open.
			if (Project.UndoContext.IsInUndoStep)
				throw new InvalidOperationException("Initialize while in Undo step");

			// A missing directory throws before any state is stored, so a failed call leaves the
			// API uninitialized.
			if (!Directory.Exists(dataDirectory))
				throw new ArgumentException();

			_dataDirectory = dataDirectory;

			_mainThread = Thread.CurrentThread;

			// Captures the caller's context, which is null on a thread without one.
			// RunOnMainThread then runs actions inline.
			SyncContext = SynchronizationContext.Current;

			_initialized = true;
		}


		/// <summary>
		/// Occurs when the engine has been shut down.
		/// </summary>
		public static event EventHandler ShuttingDown;
        
        /// <summary>
        /// This property is obsolete. Use the Shutdown method without parameters.
        /// </summary>
        [Obsolete("Use Shutdown() instead")]
        public static void Shutdown(bool final)
        {
            Shutdown();
        }

        private static Version _version;
        public static Version Version
        {
            get
            {
                if (_version == null)
                {
                    _version = typeof(RobotStudioAPI).GetTypeInfo().Assembly.GetName().Version;
                }
                return _version;
            }
        }


        /// <summary>
        /// Should be called before the engine is closed.
        /// </summary>
        public static void Shutdown()
        {
             APIAssert.Initialized();

            // Open undo steps are closed one by one, so nested steps are all ended before the
            // project is torn down.
            if (Project.UndoContext.IsInUndoStep)
            {
                // This is not an API error but a programming error.
                ApplicationLogger.LogError("Shutdown while in Undo step: " + Project.UndoContext.CurrentUndoStepName);
                while (Project.UndoContext.IsInUndoStep)
                    Project.UndoContext.EndUndoStep();
            }

			// The active project is cleared before project shutdown and undo clearing, so later
			// steps no longer see it.
			Project.ActiveProject = null;
			Project.Shutdown();
	        
            UndoManager.Clear();

			Options.Save();

			// Subscribers are notified after options are saved and before licensing, project
			// objects, selection and the recorder are shut down.
			if (ShuttingDown != null)
				ShuttingDown(null, EventArgs.Empty);

	        if (LicenseValidator.Initialized)
				LicenseValidator.Shutdown();

	        ProjectObject.Shutdown();

	        ChangeNotificationManager.Clear();

	        Selection.SelectedObjects.Shutdown();

			// ScreenRecorder.Shutdown is async void, so its recording stop may still be completing
			// after this method returns.
			ScreenRecorder.Shutdown();

			// Resets to the uninitialized state, so Initialize may be called again.
			_dataDirectory = string.Empty;
			_mainThread = null;
			_initialized = false;

			UsageLogger.Shutdown();

			SyncContext = null;
		}
    }

    public class RobotStudioLicenseException : Exception
    {
        public RobotStudioLicenseException(string message)
            : base(message)
            { }


    }
}
