/*
 * Gives one entry point to a controller's RAPID domain: task lookup, symbol search, data type
 * resolution, execution control and change events, mostly forwarded to the Rapid adapter in the
 * controller's adapter cache. Init must run before GetTaskEnabledChanged, because Init takes the
 * snapshot of task selection states that the method compares against, and it logs on as the
 * default user only while reading that snapshot. Task objects are cached and reused while the
 * controller's task names stay the same, and the cache is dropped on disconnect. Symbol lookups by
 * path resolve task, module and routine in turn to choose the scope of the search. Each event
 * subscription is tracked as adapter cookies per delegate.
 */
using System;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Internal.Adapters;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Internal;
using System.Diagnostics;
using System.ComponentModel;
using DRAVEVIO.Robotics.Controllers.Properties;
using DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class Rapid : ControllerBoundObject, IUrlBoundObject
	{
		private const string TraceCategory = "Rapid";
		private EventServer _events;
		private RapidDataFactory _dataFactory;
		private Url _url;
		/// <summary>
		/// Holds the tasks from the last GetTasks call. They are reused only while the names still
		/// match, and the field is null after a disconnect.
		/// </summary>
		private RapidTask[] _cache;
		/// <summary>
		/// Adapter taken once in the constructor and used by Init, Start, Stop and
		/// GetSymbolProperties. The RapidAdapter property instead reads the adapter cache on each
		/// access.
		/// </summary>
		private Adapters.Rapid _rapidAdapter;
		private UIInstruction _uiInstruction;
        private Dictionary<EventHandler<ExecutionStatusChangedEventArgs>, List<uint>> listExecutionStatusChanged = new Dictionary<EventHandler<ExecutionStatusChangedEventArgs>, List<uint>>();
        private Dictionary<EventHandler<TaskEnabledChangedEventArgs>, List<uint>> listTaskEnabledChanged = new Dictionary<EventHandler<TaskEnabledChangedEventArgs>, List<uint>>();
        /// <summary>
        /// Task selection states as of Init or the last change found by GetTaskEnabledChanged. The
        /// list is empty if Init could not read them.
        /// </summary>
        private List<TaskPanelItem> _liTaskPanelItemInitialState;

        

        public Rapid(Controller controller)
			: base(controller)
		{
			// Task URLs are built below this one, which is the controller URL with "/RAPID"
			// appended.
			_url = Url.Append(controller.Url, "/RAPID");
			_events = controller.EventServer;
			_dataFactory = new RapidDataFactory(this);
			_rapidAdapter = this.Controller.AdapterCache.Rapid;
			_uiInstruction = new UIInstruction(controller);
		}
        public override void Init()
        {
            base.Init();

            //On First request, detect whether the current user has the right to look into taskSelectPanel or not.
            Controller.Uas.Logon(UserInfo.DefaultUser);
            // Any failure leaves an empty snapshot instead of ending Init, and the logoff below
            // runs either way.
            try
            {
                _liTaskPanelItemInitialState = _rapidAdapter.GetTaskSelectionState();
            }
            catch
            {
                //some reason, does not have the right to read the TSP
                //leave the _liTaskPanelItemInitialState empty
                _liTaskPanelItemInitialState = new List<TaskPanelItem>();
            }
            Controller.Uas.Logoff();
        }

        public ExecutionStatus ExecutionStatus
		{
			// Read fresh from the adapter on every access and cast straight to ExecutionStatus.
			get
			{
				return (ExecutionStatus)RapidAdapter.GetExecutionStatus();
			}
		}

		public RapidDataFactory DataFactory
		{
			get { return _dataFactory; }
		}
		
		public DRAVEVIO.Robotics.Controllers.Internal.Adapters.Rapid RapidAdapter
		{
			get { return this.Controller.AdapterCache.Rapid; }
		}

		public UIInstruction UIInstructionInternal
		{
			get { return _uiInstruction; }
		}

		public int RemainingCycles
		{
			get { return RapidAdapter.GetExecutionCycle(); }
			set
			{
				// Accepts 0 to 32767 and -1. A value of -3 is dropped without an adapter call, and
				// anything else, such as 40000 or -2, throws.
				if ((value >= 0 && value <= 32767) || value == -1)
				{
					RapidAdapter.SetExecutionCycle(value);
				}
				else if (value == -3)
				{
					return;
				}
				else
				{
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		public Url Url
		{
			get { return _url; }
		}

		public RapidSymbol GetSymbol(string[] path, SymbolTypes types)
		{
			IRapidSymbolSource source = GetSourceFromPath(path, true);
			RapidSymbolSearcher searcher = new RapidSymbolSearcher(source);
			// The last path element is the symbol name and the elements before it pick the scope.
			// Matching on the name is exact, and the first match wins when several are found.
			string name = path[path.Length - 1];
			string expression = (string)RegularExpression.MatchExact(name);

			if (CapiConfig.TraceSwitch.TraceVerbose)
				Trace.WriteLine(expression, TraceCategory);

			List<RapidSymbolData> list = searcher.Search(types, expression);

			if (list.Count == 0)
				throw new RapidSymbolNotFoundException("Unable to find symbol", name);

			return new RapidSymbol(list[0], this);
		}

        public RapidSymbol GetSymbolProperties(Url rapidUrl)
        {
            // Reads one symbol directly by URL, with no scoped search.
            RapidSymbolData rsd = _rapidAdapter.GetSymbol(rapidUrl);
            return new RapidSymbol(rsd, this);
        }

        public bool Motion(string tskname)
        {
            // Reads the states from the controller on every call. An unknown task name throws
            // ArgumentException carrying that name.
            List<TaskPanelItem> liTaskPanelItem = RapidAdapter.GetTaskSelectionState();
                foreach (TaskPanelItem tpi in liTaskPanelItem)
                {
                    if (tpi.TskName == tskname)
                    {
                        return tpi.MotionTsk;
                    }
                }
                throw new ArgumentException(tskname);
        }

        public bool GetTaskSelectionState(string tskname)
        {
            List<TaskPanelItem> liTaskPanelItem = RapidAdapter.GetTaskSelectionState();
            
            foreach (TaskPanelItem tpi in liTaskPanelItem)
            {
                if (tpi.TskName == tskname)
                {
                    return tpi.state == TaskSelectionState.Checked? true : false;
                }
            }
            throw new ArgumentException(tskname);
        }

        public void SetTaskSelectionState(string tskname, bool state)
        {
            RapidAdapter.SetTaskSelectionState(tskname, state ? TaskSelectionState.Checked : TaskSelectionState.Unchecked);
        }
        /// <summary>
        /// Compare the current Task Enable State with the state kept in CAPI.
        /// If there is a difference, it means someone has checked or unchecked one or more Task.
        /// </summary>
        /// <returns>
        /// The first TaskPanelItem whose state has changed since the last visit
        /// </returns>
        public TaskPanelItem GetTaskEnabledChanged()
        {
            List<DRAVEVIO.Robotics.Internal.TaskPanelItem> liTaskPanelItem = RapidAdapter.GetTaskSelectionState();
            // The outer loop runs over the old snapshot, so the first changed task in snapshot
            // order is returned. On a change the whole current list becomes the new snapshot, so
            // other tasks that changed in the same read are not returned by later calls. With no
            // change, or an empty snapshot, a default TaskPanelItem is returned.
            for (int i = 0; i < _liTaskPanelItemInitialState.Count; i++)
            {
                for (int j = 0; j < liTaskPanelItem.Count; j++)
                {
                    if (liTaskPanelItem[j].TskName == _liTaskPanelItemInitialState[i].TskName && liTaskPanelItem[j].state != _liTaskPanelItemInitialState[i].state)
                    {
                        _liTaskPanelItemInitialState = liTaskPanelItem;
                        return liTaskPanelItem[j];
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
		/// Only data symbols have a type; any other symbol throws ArgumentException.
		/// </summary>
		public RapidDataType GetDataType(RapidSymbol symbol)
		{
			if (RapidSymbol.IsData(symbol))
				return GetDataType(symbol.TypeBlockUrl);

			throw new ArgumentException(Resources.CantGetTypeForType);
		}

		public RapidDataType GetDataType(BlockUrl type)
		{
			// Reads the type's own symbol through the adapter and wraps it as a RapidDataType.
			return new RapidDataType(new RapidSymbol(this.Controller.AdapterCache.Rapid.GetSymbol(type), this));
		}

		public RapidSymbol[] SearchSymbols(IRapidSymbolSource source, RapidSymbolSearchProperties props, string type, string expression)
		{
			// The properties and type name drive the search algorithm, and the results come back
			// in reverse order through CreateSymbolArray.
			RapidSymbolSearcher searcher = new RapidSymbolSearcher(new RapidSymbolSearchPropertiesAlgorithm(props, type), source);
			return CreateSymbolArray(searcher.Search(props.Types, expression));
		}

		/// <summary>
		/// Calls GetTasks, so every lookup reads task names from the controller. An unknown name
		/// throws RapidTaskNotFoundException.
		/// </summary>
		public RapidTask GetTask(string name)
		{
			foreach (RapidTask task in GetTasks())
			{
				if (task.Name == name)
				{
					return task;
				}
			}

			throw new RapidTaskNotFoundException(name);
		}

		public RapidTask[] GetTasks()
		{
			// Update current cache
			List<string> tasks = null;

			// Task names come from a short-lived DAL Rapid object that is disposed right after the
			// read.
			using (DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid.Rapid rapid = new DRAVEVIO.Robotics.Controllers.Internal.DAL.Rapid.Rapid(this.Controller))
			{
				tasks = rapid.GetTasks();
			}
			// Null means the cached tasks no longer match these names, so a new array is built.
			RapidTask[] cache = GetCheckedCache(tasks);


			if (cache == null)
			{
				// Create a new cache
				cache = new RapidTask[tasks.Count];


				// Get tasks from adapter
				for (int i = 0; i < tasks.Count; i++)
				{
					// Each task's URL is this object's URL with the task name appended.
					Url url = Url.Append(this.Url, tasks[i], true);

					cache[i] = new RapidTask(this.Controller, url);

					SetCache(cache);
				}
				
			}

			return cache;
		}

		public override void HandleConnectionChanged(bool connected)
		{
			base.HandleConnectionChanged(connected);

			if (!connected)
			{
				_cache = null;
			}
		}

		public StartResult Start(RegainMode regain, ExecutionMode execution, ExecutionCycle cycle, StartCheck check, bool mapError)
		{
			// The enum values are passed to the adapter as ints, and its return code is mapped to
			// a StartResult.
			uint rc = _rapidAdapter.Start((int)regain, (int)execution, (int)cycle, (int)check);
			StartResult result = StartResultUtility.Convert(rc);

			// With mapError set, only Error and IllegalEntryPoint become exceptions built from the
			// raw code; every other result is returned.
			if (mapError)
			{
				if (result == StartResult.Error ||
					result == StartResult.IllegalEntryPoint)
					throw ExceptionManager.Create(rc);
			}

			return result;
		}

		public void Stop(StopMode mode)
		{
			_rapidAdapter.Stop((int)mode);
		}

        public uint Subscribe(EventId eventID, object sender, EventHandler handler, bool isPriority)
        {
            return RapidAdapter.Subscribe(eventID, sender, handler, isPriority);
        }

        /// <summary>
        /// Get Execution Status and Package it to an EventArgs.
        /// </summary>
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
        public void Unsubscribe(uint cookie)
        {
            RapidAdapter.Unsubscribe(cookie);
        }

        public event EventHandler<ExecutionStatusChangedEventArgs> ExecutionStatusChanged
        {
            add
            {
                // The wrapper reads the execution status when the event fires, not when the
                // handler subscribes.
                EventHandler eventHandler = (sender, e) =>
                {
                    value(sender, UnpackExecutionStatus());
                };

                // Every add registers a separate adapter subscription. The cookie is kept under
                // the delegate so that remove can release it.
                uint cookie = Subscribe(EventId.ExecutionStatusChanged, this, eventHandler, false);

                List<uint> listCookies = new List<uint>();
                listExecutionStatusChanged.TryGetValue(value, out listCookies);

                if (listCookies == null || listCookies.Count == 0)
                {
                    listCookies = new List<uint>();
                    listCookies.Add(cookie);
                    listExecutionStatusChanged.Add(value, listCookies);

                }
                else
                    listExecutionStatusChanged[value].Add(cookie);
            }

            remove
            {
                List<uint> listCookies = new List<uint>();
                listExecutionStatusChanged.TryGetValue(value, out listCookies);

                if (listCookies == null || listCookies.Count == 0)
                    return;

                // Releases the oldest cookie for this delegate; a delegate that was never added is
                // ignored.
                Unsubscribe(listCookies[0]);

                if (listCookies.Count > 1)
                    listExecutionStatusChanged[value].Remove(listCookies[0]);
                else
                    listExecutionStatusChanged.Remove(value);
            }
        }


        public event EventHandler<TaskEnabledChangedEventArgs> TaskEnabledChanged
        {
            add
            {
                EventHandler eventHandler = (sender, e) =>
                {
                    // Arguments are built from the current task states at the moment the event
                    // fires.
                    value(sender, UnpackTaskEnabledChanged());
                };

                uint cookie = Subscribe(EventId.TaskEnabledChanged, this, eventHandler, false);

                List<uint> listCookies = new List<uint>();
                listTaskEnabledChanged.TryGetValue(value, out listCookies);

                if (listCookies == null || listCookies.Count == 0)
                {
                    listCookies = new List<uint>();
                    listCookies.Add(cookie);
                    listTaskEnabledChanged.Add(value, listCookies);

                }
                else
                    listTaskEnabledChanged[value].Add(cookie);
            }

            remove
            {
                List<uint> listCookies = new List<uint>();
                listTaskEnabledChanged.TryGetValue(value, out listCookies);

                if (listCookies == null || listCookies.Count == 0)
                    return;

                Unsubscribe(listCookies[0]);

                if (listCookies.Count > 1)
                    listTaskEnabledChanged[value].Remove(listCookies[0]);
                else
                    listTaskEnabledChanged.Remove(value);
            }
        }

		internal static RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols, Rapid rapid)
		{
			RapidSymbol[] symbolArr;

            symbolArr = new RapidSymbol[symbols.Count];
	

			// i runs forward and j backward, so with three symbols the array holds symbols[2],
			// symbols[1] and symbols[0].
			for (int i = 0, j = symbolArr.Length - 1; i < symbolArr.Length; i++, j--)
			{
				symbolArr[i] = new RapidSymbol(symbols[j], rapid);//copy instructions in reverse order
			}



			return symbolArr;
		}

		internal RapidSymbol[] CreateSymbolArray(List<RapidSymbolData> symbols)
		{
			return CreateSymbolArray(symbols, this);
		}

		private RapidTask[] GetCheckedCache(List<string> tasks)
		{
			// Check current cache before building a new one
			bool found = false;
			RapidTask[] cache = _cache;

			// The cache counts as valid only if its length equals the task count and every current
			// name is found in it, in any order. Cache [A, B] with tasks [B, A] is reused, while
			// [A, C] is not. A null cache, or zero tasks, leaves found false and forces a rebuild.
			if (cache != null && cache.Length == tasks.Count)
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
						break;
				}
			}

			// Cache is invalid
			if (!found)
				return null;

			// Cache is valid
			return cache;
		}

		private IRapidSymbolSource GetSourceFromPath(string[] path, bool containsLastSymbol)
		{
			IRapidSymbolSource source = null;

			// The thresholds depend on whether the path ends in a symbol name. With
			// containsLastSymbol set, a path of length 1 throws, length 2 scopes to the task, 3 to
			// path[1] as module, and 4 or more to path[2] as routine. Without it, each threshold
			// is one lower.
			int[] symbolType = containsLastSymbol
				? symbolType = new int[] { 1, 2, 3 }
				: symbolType = new int[] { 0, 1, 2 };

			if (path.Length == symbolType[0])
				throw new ArgumentException("Invalid path", "path");

			// GetTask throws for an unknown task name, and the module and routine lookups run on
			// the task it returns.
			RapidTask task = GetTask(path[0]);
			RapidModule module = null;

			source = task;

			if (path.Length > symbolType[1])
			{
				module = task.GetModule(path[1]);
				source = module;
			}

			if (path.Length > symbolType[2])
			{
				RapidRoutine rou = module.GetRoutine(path[2]);

				source = rou;
			}

			return source;
		}

		private void SetCache(RapidTask[] cache)
		{
			_cache = cache;
		}
	}
}
