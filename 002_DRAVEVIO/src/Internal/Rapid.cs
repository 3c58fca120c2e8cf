/*
 * Gives access to the controller's RAPID domain, rooted at the controller URL plus /RAPID. It
 * covers execution status and cycles, start and stop, task lookup and selection, symbol and data
 * type lookup, and events. Most calls go to the cached Rapid adapter; task names come from a
 * short-lived data-access object and become RapidTask objects that are reused while the names
 * match. Init must run before GetTaskEnabledChanged, because it takes the first selection snapshot
 * that method compares against. Events wrap each caller handler and keep its subscription cookies
 * per handler, so that remove can undo an add.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using System.Diagnostics;
using DRAVEVIO.Robotics.Controllers.EventLogDomain;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
    internal class Rapid : ControllerBoundObject, IUrlBoundObject
	{
		private const string TraceCategory = "Rapid";

        /// <summary>
        /// Last seen task selection list; set by Init and replaced by GetTaskEnabledChanged when it
        /// finds a change.
        /// </summary>
        private List<TaskPanelItem> _liTaskPanelItemInitialState;
        private RapidDataFactory _dataFactory;
		private Url _url;
		/// <summary>
		/// Task objects from the last GetTasks; dropped on disconnect.
		/// </summary>
		private RapidTask[] _cache;
		private Adapters.Rapid _rapidAdapter;
		private UIInstruction _uiInstruction;

		/// <summary>
		/// Subscription cookies per caller handler; adding the same handler twice stores two
		/// cookies.
		/// </summary>
		private Dictionary<EventHandler<ExecutionStatusChangedEventArgs>, List<UInt32>> listExecutionStatusChanged 
			             = new Dictionary<EventHandler<ExecutionStatusChangedEventArgs>, List<UInt32>>();
		private Dictionary<EventHandler<TaskEnabledChangedEventArgs>, List<UInt32>> listTaskEnabledChanged 
			             = new Dictionary<EventHandler<TaskEnabledChangedEventArgs>, List<UInt32>>();

		public Rapid(ControllerInternal controller)
			: base(controller)
		{
			_url = Url.Append(controller.Url, "/RAPID");
			_dataFactory = new RapidDataFactory(this);
			_rapidAdapter = Controller.AdapterCache.Rapid;
			_uiInstruction = new UIInstruction(controller);
		}
        
		/// <summary>
		/// Reads the initial selection while logged on as the default user; any failure leaves an
		/// empty snapshot, against which GetTaskEnabledChanged finds no change.
		/// </summary>
		public override void Init()
		{
			base.Init();
			Controller.Uas.Logon(UserInfo.DefaultUser);
            try
            {
                this._liTaskPanelItemInitialState = _rapidAdapter.GetTaskSelectionState();
            }
            catch
            {
                this._liTaskPanelItemInitialState = new List<TaskPanelItem>();
            }
			Controller.Uas.Logoff();
		}

		public ExecutionStatus ExecutionStatus
		{
			get {
				return (ExecutionStatus)RapidAdapter.GetExecutionStatus();
			}
		}
        
		public RapidDataFactory DataFactory
		{
			get
			{
				return _dataFactory;
			}
		}

		public Adapters.Rapid RapidAdapter
		{
			get {
				return Controller.AdapterCache.Rapid;
			}
		}

		public UIInstruction UIInstructionInternal
		{
			get
			{
				return _uiInstruction;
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
				// Sends 0 to 32767 or -1 to the adapter; -3 is accepted and ignored; any other
				// value, such as 40000 or -2, throws.
				if (value >= 0 && value <= 32767
					|| value == -1)
				{
					RapidAdapter.SetExecutionCycle(value);
				}
				else if (value != -3)
				{					
					throw new ArgumentOutOfRangeException();
				}
			}
		}


		public Url Url
		{
			get { return _url; }
		}


		/// <summary>
		/// The path leads from the task to the symbol name in its last element; only the first hit
		/// of the exact-name search is returned, and no hit throws RapidSymbolNotFoundException.
		/// </summary>
		public RapidSymbol GetSymbol(string[] path, SymbolTypes types)
		{
			IRapidSymbolSource source = GetSourceFromPath(path, true);
            RapidSymbolSearcher searcher = new RapidSymbolSearcher(source);
			string symbolName = path[path.Length - 1];
			string expr = (string)RegularExpression.MatchExact(symbolName);

			if (CapiConfig.TraceSwitch.TraceVerbose)
				Trace.WriteLine(expr, TraceCategory);

			List<RapidSymbolData> symbols = searcher.Search(types, expr);

			if (symbols.Count == 0)
				throw new RapidSymbolNotFoundException("Unable to find symbol", symbolName);

			return new RapidSymbol(symbols[0], this);
		}

		public RapidSymbol GetSymbolProperties(Url rapidUrl)
		{
			RapidSymbolData data = this._rapidAdapter.GetSymbol(rapidUrl);
			return new RapidSymbol(data, this);
		}

        /// <summary>
        /// Reads the live selection list on each call; an unknown task name throws
        /// ArgumentException.
        /// </summary>
        public bool Motion(string tskname)
		{
            List<TaskPanelItem> futs = this.RapidAdapter.GetTaskSelectionState();
			foreach (TaskPanelItem dut in futs)
			{
                if (dut.TskName == tskname)
				{
					return dut.MotionTsk;
				}
			}
			throw new ArgumentException(tskname);
		}

		public bool GetTaskSelectionState(string tskname)
		{
            List<TaskPanelItem> futs = this.RapidAdapter.GetTaskSelectionState();
			foreach (TaskPanelItem dut in futs)
			{
                if (dut.TskName == tskname)
				{
                    return dut.state == TaskSelectionState.Selected;
				}
			}
			throw new ArgumentException(tskname);
		}

        public void SetTaskSelectionState(string tskname, bool state)
		{
            this.RapidAdapter.SetTaskSelectionState(tskname, state ? TaskSelectionState.Selected : TaskSelectionState.NotSelected);
		}

        /// <summary>
        /// Compares the live list with the snapshot by task name. For the first task whose state
        /// differs, the live list becomes the new snapshot and that item is returned. With no
        /// difference, a new default TaskPanelItem is returned and the snapshot is kept.
        /// </summary>
        public TaskPanelItem GetTaskEnabledChanged()
		{
            List<TaskPanelItem> futs = this.RapidAdapter.GetTaskSelectionState();
            for (int n = 0; n < _liTaskPanelItemInitialState.Count; n++)
			{
                for (int j = 0; j < futs.Count; j++)
				{
                    if (futs[j].TskName == _liTaskPanelItemInitialState[n].TskName && futs[j].state != _liTaskPanelItemInitialState[n].state)
					{
                        this._liTaskPanelItemInitialState = futs;
                        return futs[j];
                    }
				}
			}
            return new TaskPanelItem();
		}

		public RapidDataType GetDataType(string[] path)
		{
			return GetDataType(GetSymbol(path, SymbolTypes.Data));
		}

		/// <summary>
		/// Non-data symbols throw ArgumentException.
		/// </summary>
		public RapidDataType GetDataType(RapidSymbol symbol)
		{
			if (RapidSymbol.IsData(symbol))
				return GetDataType(symbol.TypeBlockUrl);
			throw new ArgumentException(DRAVEVIO.Robotics.Controllers.Properties.Resources.CantGetTypeForType);
		}

        /// <summary>
        /// Looks up the type's own symbol through the adapter and wraps it as a data type.
        /// </summary>
        public RapidDataType GetDataType(BlockUrl type)
		{
			return new RapidDataType(new RapidSymbol(Controller.AdapterCache.Rapid.GetSymbol(type), this));            
        }

		public RapidSymbol[] SearchSymbols(IRapidSymbolSource source, RapidSymbolSearchProperties props, string type, string expression)
		{
			// The properties algorithm replaces the default name search for this call.
			RapidSymbolSearcher searcher = new RapidSymbolSearcher(new RapidSymbolSearchPropertiesAlgorithm(props, type), source);
			return CreateSymbolArray(searcher.Search(props.Types, expression));
		}

		public RapidTask GetTask(string name)
		{
			foreach (RapidTask task in GetTasks())
				if (task.Name == name) return task;
			throw new RapidTaskNotFoundException(name);
		}

		/// <summary>
		/// Asks the controller for the current task names on every call; cached RapidTask objects
		/// are reused only when GetCheckedCache finds the same count and every name among them.
		/// </summary>
		public RapidTask[] GetTasks()
		{
			List<string> tasks = null;
			using(DAL.Rapid rapid = new DAL.Rapid(Controller))
			{
				tasks = rapid.GetTasks();
			}

			RapidTask[] cacheTasks = GetCheckedCache(tasks);
			if (cacheTasks == null)
			{
				cacheTasks = new RapidTask[tasks.Count];
				for(int n = 0; n < tasks.Count; n++)
				{
					Url taskUrl = Url.Append(Url, tasks[n], true);
					cacheTasks[n] = new RapidTask(Controller, taskUrl);
					SetCache(cacheTasks);
				}
			}

			return cacheTasks;				
		}

		public override void HandleConnectionChanged(bool connected)
		{
			base.HandleConnectionChanged(connected);
			// Dropping the cache makes the next GetTasks build fresh task objects after
			// reconnecting.
			if (!connected) _cache = null;
		}

		public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check, bool mapError, TaskPanelExecutionMode taskPanelExecutionMode)
		{
			uint result = _rapidAdapter.Start((int)regain, (int)execution, (int)cycle, (int)check, taskPanelExecutionMode);			
			StartResult startResult = StartResultUtility.Convert(result);
			// When mapping is requested, only Error and IllegalEntryPoint become exceptions; all
			// other results are returned as values.
			if (mapError)
			{
				if (startResult == StartResult.Error
					|| startResult == StartResult.IllegalEntryPoint)
					throw ExceptionManager.Create(result);
			}
			return startResult;
		}

		public void Stop(StopMode mode, TaskPanelExecutionMode taskPanelExecutionMode)
		{
			_rapidAdapter.Stop((int)mode, taskPanelExecutionMode);
		}
        
		public UInt32 Subscribe(Adapters.EventId eventID, object sender, EventHandler handler, bool isPriority)
		{
			return RapidAdapter.Subscribe(eventID, sender, handler, isPriority);
		}

		public ExecutionStatusChangedEventArgs UnpackExecutionStatus()
		{
			ExecutionStatusChangedEventArgs args = new ExecutionStatusChangedEventArgs();
			args.Unpack(RapidAdapter);
			return args;
		}

		public TaskEnabledChangedEventArgs UnpackTaskEnabledChanged()
		{
			TaskEnabledChangedEventArgs args = new TaskEnabledChangedEventArgs();
			args.Unpack(this, RapidAdapter);
			return args;
		}

		public ExecutionChangedEventArgs UnpackExecutionChanged()
		{
			ExecutionChangedEventArgs args = new ExecutionChangedEventArgs();
			args.Unpack(RapidAdapter);
			return args;
		}

		public void Unsubscribe(UInt32 cookie)
		{
			RapidAdapter.Unsubscribe(cookie);
		}

		public event EventHandler<ExecutionStatusChangedEventArgs> ExecutionStatusChanged
		{
			// Each add wraps the handler so that the adapter's plain EventHandler passes on
			// freshly unpacked arguments, and stores the new cookie under the caller's handler.
			add
			{
				EventHandler handler = (sender, e) =>
				{
					value(sender, UnpackExecutionStatus());
				};

				UInt32 cookie = Subscribe(Adapters.EventId.ExecutionStatusChanged, this, handler, false);

				List<UInt32> cookies = new List<UInt32>();
				listExecutionStatusChanged.TryGetValue(value, out cookies);
				if (cookies == null || cookies.Count == 0)
				{
					cookies = new List<UInt32>();
					cookies.Add(cookie);
					listExecutionStatusChanged.Add(value, cookies);
				}
				else
					listExecutionStatusChanged[value].Add(cookie);
			}

			remove
			{
				// Removes one subscription per call, oldest cookie first; a handler that was never
				// added is ignored.
				List<UInt32> cookies = new List<UInt32>();
				listExecutionStatusChanged.TryGetValue(value, out cookies);
				if (cookies == null || cookies.Count == 0)
					return;

				Unsubscribe(cookies[0]);
				if (cookies.Count > 1)
					listExecutionStatusChanged[value].Remove(cookies[0]);
				else
					listExecutionStatusChanged.Remove(value);
			}
		}


		public event EventHandler<TaskEnabledChangedEventArgs> TaskEnabledChanged
		{
			add
			{
				// Same pattern as ExecutionStatusChanged, unpacking task-enabled arguments with
				// this object as context.
				EventHandler handler = (sender, e) =>
				{
					value(sender, UnpackTaskEnabledChanged());
				};

				UInt32 cookie = Subscribe(Adapters.EventId.TaskEnabledChanged, this, handler, false);

				List<UInt32> cookies = new List<UInt32>();
				listTaskEnabledChanged.TryGetValue(value, out cookies);

				if (cookies == null || cookies.Count == 0)
				{
					cookies = new List<UInt32>();
					cookies.Add(cookie);
					listTaskEnabledChanged.Add(value, cookies);
				}
				else
					listTaskEnabledChanged[value].Add(cookie);
			}

			remove
			{
				List<UInt32> cookies = new List<UInt32>();
				listTaskEnabledChanged.TryGetValue(value, out cookies);

				if (cookies == null || cookies.Count == 0)
					return;

				Unsubscribe(cookies[0]);
				if (cookies.Count > 1)
					listTaskEnabledChanged[value].Remove(cookies[0]);
				else
					listTaskEnabledChanged.Remove(value);
			}
		}

		/// <summary>
		/// Fills the result in reverse: symbols a, b, c give c, b, a.
		/// </summary>
		internal static RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols, Rapid rapid)
		{
			RapidSymbol[] data = new RapidSymbol[symbols.Count];
			for (int n = 0, m = data.Length - 1; n < data.Length; n++, m--)
				data[n] = new RapidSymbol(symbols[m], rapid);
			return data;
		}

		internal RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols)
		{
			return CreateSymbolArray(symbols, this);
		}

		/// <summary>
		/// Returns the cache only when the counts match and every requested name is found in it, in
		/// any order; with zero tasks the flag stays false, so no cache is returned.
		/// </summary>
		private RapidTask[] GetCheckedCache(List<string> tasks)
		{
			bool equals = false;
			RapidTask[] cache = _cache;

			if (cache != null && cache.Length == tasks.Count)
			{
				for (int n = 0; n < tasks.Count; n++)
				{
					equals = false;
					string task = tasks[n];

					for (int i = 0; i < cache.Length; i++)
					{
						if (cache[i].Name == task)
						{
							equals = true;
							break;
						}
					}

					if (!equals)
						break;
				}
			}

			if (!equals) cache = null;
			return cache;
		}

		/// <summary>
		/// With containsLastSymbol set, the last element is the symbol, so lengths 2, 3 and 4
		/// select the task, its module or its routine, and length 1 throws; for example task,
		/// module, routine, symbol resolves the routine.
		/// </summary>
		private IRapidSymbolSource GetSourceFromPath(string[] path, bool containsLastSymbol)
		{
			IRapidSymbolSource source = null;
			int[] indices = containsLastSymbol ? new int[] { 1, 2, 3 } : new int[] { 0, 1, 2 };

			if (path.Length == indices[0])
				throw new ArgumentException("Invalid path", "path");

			RapidTask task = GetTask(path[0]);
			source = task;

			RapidModule module = null;
			if (path.Length > indices[1])
			{
				module = task.GetModule(path[1]);
				source = module;
			}

			if (path.Length > indices[2])
				source = module.GetRoutine(path[2]);

			return source;
		}

		private void SetCache(RapidTask[] cache)
		{
			_cache = cache;
		}
	}
}
