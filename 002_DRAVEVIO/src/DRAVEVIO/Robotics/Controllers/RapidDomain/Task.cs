using System;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.FileSystemDomain;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
	/// <summary>
	/// Represents a task that exists in a RAPID program. Provides propeties and methods 
	/// for examining and modiying task attributes.
	/// </summary>
	public sealed class Task : SDKControllerBoundBase, IRapidSymbol, INamedObject
	{
		/// <summary>
		/// Every call goes through this wrapper inside CurrentContext.
		/// </summary>
		private RapidTaskInternal _task;				// Internal task
		/// <summary>
		/// Set by Rapid_ExecutionChanged during the blocking load and delete calls; a new one is
		/// created per call and closed afterwards.
		/// </summary>
		private AutoResetEvent _evt;					// Event used for synchronization
		/// <summary>
		/// Serialises the blocking load and delete calls, which share the single _evt field.
		/// </summary>
		private object _lock;							// Lock object to ensure thread safety
	
		internal Task( Controller controller, RapidTaskInternal task ) : 
			base( controller, task.Name )
		{
			this._task = task;
			this._lock = new object();
		}

		#region Public Properties
		/// <summary>
		/// Gets or sets the active execution cycle.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">If the <see cref="Cycle"/> is set to <see cref="ExecutionCycle.Undefined"/>.</exception>
		public ExecutionCycle Cycle
		{
			get
			{
				using ( CurrentContext )
				{
					// Returns the remaining cycle count cast to the enum, so counts with no named
					// member come back as plain numeric values.
					return (ExecutionCycle)this._task.RemainingCycles;							
				}
			}
			set
			{
				using ( CurrentContext )
				{
					// Undefined is rejected here, though the Start overloads accept it as a cycle.
					if ( value != ExecutionCycle.Undefined )
					{
						this._task.RemainingCycles = (int)value;					
					}
					else
					{
						throw( new ArgumentOutOfRangeException() );
					}
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the task is enabled or disabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				using ( CurrentContext )
				{
					// Enabled is the controller's task selection state looked up by task name, not
					// a property of the task itself.
					return this.InternalController.Rapid.GetTaskSelectionState( this._task.Name );
				}
			}
			set
			{
				using ( CurrentContext )
				{
					this.InternalController.Rapid.SetTaskSelectionState( this._task.Name, value );
				}
			}
		}

		/// <summary>
		/// Gets the execution mode for the task.
		/// </summary>
		public ExecutionType ExecutionType
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.GetExecutionType();															
				}
			}
		}

		/// <summary>
		/// Gets whether the task is running in motion.
		/// </summary>
		public bool Motion
		{
			get
			{
				using ( CurrentContext )
				{
					return this.InternalController.Rapid.Motion( this._task.Name );
				}
			}
		}

		/// <summary>
		/// Gets the current motion position.
		/// </summary>
		public ProgramPosition MotionPointer
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.GetMotionPointer();
				}
			}
		}

		/// <summary>
		/// Gets the current program position.
		/// </summary>
		public ProgramPosition ProgramPointer
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.GetProgramPointer();
				}
			}
		}

		/// <summary>
		/// Gets the number of cycles remaining for each start.
		/// </summary>
		public int RemainingCycles
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.RemainingCycles;
				}
			}
			set
			{
				using ( CurrentContext )
				{
					this._task.RemainingCycles = value;
				}
			}
		}

		/// <summary>
		/// Gets the task type.
		/// </summary>
		public TaskType TaskType
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.GetTaskType();
				}
			}
		}

		/// <summary>
		/// Gets the symbol type.
		/// </summary>
		public SymbolTypes Type
		{
			get 
			{ 
				return SymbolTypes.Task; 
			}
		}

		/// <summary>
		/// Gets execution status of the task.
		/// </summary>
		public TaskExecutionStatus ExecutionStatus
		{
			get
			{
				using ( CurrentContext )
				{
					return this._task.ExecutionStatus;
				}
			}
		}

		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when the motion pointer changes position.
		/// </summary>
		public event EventHandler<ProgramPositionEventArgs> MotionPointerChanged
		{
			add
			{
				using ( CurrentContext )
				{
					this.InternalController.EventServer.SubscribeMotionPointerChanged( this, this.Name, value );
				}
			}
			remove
			{
				using ( CurrentContext )
				{
					this.InternalController.EventServer.UnsubscribeMotionPointerChanged( value );
				}
			}
		}

		/// <summary>
		/// Occurs when the program pointer changes position.
		/// </summary>
		public event EventHandler<ProgramPositionEventArgs> ProgramPointerChanged
		{
			add
			{
				using ( CurrentContext )
				{
					this.InternalController.EventServer.SubscribeProgramPointerChanged( this, this.Name, value );
				}
			}
			remove
			{
				using ( CurrentContext )
				{
					this.InternalController.EventServer.UnsubscribeProgramPointerChanged( value );
				}
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Deletes the program in the task.
		/// </summary>
		public void DeleteProgram()
		{
			using( CurrentContext )
			{
				_task.UnloadProgram();
			}
		}

		/// <summary>
		/// Deletes the program and synchronizes with the program state in order
		/// to check if an operational error occurred.
		/// </summary>
		/// <param name="timeout">The maximum time, in milliseconds, to wait for the 
		/// operation to get executed. A positive number gives the maximum time to wait
		/// before a <see cref="DRAVEVIO.Robotics.Controllers.TimeoutException"/> is thrown. 
		/// Specifying <see cref="Timeout.Infinite"/> (-1) indicates to wait 
		/// indefinitely.</param>
		/// <exception cref="ArgumentOutOfRangeException">If the duration is negative but not 
		/// <see cref="Timeout.Infinite"/>, i.e. (-1).</exception>
		/// <exception cref="TimeoutException">If the operation did not complete before the 
		/// specified timeout.</exception>
		/// <remarks>If the duration is set to zero (0) this method does not wait for the 
		/// operation to complete and a timeout exception to be thrown.</remarks>
		public void DeleteProgram( int timeout )
		{
			// Stays false on timeout, which makes the method throw after the lock is released.
			bool signaled = false;
			
			lock ( this._lock )
			{
				_evt = new AutoResetEvent( false );
				try
				{
					// Subscribes before unloading so an execution event raised during the unload
					// is not missed.
					Controller.Rapid.ExecutionChanged += new EventHandler<ExecutionChangedEventArgs>( Rapid_ExecutionChanged );
					using( CurrentContext )
					{
						_task.UnloadProgram();
					}
					// A timeout of 0 returns at once, so the call throws TimeoutException unless
					// the event was already set.
					signaled = _evt.WaitOne( timeout, false );
				}
				finally
				{
					// Removing a new delegate works because delegate equality compares target and
					// method, so it removes the handler added above.
					Controller.Rapid.ExecutionChanged -= new EventHandler<ExecutionChangedEventArgs>( Rapid_ExecutionChanged );
					_evt.Close();
				}
			}
			
			// Thrown outside the lock so the handler is already detached and the event closed.
			if ( !signaled )
			{
				throw( new TimeoutException() );
			}
		}
		
		/// <summary>
		/// Gets the module with the specified name.
		/// </summary>
		/// <param name="name">The name of the module to get.</param>
		/// <returns>The module with the specified name, or <see langword="null"/> if a module 
		/// with the specified name could not be found.</returns>
		public Module GetModule( string name )
		{
			// Fetches and wraps every module each time; a lookup by name costs a full round trip.
			Module[] modules = GetModules();
			
			foreach ( Module module in modules )
			{
				// Ordinal, case-sensitive comparison; the first match wins.
				if ( module.Name == name )
				{
					return module;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets all modules that are loaded in the task.
		/// </summary>
		/// <returns>An array of all loaded modules in the task.</returns>
		public Module[] GetModules()
		{
			using ( CurrentContext )
			{
				RapidModuleInternal[] modInternal = this._task.GetModules();
				return CreateModules( modInternal );
			}
		}

		/// <summary>
		/// Get the specified rapid data in the specified task.
		/// </summary>
		/// <param name="rapidData">String array consisting of the hierarchical path to the rapid data. First part is task, following ones can be modules, etc.</param>
		/// <returns>The rapid data</returns>
		public RapidData GetRapidData( params string[] rapidData )
		{
			// Puts the task name in front, so ("mod", "var") becomes [task, "mod", "var"].
			string[] completePath = new string[ rapidData.Length + 1 ];
			completePath[ 0 ] = this.Name;
			Array.Copy( rapidData, 0, completePath, 1, rapidData.Length );
            
			RapidData symbol;
			using( CurrentContext )
			{
                // A single name is found by a recursive scope search over local and global data in
                // use or not, so a bare name resolves without its module.
                if( rapidData.Length == 1)
                {
                    RapidSymbolSearchProperties searchProperties = RapidSymbolSearchProperties.CreateDefault();
                     searchProperties.GlobalSymbols = true;
                    searchProperties.InUse = false;
                    searchProperties.LocalSymbols = true;
                    searchProperties.Recursive = true;
                    searchProperties.SearchMethod = SymbolSearchMethod.Scope;
                    searchProperties.Types = SymbolTypes.Data;
                    var symbols=  SearchRapidSymbol(searchProperties, string.Empty, rapidData[ 0 ]);
                    // Takes the first match only; a name with no match throws
                    // IndexOutOfRangeException here.
                    symbol = new RapidData(Controller, symbols[0]);
                }
                else
                {
				// Two or more parts resolve the exact path through the controller.
				RapidSymbol rs = this.InternalController.Rapid.GetSymbol( completePath, SymbolTypes.Data );
				symbol = new RapidData( this.Controller, rs );
            }
			}
			return symbol;
		}

		/// <summary>
		/// Get the specified rapid data in the specified task.
		/// </summary>
		/// <param name="symbol">Rapid data symbol</param>
		/// <returns>The rapid data</returns>
		/// <remarks>
		/// This method should only be called from the UI Thread
		/// as it can lead to RAPID execution state changes.
		/// </remarks>
		public RapidData GetRapidData( RapidSymbol symbol )
		{
			RapidData rd;
			// Only data symbols are accepted; routines, modules and other symbols throw
			// ArgumentException.
			if ( RapidSymbol.IsData(symbol) )
			{
				using ( CurrentContext )
				{
					rd = new RapidData( Controller, symbol );
				}
			}
			else
			{
				throw new ArgumentException( Properties.Resources.CanOnlyGetDataForData, "symbol" );
			}
			return rd;
		}

		/// <summary>
		/// Deletes the module with the specified name if it exists among the loaded modules.
		/// </summary>
		/// <param name="moduleName">Name of the module to be deleted.</param>
		/// <exception cref="ArgumentException">If moduleName is <see langword="null"/> or empty.</exception>
		/// <exception cref="ControllerOperationFailedException">
		/// If the task is not in program state 'Stopped'.
		/// </exception>
		public void DeleteModule( string moduleName )
		{
			// Null or empty names are rejected before any controller call.
			if ( string.IsNullOrEmpty( moduleName ) )
			{
				throw new ArgumentException();
			}

			using ( CurrentContext )
			{
				_task.DeleteModule( moduleName );
			}
		}

		/// <summary>
		/// Loads a module from file into the task.
		/// </summary>
		/// <param name="filePath">The path to the module file to load.</param>
		/// <param name="mode">The load mode to use.</param>
		/// <returns>
		/// <see langword="true"/> if the module was successfully loaded,
		/// <see langword="false"/> if the task is already loaded with the same RAPID program
		/// file.
		/// </returns>
		/// <exception cref="ControllerOperationFailedException">
		/// If the operation could not be completed by the controller.
		/// </exception>
		public bool LoadModuleFromFile( string filePath, RapidLoadMode mode )
		{
			Argument.CheckString( filePath, "filePath", "BadPath" );
            
            //Could be a network path
            filePath = FileSystemPath.EnsureCtrlPathFormat(filePath);
            
            using ( CurrentContext )
			{
				return _task.LoadModule( filePath, mode );
			}
		}

		/// <summary>
		/// Loads a program into the task and starts program checking. This happens asynchronously.
		/// To be able to know when the task has been loaded and program checking finished the
		/// <see cref="DRAVEVIO.Robotics.Controllers.ControllerDomain.Rapid.ExecutionChanged">ExecutionChanged</see> 
		/// event should be used. The program check can also be checked with the 
		/// <see cref="DRAVEVIO.Robotics.Controllers.RapidDomain.Task.CheckProgram">CheckProgram</see> method.
		/// </summary>
		/// <param name="filePath">Full path to the RAPID program file. The file name should
		/// always end with .prg or .pgf. Note that the task name must be defined in the 
		/// <b>current directory</b> when calling this method.</param>
		/// <param name="mode">Specifies if the task should be loaded break or loop execution.</param>
		/// <returns>
		/// <see langword="true"/> if the action has been successfully started, <see langword="false"/> if 
		/// the task has already been loaded with the same RAPID program file.
		/// </returns>
		/// <exception cref="ControllerOperationFailedException">
		/// If the operation could not be completed by the controller.
		/// </exception>
		public bool LoadProgramFromFile( string filePath, RapidLoadMode mode )
		{
			Argument.CheckString( filePath, "filePath", "BadPath" );
            
            //Could be a network path
            filePath = FileSystemPath.EnsureCtrlPathFormat(filePath);
            
            using ( CurrentContext )
			{
				return _task.LoadProgram( filePath, mode );
			}
		}

		/// <summary>
		/// Loads a program into the task and synchronizes with the asynchronous check program
		/// that starts to determine if any semantic errors were found.
		/// </summary>
		/// <param name="filePath">Full path to the RAPID program file. The file name should
		/// always end with .prg or .pgf. Note that the task name must be defined in the 
		/// <b>current directory</b> when calling this method.</param>
		/// <param name="mode">Specifies if the task should be loaded break or loop execution.</param>
		/// <param name="timeout">The maximum time, in milliseconds, to wait for the 
		/// operation to get executed. A positive number gives the maximum time to wait
		/// before a <see cref="DRAVEVIO.Robotics.Controllers.TimeoutException"/> is thrown. 
		/// Specifying <see cref="Timeout.Infinite"/> (-1) indicates an infinite time out.</param>
		/// <returns>
		/// <see langword="true"/> if the action has been successfully started, <see langword="false"/> if 
		/// the task has already been loaded with the same RAPID program file.
		/// </returns>
		/// <exception cref="ArgumentOutOfRangeException">If the duration is negative but not 
		/// <see cref="Timeout.Infinite"/>, i.e. (-1).</exception>
		/// <exception cref="ControllerOperationFailedException">
		/// If the operation could not be completed by the controller.
		/// </exception>
		/// <exception cref="TimeoutException">If the operation did not complete before the 
		/// specified timeout.</exception>
		/// <remarks>If the duration is set to zero (0) this method does not wait for the 
		/// operation to complete and a timeout exception to be thrown.</remarks>
		public bool LoadProgramFromFile( string filePath, RapidLoadMode mode, int timeout )
		{
			bool signaled = false;
			bool result = false;
			Argument.CheckString( filePath, "filePath", "BadPath" );
            
            //Could be a network path
            filePath = FileSystemPath.EnsureCtrlPathFormat(filePath);
            
            lock ( this._lock )
			{
				_evt = new AutoResetEvent( false );
				try
				{
					Controller.Rapid.ExecutionChanged += new EventHandler<ExecutionChangedEventArgs>( Rapid_ExecutionChanged );
					// Try to load the program
					using ( CurrentContext )
					{
						// Returns false when the same program file is already loaded; no execution
						// event follows, so the event is set by hand below.
						result = _task.LoadProgram( filePath, mode );
						
						if ( !result )
						{
							// If failed to load there is nothing that can be signaled. Set the
							// event to enable waiting for the timeout.
							_evt.Set();
						}
					}
					// With a positive timeout, success means the StopEventRoutineReady event
					// arrived in time.
					signaled = _evt.WaitOne( timeout, false );
				}
				finally
				{
					Controller.Rapid.ExecutionChanged -= new EventHandler<ExecutionChangedEventArgs>( Rapid_ExecutionChanged );
					_evt.Close();
				}
			}
			if ( !signaled )
			{
				throw( new TimeoutException() );
			}
			return result;
		}
        
		/// <summary>
		/// Saves the program running in the task to the specified file.
		/// </summary>
		/// <param name="filePath">The path/name of the file to save the task program to. 
		/// Note that the task name must be defined in the <b>current directory</b> when
		/// calling this method.</param>
		public void SaveProgramToFile( string filePath )
		{
			Argument.CheckString( filePath, "filePath", "BadPath" );
			using ( CurrentContext )
			{
				_task.SaveProgram( filePath );
			}
		}

		/// <summary>
		/// Searches the task for rapid symbols of the specified data type and which meet the 
		/// specified search properties.
		/// </summary>
		/// <remarks>
		/// The search properties must have the <see cref="RapidSymbolSearchProperties.Types"/> 
		/// set.
		/// </remarks>
		/// <param name="searchProperties">Specifies the search properties to use for the 
		/// search, i.e. whether to search global and/or local symbols, etc. The method 
		/// <see cref="RapidSymbolSearchProperties.CreateDefault()"/> can be used to create a new 
		/// search properties object with default values already set.</param>
		/// <param name="dataType">The data type of the symbols to search for; can be a partial 
		/// Rapid type name.</param>
		/// <param name="searchExpression">The search expression to use to filter out 
		/// symbols. Only the <b>name</b> of the symbol is compared when searching. An empty 
		/// string can be used to match any symbol name.</param>
		/// <returns>An array of <see cref="RapidSymbol">RapidSymbol</see> objects that met the 
		/// specified search criteria, or an empty array if no symbols were found.</returns>
		public RapidSymbol[] SearchRapidSymbol( RapidSymbolSearchProperties searchProperties,
			string dataType, string searchExpression )
		{
            Argument.CheckString(dataType, "dataType", ArgumentStringChecks.Null);
			Argument.CheckString( searchExpression, "searchExpression", ArgumentStringChecks.Null );
			// None is refused because it gives no way to search.
			if ( searchProperties.SearchMethod == SymbolSearchMethod.None )
			{
				throw new ArgumentException( Properties.Resources.InvalidSearchMethod, "searchProperties" );
			}
			using ( CurrentContext )
			{
				return InternalController.Rapid.SearchSymbols( _task, searchProperties, dataType, searchExpression );
			}
		}

		/// <summary>
		///	Searches the task for rapid symbols by using the specified search properties.
		/// </summary>
		/// <remarks>
		/// The search properties must have the <see cref="RapidSymbolSearchProperties.Types"/> 
		/// set; otherwise an exception is thrown.
		/// </remarks>
		/// <param name="searchProperties">Specifies the search properties to use for the 
		/// search, i.e. whether to search global and/or local symbols, etc. The method 
		/// <see cref="RapidSymbolSearchProperties.CreateDefault()"/> can be used to create a new 
		/// search properties object with default values already set.</param>
		/// <param name="searchExpression">The search expression to use to filter out 
		/// symbols. Only the <b>name</b> of the symbol is compared when searching. An empty 
		/// string can be used to match any symbol name.</param>
		/// <returns>An array of <see cref="RapidSymbol">RapidSymbol</see> objects that met the 
		/// specified search criteria, or an empty array if no symbols were found.</returns>
		public RapidSymbol[] SearchRapidSymbol( RapidSymbolSearchProperties searchProperties,
			string searchExpression )
		{
			// An empty data type matches symbols of any type.
			return SearchRapidSymbol( searchProperties, string.Empty, searchExpression );
		}

		/// <summary>
		///	Searches the task for rapid symbols of the specified data type and which meet the 
		/// specified search criterias.
		/// </summary>
		/// <remarks>
		/// The search properties must have the <see cref="RapidSymbolSearchProperties.Types"/> 
		/// set; otherwise an exception is thrown.
		/// </remarks>
		/// <param name="searchProperties">Specifies the search properties to use for the 
		/// search, i.e. whether to search global and/or local symbols, etc. The method 
		/// <see cref="RapidSymbolSearchProperties.CreateDefault()"/> can be used to create a new 
		/// search properties object with default values already set.</param>
		/// <param name="type">The data type of the symbols to search for.</param>
		/// <param name="searchExpression">The search expression to use to filter out 
		/// symbols. Only the <b>name</b> of the symbol is compared when searching. An empty 
		/// string can be used to match any symbol name.</param>
		/// <returns>An array of <see cref="RapidSymbol">RapidSymbol</see> objects that met the 
		/// specified search criteria, or an empty array if no symbols were found.</returns>
		public RapidSymbol[] SearchRapidSymbol( RapidSymbolSearchProperties searchProperties,
			RapidDataType type, string searchExpression )
		{
			return SearchRapidSymbol( searchProperties, type.Name, searchExpression );
		}

		/// <summary>
		///	Searches the task for rapid symbols of the specified data type and which meet the 
		///	specified search criterias.
		/// </summary>
		/// <remarks>
		/// The search properties must have the <see cref="RapidSymbolSearchProperties.Types"/> 
		/// set; otherwise an exception is thrown.
		/// </remarks>
		/// <param name="searchProperties">Specifies the search properties to use for the 
		/// search, i.e. whether to search global and/or local symbols, etc. The method 
		/// <see cref="RapidSymbolSearchProperties.CreateDefault()"/> can be used to create a new 
		/// search properties object with default values already set.</param>
		/// <param name="type">The data type of the symbols to search for.</param>
		/// <returns>An array of <see cref="RapidSymbol">RapidSymbol</see> objects that met the 
		/// specified search criteria, or an empty array if no symbols were found.</returns>
		public RapidSymbol[] SearchRapidSymbol( RapidSymbolSearchProperties searchProperties,
			RapidDataType type )
		{
			return SearchRapidSymbol( searchProperties, type, string.Empty );
		}

		/// <summary>
		///	Searches the task for rapid symbols meeting the specified search criterias.
		/// </summary>
		/// <remarks>
		/// The search properties must have the <see cref="RapidSymbolSearchProperties.Types"/> 
		/// set; otherwise an exception is thrown.
		/// </remarks>
		/// <param name="searchProperties">Specifies the search properties to use for the 
		/// search, i.e. whether to search global and/or local symbols, etc. The method 
		/// <see cref="RapidSymbolSearchProperties.CreateDefault()"/> can be used to create a new 
		/// search properties object with default values already set.</param>
		/// <returns>An array of <see cref="RapidSymbol">RapidSymbol</see> objects that met the 
		/// specified search criteria, or an empty array if no symbols were found.</returns>
		public RapidSymbol[] SearchRapidSymbol( RapidSymbolSearchProperties searchProperties )
		{
			return SearchRapidSymbol( searchProperties, string.Empty, string.Empty );
		}

		/// <summary>
		/// Starts the task with default parameters:
		/// <list type="bullet">
		/// <item><term>RegainMode</term><description>Clear</description></item>
		/// <item><term>ExecutionMode</term><description>Continuous</description></item>
		/// <item><term>ExecutionCycle</term><description>AsIs</description></item>
		/// <item><term>StartCheck</term><description>None</description></item>
		/// </list>
		/// </summary>
		public StartResult Start()
		{
			return Start( RegainMode.Clear, 
				ExecutionMode.Continuous, ExecutionCycle.AsIs,
				StartCheck.None, false );
		}

		/// <summary>
		/// Starts the task with default parameters:
		/// <list type="bullet">
		/// <item><term>RegainMode</term><description>Clear</description></item>
		/// <item><term>ExecutionMode</term><description>Continuous</description></item>
		/// <item><term>ExecutionCycle</term><description>AsIs</description></item>
		/// <item><term>StartCheck</term><description>None</description></item>
		/// </list>
		/// </summary>
		/// <param name="throwOnError">Specifies what to do if the operation fails. 
		/// Set to <see langword="true"/> to make the method throw an exception, otherwise
		/// <see cref="StartResult.Error"/> will be returned as result.</param>
		/// <exception cref="TimeoutException">If the task is starting locally and it hasn't got
		/// a local rapid execution require token.</exception>
		/// <exception cref="AccessRulesException">If starting locally and loacal mastership
		/// has not been granted; or if starting remotely but remote mastership has been
		/// denied.</exception>
		public StartResult Start( bool throwOnError )
		{
			return Start( RegainMode.Clear, 
				ExecutionMode.Continuous, ExecutionCycle.AsIs,
				StartCheck.None, throwOnError );
		}

		/// <summary>
		/// Starts the task.
		/// </summary>
		/// <param name="regain">Specifies the mode for regaining the path motion</param>
		/// <param name="execution">Specifies the execution mode</param>
		/// <returns>A value of <see cref="StartResult"/></returns>
		/// <exception cref="ArgumentOutOfRangeException">If any of the parameters contains
		/// an illegal value.</exception>
		/// <exception cref="AccessRulesException">If local mastership is required and
		/// has not been granted.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public StartResult Start( RegainMode regain, ExecutionMode execution )
		{
			return Start( regain, execution, ExecutionCycle.AsIs,
				StartCheck.None, false );
		}

		/// <summary>
		/// Starts the task.
		/// </summary>
		/// <param name="regain">Specifies the mode for regaining the path motion</param>
		/// <param name="execution">Specifies the execution mode</param>
		/// <param name="cycle">Specifies the execution cycle</param>
		/// <returns>A value of <see cref="StartResult"/></returns>
		/// <exception cref="ArgumentOutOfRangeException">If any of the parameters contains
		/// an illegal value.</exception>
		/// <exception cref="AccessRulesException">If local mastership is required and has not
		/// been granted.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public StartResult Start( RegainMode regain, ExecutionMode execution, 
			ExecutionCycle cycle )
		{
			return Start( regain, execution, cycle, StartCheck.None, false );
		}

		/// <summary>
		/// Starts the task.
		/// </summary>
		/// <param name="regain">Specifies the mode for regaining the path motion</param>
		/// <param name="execution">Specifies the execution mode</param>
		/// <param name="cycle">Specifies the execution cycle</param>
		/// <param name="check">Specifies the mode of the start check</param>
		/// <returns>A value of <see cref="StartResult"/></returns>
		/// <exception cref="ArgumentOutOfRangeException">If any of the parameters contains
		/// an illegal value.</exception>
		/// <exception cref="AccessRulesException">If local mastership is required and
		/// has not been granted.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public StartResult Start( RegainMode regain, ExecutionMode execution, 
			ExecutionCycle cycle, StartCheck check )
		{
			return Start( regain, execution, cycle, check, false );
		}

		/// <summary>
		/// Starts the task.
		/// </summary>
		/// <param name="regain">Specifies the mode for regaining the path motion.</param>
		/// <param name="execution">Specifies the execution mode.</param>
		/// <param name="cycle">Specifies the execution cycle.</param>
		/// <param name="check">Specifies the mode of the start check.</param>
		/// <param name="throwOnError">Specifies what to do if the operation fails. 
		/// Set to <see langword="true"/> to make the method throw an exception, otherwise
		/// <see cref="StartResult.Error"/> will be returned as result.</param>
		/// <returns>A value of <see cref="StartResult"/>.</returns>
		/// <exception cref="ArgumentOutOfRangeException">If any of the parameters contains
		/// an illegal value.</exception>
		/// <exception cref="AccessRulesException">If local mastership is required and
		/// has not been granted; or if the task can't start remotely due to controller settings.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public StartResult Start( RegainMode regain, ExecutionMode execution, 
			ExecutionCycle cycle, StartCheck check, bool throwOnError )
		{
			// Verify input parameters
			string argument = null;
			// Each range check relies on the enum declaring its values in this order with these
			// members as the lowest and highest.
			if ( ( regain < RegainMode.Continue ) || ( regain > RegainMode.Clear ) )
			{
				argument = "regain";
			}
			else if ( ( execution < ExecutionMode.Continuous ) || ( execution > ExecutionMode.StepMotion ) )
			{
				argument = "execution";
			}
			else if ( ( cycle < ExecutionCycle.Forever ) || ( cycle > ExecutionCycle.Undefined ) )
			{
				argument = "cycle";
			}
			else if ( ( check < StartCheck.None ) || ( check > StartCheck.CallChain ) )
			{
				argument = "check";
			}
			// Only the first invalid argument is reported.
			if ( argument != null )
			{
				if ( throwOnError )
				{
					throw( new ArgumentOutOfRangeException( argument ) );
				}
				return StartResult.Error;
			}

			try
			{
				// Controllers at version 5.60 or later refuse per-task starts; the exception goes
				// through the catch below, so callers without throwOnError get Error.
				if ( _controller.RobotWareVersion >= new Version(5,60))
				{
					throw new NotSupportedException( 
						"Starting individual tasks is no longer supported from RobotWare 5.60");
				}

				using( CurrentContext )
				{
					return _task.Start( regain, execution, cycle, check, throwOnError );
				}
			}
			catch
			{
				// Rethrow or just return depending on parameters
				if ( throwOnError )
				{
					throw;
				}
			}
			return StartResult.Error;
		}

		/// <summary>
		/// Stops the task.
		/// </summary>
		/// <exception cref="AccessRulesException">If local mastership is required and
		/// has not been granted.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public void Stop()
		{
			Stop( StopMode.Cycle );
		}

		/// <summary>
		/// Stops the task with the speciefied stop mode.
		/// </summary>
		/// <exception cref="AccessRulesException">If local mastership is required and
		/// has not been granted.</exception>
		/// <exception cref="ControllerAPI.LocalTokenException">If local mastership is required and a RAPID
		/// token for local execution is missing, no exception is thrown if regain request
		/// is stored or path remains.</exception>
		public void Stop( StopMode mode )
		{
			// Modes outside the Instruction..Program range are rejected before any controller
			// call.
			if ( ( mode < StopMode.Instruction ) || ( mode > StopMode.Immediate ) )
			{
				throw new ArgumentOutOfRangeException( "mode" );
			}

			using ( CurrentContext )
			{
				_task.Stop( mode );
			}
		}

		/// <summary>
		/// Resets the task's program pointer to the first line of the first executable
		/// routine in the main module.
		/// </summary>
		public void ResetProgramPointer()
		{
			using ( CurrentContext )
			{
				_task.ResetProgramPointer();
			}
		}

		/// <summary>
		/// Unloads the program in the task.
		/// </summary>
		/// <remarks>Use <see cref="DeleteProgram()"/> instead of this method. This method is kept
		/// only for backwards compatibility.</remarks>
        [Obsolete("Use DeleteProgram()")]
		public void UnloadProgram()
		{
			using ( CurrentContext )
			{
				_task.UnloadProgram();
			}
		}

		/// <summary>
		/// Sets the program pointer to the specified module and routine.
		/// Does not force program execution state change.
		/// </summary>
		/// <param name="module">the module to use.</param>
		/// <param name="routine">the routine to use.</param>
		/// <exception cref="ControllerOperationFailedException">
		/// If task execution state is running.
		/// </exception>
		public void SetProgramPointer( string module, string routine )
		{
			using ( CurrentContext )
			{
				// Builds a URL like "/RAPID/T_ROB1/MainModule/main" from the task, module and
				// routine names; the names are not checked or escaped.
				string url = "/RAPID/" + this._task.Name + "/" + module + "/" + routine;
				this._task.SetPCPToRoutineByUrl( url );
			}
		}

		/// <summary>
		/// Sets the program pointer to the program position.
		/// Does not force program execution state change.
		/// </summary>
		/// <param name="pos">The program position to set the program pointer to.</param>
		/// <exception cref="ControllerOperationFailedException">
		/// If task execution state is running or if the position is out of bounds.
		/// </exception>
		public void SetProgramPointer( ProgramPosition pos )
		{
			using ( CurrentContext )
			{
				this._task.SetPCPToPosition( this._task.Name, pos.Module, pos );
			}
		}
		
		/// <summary>
		/// Sets the program pointer to the specified module and row.
		/// Does not force program execution state change.
		/// </summary>
		/// <param name="module">the module to use.</param>
		/// <param name="row">the row to use.</param>
		/// <exception cref="ControllerOperationFailedException">
		/// If task execution state is running.
		/// </exception>
		public void SetProgramPointer( string module, int row )
		{
			using ( CurrentContext )
			{
				this._task.SetPCPToPosition( this._task.Name, module, row );
			}
		}
		
		/// <summary>
		/// Synchronous delivery of a CheckProgram command.
		/// </summary>
		/// <returns>The result of the check program execution: if no problems were found, Errors 
		/// will be empty; otherwise Errors will include a list of semantic errors.</returns>
		/// <remarks>Only checks the task program. This operation does not modify the task execution state.</remarks>
		public CheckProgramResult CheckProgram()
		{
			using ( CurrentContext )
			{
				return _task.CheckProgram();
			}
		}

		/// <summary>
		///	Gets a robottarget with the current taskbase, specified tool and workobject data in a schedule task. 
		/// </summary>
		/// <param name="tool">the name of the tool (tooldata).</param>
		/// <param name="workobject">the name of the work object (wobjdata).</param>
		/// <returns>a robottarget.</returns>
		/// <exception cref="ArgumentException">If any of the arguments are null.</exception>
		/// <exception cref="ControllerOperationFailedException">If the task is not scheduling motion.</exception>
		public RobTarget GetRobTarget( string tool, string workobject )
		{
			// Only null is rejected; empty strings are passed on to the controller.
			if (tool == null || workobject == null)
			{
				throw new ArgumentException("Tool and work object must be set");
			}

			// Runs outside CurrentContext, unlike the other calls to the task.
			return _task.GetRobTarget(tool, workobject);
		}

		/// <summary>
		///	Gets a robottarget with the current taskbase, tooldata and wobj0 (world) in a schedule task. 
		/// </summary>
		/// <returns>a robottarget.</returns>
		/// <exception cref="ArgumentException">If any of the arguments are null.</exception>
		/// <exception cref="ControllerOperationFailedException">If the task is not scheduling motion.</exception>
		public RobTarget GetRobTarget()
		{
			// Nulls select the current tool and world work object, as the summary says.
			return _task.GetRobTarget(null, null);
		}

		/// <summary>
		///	Gets a jointtarget with the current robot position in a schedule task. 
		/// </summary>
		/// <returns>a jointtarget.</returns>
		/// <exception cref="ControllerOperationFailedException">If the task is not scheduling motion.</exception>
		public JointTarget GetJointTarget()
		{
			return _task.GetJointTarget();
		}

		#endregion

		#region Private Methods
		private void Rapid_ExecutionChanged( object sender, ExecutionChangedEventArgs e )
		{
			// Only StopEventRoutineReady wakes the waiting load or delete call; every other
			// execution event is ignored.
			if ( e.ExecutionEvent == ExecutionEventInfo.StopEventRoutineReady )
			{
				// Raised on the event server's thread; _evt holds whichever wait is current under
				// _lock.
				_evt.Set();
			}
		}

        /// <summary>
        /// Creates modules from the specified internal modules. Modules created are wrappers
        /// that keeps a reference to the internal module.
        /// </summary>
        /// <param name="modules">Internal modules.</param>
        /// <returns>The created modules.</returns>
        private Module[] CreateModules(RapidModuleInternal[] modules)
        {
            Module[] mods = new Module[ modules.Length ];
            
            for ( int i = 0; i < modules.Length; i++ )
            {
                mods[ i ] = new Module( this.Controller, modules[ i ] );
            }
            return mods;
        }
		#endregion
	}
	
	/// <summary>
	/// Contains the result of a SemanticCheck.
	/// </summary>
	public class CheckProgramResult
	{
		internal CheckProgramResult(System.Collections.Generic.IList<ProgramError> errors)
		{
			// Wraps the caller's list without copying it, so later changes to that list show
			// through Errors.
			this.Errors = new System.Collections.ObjectModel.ReadOnlyCollection<ProgramError>(errors);
		}

		/// <summary>
		/// A list of the errors that has occurred during the SemanticCheck. If the list is empty then no errors have occurred.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<ProgramError> Errors { get; }
	}

	/// <summary>
	/// Contains information about a semantic error that has occurred after a SemanticCheck has been executed.
	/// </summary>
	public class ProgramError
	{
		/// <summary>
		/// The name of the task.
		/// </summary>
		public string TaskName { get; internal set; }
				
		/// <summary>
		/// The name of the module.
		/// </summary>
		public string ModuleName { get; internal set; }
				
		/// <summary>
		/// The line number.
		/// </summary>
		public int Line { get; internal set; }
				
		/// <summary>
		/// The column number.
		/// </summary>
		public int Column { get; internal set; }
		
	}	
}
