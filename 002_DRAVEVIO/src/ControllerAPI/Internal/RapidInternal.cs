/*
 * Controller-bound front end to RAPID program execution. It reads and sets execution status and
 * cycles, starts and stops programs, resolves symbols by task/module/routine path, and tracks task
 * selection. Task objects are built from names read through the DAL and reused while the name set
 * is unchanged; that cache is dropped on disconnect. Init must run before GetTaskEnabledChanged,
 * since Init takes the snapshot that method compares against.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Controllers.Messaging;
using DRAVEVIO.Robotics.Controllers.Discovery;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using DRAVEVIO.Robotics.Controllers.IOSystemDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using RapidDomain = DRAVEVIO.Robotics.Controllers.RapidDomain;


namespace DRAVEVIO.Robotics.Controllers.Internal
{
	


	

	

	

	

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidInternal : ControllerBoundObject, IUrlBoundObject
	{
		#region Private Field
		const string TraceCategory = "Rapid";
		RapidDomain.RapidDataFactory dataFactory; // Factory for creating rapiddata objects
		Url _url;
		/// <summary>
		/// Last task array built by GetTasks, reused by GetCheckedCache while the task names match
		/// and cleared on disconnect.
		/// </summary>
		RapidTaskInternal[] _cache;
		/// <summary>
		/// Snapshot of task selection states, replaced each time GetTaskEnabledChanged finds a
		/// difference.
		/// </summary>
		List<TaskPanelItem> _liTaskPanelItemInitialState;
		UIInstructionInternal _UIInstruction;
		#endregion
		#region Constructors
		public RapidInternal(ControllerInternal controller)
			: base(controller)
		{
			// The RAPID URL is the controller URL with "/RAPID" appended, and it is the base for
			// every task URL.
			this._url = Url.Append(controller.Url, "/RAPID");
			dataFactory = new RapidDomain.RapidDataFactory(this);
		}
		#endregion
		#region Overriten
		public override void Init()
		{
			// UIInstruction is created here since it associates with controller instead
			// of rapid, but rapid object is created only once in controller constructor.
			base.Init();
			_UIInstruction = new UIInstructionInternal(ControllerInternal);

			try
			{
				_liTaskPanelItemInitialState = ControllerInternal.RapidAdapter.GetTaskSelectionState();
			}
			catch
			{
				// A failed query leaves an empty snapshot; with nothing to compare,
				// GetTaskEnabledChanged then returns a default item until Init runs again.
				_liTaskPanelItemInitialState = new List<TaskPanelItem>();
			}
		}
		#endregion Overriten

        #region PUBLIC METHODS AND PROPERTIES
        public RapidDomain.ExecutionStatus ExecutionStatus
        {
            get
            {
                // The adapter's raw status is cast directly to the ExecutionStatus enum, with no
                // range check.
                return (RapidDomain.ExecutionStatus)(RapidAdapter.GetExecutionStatus());
            }
        }

        public RapidDomain.RapidDataFactory DataFactory
        {
            get
            {
                return dataFactory;
            }
        }

		public Adapters.RapidAdapter RapidAdapter
		{
			get
			{
				return ControllerInternal.RapidAdapter;
			}
		}

		public UIInstructionInternal UIInstructionInternal
		{
			get
			{
				return _UIInstruction;
			}
		}

        public int RemainingCycles
        {
            get
            {
                return RapidAdapter.GetExecutionCycle();
            }
            set
            {
                // Accepts 0 to 32767 or -1 and passes them on; -3 returns without any call, and
                // anything else, such as 40000 or -2, throws.
                if ((value < 0 || value > 32767) && value != -1)
                {
                    if (value != -3)
                    {
                        throw (new ArgumentOutOfRangeException());
                    }
                    return;
                }
                RapidAdapter.SetExecutionCycle(value);
            }
        }

		public Url Url
		{
			get
			{
				return _url;
			}
		}

		public RapidSymbol GetSymbol(string[] path, SymbolTypes types)
		{
			// Find input Url
			IRapidSymbolSource source = GetSourceFromPath(path, true);
			RapidSymbolSearcher searcher = new RapidSymbolSearcher(source);

			// Only the last path element is the symbol name, matched exactly; the elements before
			// it select the task, module or routine that is searched.
			string lastSymbol = path[path.Length - 1];
			string expression = RegularExpression.MatchExact(lastSymbol);
			if (CapiConfig.TraceSwitch.TraceVerbose)
			{
				Trace.WriteLine(expression, RapidInternal.TraceCategory);
			}
			List<RapidSymbolData> datas = searcher.Search(types, expression);
			if (datas.Count == 0)
			{
				throw new RapidSymbolNotFoundException("Unable to find symbol", lastSymbol);
			}
			// When several symbols match, the first one returned by the searcher is used.
			return new RapidSymbol(datas[0], this);
		}

        public RapidDomain.RapidSymbol GetSymbolProperties(Url rapidUrl)
        {
            return new RapidDomain.RapidSymbol(
                ControllerInternal.RapidAdapter.GetSymbol(rapidUrl),
                this);
        }

        public bool Motion(string tskname)
        {
            // Each call asks the controller for the current task list; the first entry whose name
            // equals tskname decides the answer.
            List<TaskPanelItem> taskPanelItems = RapidAdapter.GetTaskSelectionState();

            foreach (TaskPanelItem taskPanelItem in taskPanelItems)
            {
                if (taskPanelItem.TskName == tskname)
                    return taskPanelItem.MotionTsk;
            }
            // exception in case the task was not found
            throw new ArgumentException(tskname);
        }

        public bool GetTaskSelectionState(string tskname)
        {
            List<TaskPanelItem> taskPanelItems = RapidAdapter.GetTaskSelectionState();

            foreach (TaskPanelItem taskPanelItem in taskPanelItems)
            {
                if (taskPanelItem.TskName == tskname)
                    return taskPanelItem.state == TaskSelectionState.On;
            }
            // exception in case the task was not found
            throw new ArgumentException(tskname);
        }

        public void SetTaskSelectionState(string tskname, bool state)
        {
            // true maps to TaskSelectionState.On and false to Off; the snapshot used by
            // GetTaskEnabledChanged is not updated here.
            RapidAdapter.SetTaskSelectionState(tskname, state == true ? TaskSelectionState.On : TaskSelectionState.Off);
        }

        public TaskPanelItem GetTaskEnabledChanged()
        {
            // Finds the first task, in snapshot order, whose state differs from the snapshot, then
            // stores the whole current list as the new snapshot so the same change is not reported
            // twice.
            List<TaskPanelItem> liTaskPanelItemCurrentState = RapidAdapter.GetTaskSelectionState();
            // changing the enabled states of all the tasks at the same time is not supported,
            // that's why we may loop like this
            for (int index1 = 0; index1 < _liTaskPanelItemInitialState.Count; index1++)
            {
                for (int index2 = 0; index2 < liTaskPanelItemCurrentState.Count; index2++)
                {
                    // The snapshot is indexed by index1, which stays within the snapshot's own
                    // count.
                    if (liTaskPanelItemCurrentState[index2].TskName == _liTaskPanelItemInitialState[index1].TskName
                        && liTaskPanelItemCurrentState[index2].state != _liTaskPanelItemInitialState[index1].state)
                    {
                        _liTaskPanelItemInitialState = liTaskPanelItemCurrentState;
                        return liTaskPanelItemCurrentState[index2];
                    }
                }
            }
            // return default TaskPanelItem
            return new TaskPanelItem();
        }

        public RapidDomain.RapidDataType GetDataType(string[] path)
        {
            // Searches only for data symbols, then looks up the type block that the found symbol
            // refers to.
            return (GetDataType(GetSymbol(path,SymbolTypes.Data)));
        }

        public RapidDomain.RapidDataType GetDataType(RapidDomain.RapidSymbol symbol)
        {
            // Only data symbols are resolved; any other kind throws ArgumentException.
            if (RapidDomain.RapidSymbol.IsData(symbol) == true)
            {
                return GetDataType(symbol.TypeBlockUrl);
            }
            throw new ArgumentException(DRAVEVIO.Robotics.Controllers.Properties.Resources.CantGetTypeForType);
        }

        public RapidDomain.RapidDataType GetDataType(BlockUrl type)
        {
            return new RapidDomain.RapidDataType(
                new RapidDomain.RapidSymbol(ControllerInternal.RapidAdapter.GetSymbol(type),
                this));
        }

        public RapidDomain.RapidSymbol[] SearchSymbols(IRapidSymbolSource source,
            DRAVEVIO.Robotics.Controllers.RapidDomain.RapidSymbolSearchProperties props,
            string type, string expression)
        {
            RapidSymbolSearcher searcher = new RapidSymbolSearcher(
                new RapidSymbolSearchPropertiesAlgorithm(props, type),
                source);
            // Results come back in the reverse of the searcher's list order; see
            // CreateSymbolArray.
            return CreateSymbolArray(searcher.Search(props.Types, expression));
        }

        public RapidTaskInternal GetTask(string name)
        {
            // Linear match on exact name against the possibly cached task array;
            // RapidTaskNotFoundException is thrown when none matches.
            foreach (RapidTaskInternal task in GetTasks())
            {
                if (task.Name == name)
                {
                    return task;
                }
            }
            throw new RapidTaskNotFoundException(name);
        }

        public RapidTaskInternal[] GetTasks()
        {
            List<string> taskNames = null;
            // The DAL object is disposed right after the names are read, so the task objects below
            // are built without it.
            using (DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid dalRapid =
                new DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid(this.ControllerInternal))
            {
                taskNames = dalRapid.GetTasks();
            }
            // Reuses the earlier task objects when the name set is unchanged, so repeated calls
            // return the same instances.
            RapidTaskInternal[] tasks = GetCheckedCache(taskNames);
            if (tasks == null)
            {
                tasks = new RapidTaskInternal[taskNames.Count];
                for (int i = 0; i < taskNames.Count; i++)
                {
                    Url taskUrl = Url.Append(Url, taskNames[i], true);
                    tasks[i] = new RapidTaskInternal(ControllerInternal, taskUrl);
                    SetCache(tasks);
                }
            }
            return tasks;
        }
        #endregion PUBLIC METHODS AND PROPERTIES


		//---------------------------EVENTS---------------------------------//
		#region Events

		public event EventHandler<RapidDomain.ExecutionStatusChangedEventArgs> ExecutionStatusChanged
		{
			add
			{
                // Subscription is delegated to the controller's event server, passing this object
                // along with the handler.
                ControllerInternal.EventServer.SubscribeExecutionStatusChanged(this,value);
			}
			remove
			{
                ControllerInternal.EventServer.UnsubscribeExecutionStatusChanged(value);      
      		}
		}

        public event EventHandler<TaskEnabledChangedEventArgs> TaskEnabledChanged
        {
            add
            {
                ControllerInternal.EventServer.SubscribeTaskEnabledChanged(this, value);
            }
            remove
            {
                ControllerInternal.EventServer.UnsubscribeTaskEnabledChanged(value);
            }
        }


		#endregion

		//-------------------------FUNCTIONS--------------------------------//
		#region Functions

		/// <summary>
		/// Create an array of symbols from a list of symbol data.
		/// The list is stored in reverse in OLS and must also be reversed when presented to client
		/// </summary>
		internal static RapidDomain.RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols, RapidInternal rapid)
		{
			RapidDomain.RapidSymbol[] result = new RapidDomain.RapidSymbol[symbols.Count];
			// j walks backward from the end: for symbols a, b, c the result is c, b, a.
			for (int i = 0, j = result.Length - 1; i < result.Length; i++, j--)
			{
				result[i] = new RapidDomain.RapidSymbol(symbols[j], rapid);
			}
			return result;
		}

		internal RapidDomain.RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols)
		{
			return CreateSymbolArray(symbols, this);
		}


		RapidTaskInternal[] GetCheckedCache(List<string> tasks)
		{
			bool found = false;
			// Read once into a local, so the check and the returned array are the same even if the
			// field is replaced meanwhile.
			RapidTaskInternal[] cache = _cache;
			if (cache != null)
			{
				// A match needs equal counts and every current name present in the cache; order is
				// ignored, so names B, A still match a cache built for A, B.
				if (cache.Length == tasks.Count)
				{
					for (int i = 0; i < tasks.Count; i++)
					{
						found = false;
						string taskName = tasks[i];
						for (int j = 0; j < cache.Length; j++)
						{
							if (cache[j].Name == taskName)
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							break;
						}
					}
				}
			}
			// found stays false when the cache is null, the lengths differ or the name list is
			// empty, so an empty list always rebuilds.
			if (!found)
			{
				return null;
			}
			return cache;
		}

		IRapidSymbolSource GetSourceFromPath(string[] path, bool containsLastSymbol)
		{
			IRapidSymbolSource source = null;
			// With the symbol name last, path {T, M, R, x} selects routine R in module M of task
			// T; length 1 is rejected, 2 gives the task and 3 the module. Without the symbol name,
			// every threshold shifts down by one.
			int[] limits = containsLastSymbol ? new int[] { 1, 2, 3 } : new int[] { 0, 1, 2 };
			if (path.Length == limits[0])
			{
				throw new ArgumentException("Invalid path", "path");
			}
			RapidTaskInternal task = GetTask(path[0]);
			source = task;
			RapidModuleInternal module = null;
			if (path.Length > limits[1])
			{
				module = task.GetModule(path[1]);
				source = module;
			}
			// Paths longer than the routine level still end at the routine; extra elements are not
			// used here.
			if (path.Length > limits[2])
			{
				source = module.GetRoutine(path[2]);
			}
			return source;
		}

		void SetCache(RapidTaskInternal[] cache)
		{
			_cache = cache;
		}

		/// <summary>
		/// Connection changed event
		/// </summary>
		public override void HandleConnectionChanged(bool connected)
		{
			base.HandleConnectionChanged(connected);
			if (!connected)
			{
				// Forces the next GetTasks to rebuild the task objects after a reconnect.
				_cache = null;
			}
		}

        /// <summary>
        /// Start program execution
        /// </summary>
        public RapidDomain.StartResult Start(RapidDomain.RegainMode regain, RapidDomain.ExecutionMode execution, RapidDomain.ExecutionCycle cycle, RapidDomain.StartCheck check, bool mapError,RapidDomain.TaskPanelExecutionMode taskPanelExecutionMode)
        {
            // Enum arguments are passed as ints, and the adapter returns a raw code that
            // StartResultUtility converts.
            uint errorCode=ControllerInternal.RapidAdapter.Start((int)regain,(int)execution,(int)cycle,(int)check,taskPanelExecutionMode);
            RapidDomain.StartResult result = RapidDomain.StartResultUtility.Convert(errorCode);
            if (mapError)
            {
                // With mapError set, only Error and IllegalEntryPoint become exceptions built from
                // the raw code; every other result is returned.
                if (result == RapidDomain.StartResult.Error ||
                    result == RapidDomain.StartResult.IllegalEntryPoint)
                {
                    throw ExceptionManager.Create(errorCode);
                }
            }
            return result;
        }

        /// <summary>
        /// Stop program execution 
        /// </summary>
        public void Stop(RapidDomain.StopMode mode,RapidDomain.TaskPanelExecutionMode taskPanelExecutionMode)
        {
            ControllerInternal.RapidAdapter.Stop((int)mode,taskPanelExecutionMode);
        }
		#endregion
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class RapidRoutineInternal : RapidSymbolSource
	{
		#region Private Fields
		RapidModuleInternal _module;
		#endregion
		#region Constructors
		/// <summary>
		/// The routine is bound to its module's task for symbol lookup and also keeps a reference
		/// to the module itself.
		/// </summary>
		public RapidRoutineInternal(RapidModuleInternal module, Url url) : base(module.Task, url)
		{
			this._module = module;
		}
		#endregion
		#region Public Properties
		public RapidModuleInternal Module
		{
			get
			{
				return _module;
			}
		}
		#endregion
	}


	/// <summary>
	/// Abstract base class that defines the interface that all symbol search algoritms should 
	/// implement. A search algorithm handles the searching in symbol hierarchies i.e. all symbol
	/// in a task or a specific routine
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class RapidSymbolSearchAlgorithm : UrlBoundObject
	{
		#region Public Methods


		/// <summary>
		/// Implementations return the symbol data found in source for the given types and
		/// expression.
		/// </summary>
		public abstract List<RapidSymbolData> Search(SymbolTypes types, IRapidSymbolSource source, string expression);
		#endregion
	}

}
