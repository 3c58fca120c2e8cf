/*
 * Connects the RobApi connection library to the controller model. A synchronization context runs
 * posted callbacks one at a time on a thread of its own. An abstract adapter base gives subclasses
 * the controller's connection and two counters shared by all adapters, and a RAPID adapter base
 * fills in RobApi symbol search properties. Small factory classes copy RobApi items such as task
 * panel entries and configuration instances into lists, or collect UI parameters. Plain data types
 * hold instruction event data and IPC slot details.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

using RES = DRAVEVIO.Robotics.Controllers.Properties.Resources;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using RobApi = RobotStudio.Services.RobApi;



namespace Adapters
{
	// Used to create a non-blocking synchronization context for RobApi3 library
	class SingleThreadSynchronizationContext : SynchronizationContext
	{
		// Use a specialized collection that can handle blocking and Complete
		private readonly BlockingCollection<
			KeyValuePair<
				SendOrPostCallback,
				object
			>
		> m_queue = new BlockingCollection<
			KeyValuePair<
				SendOrPostCallback,
				object
			>
		>();

		/// <summary>
		///     Enqueue the provided callback and its state
		/// </summary>
		/// <param name="d">The callback to execute</param>
		/// <param name="state">The state passed to the callback</param>
		public override void Post(
			SendOrPostCallback d,
			object state
		)
		{
			// Post only queues the callback and returns without waiting for it. Once Complete has
			// been called, BlockingCollection.Add throws InvalidOperationException instead of
			// queuing.
			m_queue.Add(
				new KeyValuePair<
					SendOrPostCallback,
					object
				>(d, state)
			);
		}

		/// <summary>
		///     Executes queued up work items on a new dedicated thread
		/// </summary>
		public void Run()
		{
			// Create new dedicated thread
			var thread = new Thread(() => {
				// Work until queue is empty and Complete is signaled from other thread
				KeyValuePair<
					SendOrPostCallback,
					object
				> workItem;

				// TryTake with an infinite timeout blocks while the queue is empty. It returns
				// false only after Complete has been called and every queued item has been taken,
				// so anything posted before Complete still runs before the thread ends. Each Run
				// call starts another thread draining the same queue, so items run one at a time,
				// in posting order, only if Run is called once.
				while (m_queue.TryTake(out workItem, Timeout.Infinite)) {
					// Execute one work item at a time
					workItem.Key(workItem.Value);
				}
			});

			// Start the thread
			thread.Start();
		}

		/// <summary>
		/// Lets the worker thread finish once the remaining items are drained, and makes any later
		/// Post throw.
		/// </summary>
		public void Complete()
		{
			m_queue.CompleteAdding();
		}
	}

    internal abstract class Adapter : IDisposable
    {
        /// <summary>
        /// These counters are static, so one request counter and one event counter are shared by
        /// every instance of every subclass.
        /// </summary>
        protected static PCounter _reqCounter = new PCounter("Controller Requests");
        protected static PCounter _eventCounter = new PCounter("Controller Events");

        /// <summary>
        /// Keeps the controller rather than its connection, so Connection is looked up each time it
        /// is read.
        /// </summary>
        internal Adapter(DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal ctrl, Url url)
        {
            _internalController = ctrl;
            _url = url;
        }

        protected uint _cookie;
        protected EventId _activeEvent;
        protected string _traceCategory;
        protected Url _url;

        protected DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal _internalController;

        protected Adapter() { }

        /// <summary>
        /// Reads through to the controller on every access, so subclasses get whatever connection
        /// the controller holds at that moment.
        /// </summary>
        protected RobApi.RobControllerConnection Connection
        {
            get
            {
                return _internalController.Connection;
            }
        }

        public void Dispose()
        {
        }
    }

    public class TaskSelectionFactory
    {
        List<TaskPanelItem> _liTaskPanelItem = null;

        public TaskSelectionFactory()
        {
            _liTaskPanelItem = new List<TaskPanelItem>();
        }

        /// <summary>
        /// Copies the motion flag, name and state of one RobApi item into a new TaskPanelItem. The
        /// state is converted by a numeric cast, so both enums must use the same underlying values.
        /// </summary>
        public void AddTaskPanelItemFactory(RobApi.RobTaskPanelItem itemRobTaskPanelItem)
        {
            TaskPanelItem item = new TaskPanelItem();

            item.MotionTsk = itemRobTaskPanelItem.IsMotionTask;
            item.state = (TaskSelectionState)itemRobTaskPanelItem.State;
            item.TskName = itemRobTaskPanelItem.Name;
            _liTaskPanelItem.Add(item);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so items added later appear in it and
        /// changes made by callers reach the factory.
        /// </summary>
        public List<TaskPanelItem> ToList()
        {
            return _liTaskPanelItem;
        }
    }

    internal abstract class RapidAdapterBase : Adapter
    {
        //XML representation
        internal string _UIInstructionEventData = string.Empty;

        protected RapidAdapterBase(DRAVEVIO.Robotics.Controllers.Internal.ControllerInternal ctrl, Url url)
            : base(ctrl, url)
        {
        }

        /// <summary>
        /// Resets every field to a fixed default: a block search at position (0,0) on stack frame
        /// 0, not recursive, including unused symbols, with local and global visibility, limited to
        /// the given block URL.
        /// </summary>
        public static void InitSearchProps(RobApi.RobSymbolSearchProperties props, Url block)
        {
            props.SearchMethod = RobApi.RobSymbolSearchMethod.Block;
            props.Position = new RobApi.RobPos(0, 0);
            props.BlockUrl = null;
            props.StackFrame = 0;
            props.Recursive = false;
            props.OnlyUsed = false;
            props.LocalVisibility = true;
            props.GlobalVisibility = true;
            props.BlockUrl = (string)block;
        }

        /// <summary>
        /// Applies the defaults first and then overrides visibility, the in-use filter, the search
        /// method and recursion from the caller's properties. Position, StackFrame and BlockUrl
        /// keep their defaults. The search method is converted by a numeric cast between the two
        /// enums.
        /// </summary>
        public static void InitSearchProps(RobApi.RobSymbolSearchProperties props, Url block, RapidSymbolSearchProperties properties)
        {
            InitSearchProps(props, block);

            props.GlobalVisibility = properties.GlobalSymbols;
            props.LocalVisibility = properties.LocalSymbols;
            props.OnlyUsed = properties.InUse;
            props.SearchMethod = (RobApi.RobSymbolSearchMethod)properties.SearchMethod;
            props.Recursive = properties.Recursive;
        }
    }

    /// <summary>
    /// UIInstructionEventData class, used in Serialization to and from xml
    /// </summary>
    public class UIInstructionEventData
    {
        public string Instruction
        {
            get;
            set;
        }
        public string Task
        {
            get;
            set;
        }

        public int EventMsg
        {
            get;
            set;
        }

        public string StackUrl
        {
            get;
            set;
        }
        public int ExecLevel
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build instances when reading
        /// XML.
        /// </summary>
        public UIInstructionEventData()
        {
        }
        public UIInstructionEventData(string inst, string task, int evt, string stackUrl, RobApi.RobExecutionLevel execLvl,string msg)
        {
            Instruction = inst;
            Task = task;
            EventMsg = evt;
            StackUrl = stackUrl;
            // The execution level is stored as an int, so it serializes as a plain number.
            ExecLevel = (int)execLvl;
            Message = msg;
        }
    }

    public class UIParams
    {
        public UIParams(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name
        {
            get;
            set;
        }
        public string Value
        {
            get;
            set;
        }

    }
    public class UIParamsFactory
    {
        List<UIParams> _list = null;

        public UIParamsFactory()
        {
            _list = new List<UIParams>();
        }

        /// <summary>
        /// As in the other factories, the caller gets the live list rather than a snapshot.
        /// </summary>
        public List<UIParams> ToList()
        {
            return _list;
        }

        public void AddUIParamToFactory(UIParams itemUIParams)
        {
            _list.Add(itemUIParams);
        }
    }

    public class CfgInstanceFactory
    {
        List<CfgInstance> _list = null;

        public CfgInstanceFactory()
        {
            _list = new List<CfgInstance>();
        }

        /// <summary>
        /// Only the instance id and name are copied from the retained RobApi instance.
        /// </summary>
        public void AddInstanceItemFactory(RobApi.Retained.RobRetainedCfgInstance itemCfgInstance)
        {
            DRAVEVIO.Robotics.Controllers.Internal.CfgInstance instanceItem = new DRAVEVIO.Robotics.Controllers.Internal.CfgInstance();

            instanceItem.Id = itemCfgInstance.InstanceId;
            instanceItem.Name = itemCfgInstance.Name;
            _list.Add(instanceItem);
        }

        public List<CfgInstance> ToList()
        {
            return _list;
        }
    }


    /// <summary>
    /// This is a value type, so assigning it or passing it to a method copies all five fields.
    /// </summary>
    public struct IpcSlotInfo
    {
        public string slotName { get; set; }
        public short slotId { get; set; }
        public short queueSize { get; set; }
        public int maxMessageSize { get; set; }
        public bool remoteAccessible { get; set; }
    }
}
