namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
    using System;
	using PlantStructure;
	using Replicator;
	using IO.FileSystem;
	using Logger;
	using System.Threading.Tasks;
	using System.Drawing;
	using System.Collections.Generic;

	/// <summary>
	/// Base class for RobotControllers.
	/// </summary>
	public abstract class RobotControllerBase : IController, IDisposable, IMachineElement
	{
		private bool m_startupCompleted = false;
		private string m_strTypeName;					// Holds the type of the controller
		protected string m_strName;						// Holds the name of the controller
		/// <summary>
		/// Exposed through IPAddress. Set only by the constructor.
		/// </summary>
		private string m_strNode;						// Holds the node whose value is what the inheriting class wants in it's ConnectionStatus.
		private string m_strSystemId;
		private string m_PlantStructurePath;			// Holds the path in PlantStructure to the Controller
		private string m_ControllerPath;				// Holds the path to the controller in PlantStructure (e.g. MAIN_ROBOT)
		private bool m_bInitializing = false;
		private IMachine m_ParentMachine;				// Reference to what the parent of this controller is.
		private IReplica m_Replica;
		protected DRAVEVIO.Robotics.Paint.IO.FileSystem.FileService m_FileService;
		/// <summary>
		/// Starts as an empty string, so ConnectionStatus is not null before a derived class sets
		/// it.
		/// </summary>
		private string m_ConnectionStatus = "";
		private string _systemName;


		public abstract DRAVEVIO.Robotics.Paint.IO.FileSystem.FileService FileService { get; }
		/// <summary>Gets the version of this RobotController</summary>
		public abstract string Version { get; }
		/// <summary>Gets the eventlog of the controller or null.</summary>
		public abstract Controllers.EventLog.IEventLog EventLog {get;}
		/// <summary>Event that gets fired when Controller.State property changes.</summary>
		public abstract event StateChangedEventHandler StateChanged;
		/// <summary>Event that gets fired when Controller.Connected property changes.</summary>
		public abstract event ConnectionChangedEventHandler ConnectionChanged;

		/// <summary>Implementation of IRobotController.State</summary>
		public abstract ControllerState State { get; }
		/// <summary>Implementation of IRobotController.Mode</summary>
		public abstract ControllerMode Mode { get; }
		/// <summary>Implementation of IDisposable.</summary>
		public abstract void Dispose(bool disposing);
		/// <summary>Implementation of IRobotController.DataServer</summary>
		public abstract Servers.IDataServer DataServer { get; }
		/// <summary>Implementation of IController.Restart</summary>
		public abstract bool Restart();
		/// <summary>Implementation of IRobotController.Connected</summary>
		public abstract bool Connected { get; }
		/// <summary>Implementation of IRobotController.Mastership</summary>
		public abstract IMastership Mastership { get; }
		/// <summary>Implementation of IRobotController.DateTime</summary>
		public abstract DateTime DateTime {get; set;}

		/// <summary>Called after the controller is connected and data server is resolved. Inheriting classes should implement this method to do all their init work.</summary>
		protected abstract void OnInitRobotController();
		/// <summary>Implementation of IRobotController.Login.</summary>
		public abstract void Login(string user, string password);
		/// <summary>Implementation of IRobotController.GetService</summary>
		public abstract T GetService<T>(IMachine machine, Process.Paint.IPaint paint);
		/// <summary>Implementation of IController.GetProperty</summary>
		public abstract object GetProperty(string name);


		/// <summary>
		/// Base class for RobotControllers.
		/// </summary>
		/// <param name="typeName">The internal type name of this controller. A unique value that is used to identify this controller.</param>
		/// <param name="name">User friendly name of this RobotController.</param>
		/// <param name="node">The Node this RobotController is connected to.</param>
		public RobotControllerBase(string typeName, string name, string node, string systemId, string systemName,
			string plantStructurePath, string controllerPath)
		{
			// Values are stored as given, without null or empty checks. Type name, node, system
			// id, system name and both paths have no setters here, so they keep these values for
			// the object's lifetime.
			m_strTypeName		= typeName;
			m_strName			= name;
			m_strNode			= node;
			m_strSystemId		= systemId;
			m_PlantStructurePath= plantStructurePath;
			m_ControllerPath	= controllerPath;
			_systemName			= systemName;
		}

		/// <summary>Gets or sets the replica for this RobotController.</summary>
		public virtual IReplica Replica
		{
			get { return m_Replica; }
			set { m_Replica = value; }
		}

		/// <summary>Gets or sets the ParentMachine of this Controller.</summary>
		public IMachine ParentMachine
		{
			get
			{
				return m_ParentMachine;
			}
			set
			{
				m_ParentMachine = value;
			}
		}

		/// <summary>Gets wether Init() has been called and is still executing.</summary>
		internal bool IsInitializing
		{
			get
			{
				// Locked because m_bInitializing is written from the background init task.
				lock (this) 
				{
					return m_bInitializing;
				}
			}
		}

		/// <summary>Gets the path in the plant structure to this controller.</summary>
		public string PlantStructurePath
		{
			get { return m_PlantStructurePath; }
		}

		
		
		public string ControllerPath
		{
			get { return m_ControllerPath; }
		}


		/// <summary>Gets the RobotBL API</summary>
		public IRobView API
		{
			get { return RobView.API; }
		}

		/// <summary>Gets the name of this RobotController.</summary>
		public string Name
		{
			get
			{
				return m_strName;
			}
			protected set
			{
				m_strName = value;
			}
		}
		/// <summary>Gets the Type of this RobotController. This is a unique value for each type of controller.</summary>
		public string TypeName
		{
			get
			{
				return m_strTypeName;
			}
		}
		/// <summary>Gets the IP address of the controller.</summary>
		public string IPAddress
		{
			get
			{
				return m_strNode;
			}
			
		}
		/// <summary>Implements IRobotController.SystemID</summary>
		public string SystemID
		{
			get
			{
				return m_strSystemId;
			}
		}

		public virtual string SystemName { get { return _systemName; } }

		/// <summary>Implements IDisposable.Dispose</summary>
		public void Dispose()
		{
			// Derived classes do their cleanup in Dispose(bool). SuppressFinalize skips
			// finalization because cleanup has already run.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Gets the icon of this controller.</summary>
		public virtual Image Image
		{
			get
			{
				return Properties.Resources.Robot;
			}
		}

		/// <summary>Called from ControllerLoader to initialize the controller. Use overridden OnInitRobotController() to do all init stuff you need to do.</summary>
		internal void InitPlugin()
		{
			// The flag is set before the task is queued. IsInitializing therefore reads true as
			// soon as InitPlugin returns, even if the task has not started.
			lock (this)
			{
				m_bInitializing = true;
			}
			// OnInitRobotController runs on a thread-pool thread, and InitPlugin returns without
			// waiting for it. Exceptions are caught and logged in InitPluginThread.
			var task = Task.Run(() =>
			{
				InitPluginThread();
			});
		}

		private void InitPluginThread()
		{
			try
			{
				OnInitRobotController();
				// Cleared only after OnInitRobotController returns normally.
				lock (this)
				{
					m_bInitializing = false;
					m_startupCompleted = true;
				}
				// The machine's paint process waits for this before it initializes.
				if (ParentMachine != null)
					ParentMachine.SetControllerStartupCompleted();
			}
			catch (Exception ex)
			{
				// Only the exception message is logged, tagged with this controller's Name.
				Internal.LogMessage(Severity.Error, this.Name, "OnInitRobotController() threw an exception - {0}",
					ex.Message);
			}
		}

		/// <summary>Gets a list of the available "Options" for this RobotController. Exactly how this list it displayed is up to the client. For example "Calibrating" could be an option for this controller.</summary>
		public virtual IList<string> Options
		{
			get
			{
				// Each call returns a new empty read-only list, so callers cannot add options
				// through it.
				return new List<string>().AsReadOnly();
			}
		}

		/// <summary>Gets a more detailed description of the connection with the controller.</summary>
		public virtual string ConnectionStatus
		{
			get
			{
				return m_ConnectionStatus;
			}
			protected set
			{
				m_ConnectionStatus = value;
			}
		}

		/// <summary>
		/// Retrieve the base coordinate frame.
		/// </summary>
		public virtual Transformation BaseFrame
		{
			// The base class has no frame. Callers must expect null unless a derived class
			// overrides this.
			get { return null; }
		}

	}
}
