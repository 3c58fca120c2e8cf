/*
 * Keeps one process-wide client that starts the native ICI library, tracks every known node and
 * device, and turns native callbacks into .NET events. Native node-state events enter through
 * IciEventCallback and are queued for a dedicated distribute thread. That thread hands them to
 * OrderedThreadPool, which sets the node state or raises OnLogMessage/OnElogMessage. Node state
 * changes come back through StateChanged, which builds or drops device lists on the thread pool
 * and raises OnStateChange. Parameter, signal and device-creation callbacks from util_ips update
 * Device, Parameter, Signal, Filter and LinearCurve objects directly, and the shared _nodes and
 * _devices lists are guarded by _lock1.
 */
namespace ici
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Threading;
    using ici.ips;
    using DRAVEVIO.Robotics.Paint.Logging;
    using System.Linq;

    public sealed class IciClientNode : IciNode
    {
        /// <summary>
        /// Guards _nodes, _devices and singleton creation; methods here nest locks on it (Connect
        /// calls FindOrCreateNode), which the reentrant Monitor allows.
        /// </summary>
        internal static object _lock1 = new object();
        /// <summary>
        /// Holds the last value passed to AllowDataLoss; the getter returns it without asking the
        /// native library.
        /// </summary>
        private static bool m_allow_dataloss = false;

        /// <summary>
        /// Registry of known nodes, including this local node; FindOrCreateNode and Connect add
        /// entries and RemoveNode drops them on Deleted.
        /// </summary>
        private List<IciNode> _nodes = new List<IciNode>();
        /// <summary>
        /// Devices created by util_ips callbacks or CreateDummyDevice; this class never removes
        /// entries, it only rebinds or disconnects them.
        /// </summary>
        private List<Device> _devices = new List<Device>();

        /// <summary>
        /// volatile so the unlocked first check in Instance sees a fully published reference.
        /// </summary>
        private static volatile IciClientNode _myself;

        private bool _initialized;

        /// <summary>
        /// Raised from StateChanged on a thread-pool thread and exposed through the OnStateChange
        /// accessors.
        /// </summary>
        private event OnStateChangeDelegate _onStateChange;

        public event OnDeviceCreateDelegate OnDeviceCreate;
        public event OnDeviceChangedDelegate OnDeviceChanged;
        public event OnLogMessageDelegate OnLogMessage;
        public event OnElogMessageDelegate OnElogMessage;

        public event OnStateChangeDelegate OnStateChange
        {
            add { _onStateChange += value; }
            remove { _onStateChange -= value; }
        }

        /// <summary>
        /// Filled by QueueDistributeMsg from native callback threads and drained by
        /// DistributeThread; _distributeEvent wakes that thread.
        /// </summary>
        private Queue<DistributeMsg> _distributeQueue = new Queue<DistributeMsg>();
        private AutoResetEvent _distributeEvent = new AutoResetEvent(false);
        private Thread _iciDistributeThread;

        /// <summary>
        /// Runs under _lock1 from Instance. It registers itself in _nodes before starting the
        /// library, and the node goes Online only if native initialization succeeded, otherwise
        /// Offline.
        /// </summary>
        private IciClientNode()
            : base(NodePath.Local)
        {
            _myself = this;
            lock (_nodes)
                _nodes.Add(this);

            _initialized = dll_init_once();
            SetState(_initialized ? NodeState.Online : NodeState.Offline);
        }

        /// <summary>
        /// Double-checked creation: the lock is taken only while no instance exists, and the
        /// constructor assigns _myself itself.
        /// </summary>
        public static IciClientNode Instance
        {
            get
            {
                if (_myself == null)
                {
                    lock (_lock1)
                    {
                        if (_myself == null)
                        {
                            _myself = new IciClientNode();
                        }
                    }
                }
                return _myself;
            }
        }

        /// <summary>
        /// Returns a copy taken under _lock1, so callers can iterate while other threads add or
        /// remove nodes.
        /// </summary>
        public IList<IciNode> Nodes
        {
            get
            {
                lock (_lock1)
                    return _nodes.ToArray();
            }
        }

        /// <summary>
        /// Reads and writes go straight to the native library; no value is cached here.
        /// </summary>
        public uint SignalUpdateRate
        {
            get { return native.ici_subscription_rate(uint.MaxValue); }
            set { native.ici_subscription_rate(value); }
        }

        private void RemoveNode(IciNode node)
        {
            lock (_lock1)
                _nodes.Remove(node);
        }

        // A note about Ici dispatch:
        //
        // - All events from ICI are dispatched on the msg+dict thread
        // - These events are forwarded and distributed on the event distribution thread,
        //   along the call chains of Node -> Port -> MsgServer/SrvDevice -> -> Resources

        private struct log_msg
        {
            public readonly IciNode node;
            public readonly object message;
            public log_msg(IciNode n, object m) { node = n; message = m; }
        }

        /// <summary>
        /// Work item for the distribute thread. ServerEvent holds either a NodeState, which
        /// Distribute applies to the node, or another object, which goes to LogServerMessage.
        /// </summary>
        internal struct DistributeMsg
        {
            public readonly NodePath ServerPath;
            public readonly object ServerEvent;

            public DistributeMsg(NodePath svr_path, object svr_event)
            {
                ServerPath = svr_path;
                ServerEvent = svr_event;
            }
        }

        /// <summary>
        /// Starts the distribute thread before native initialization, so queued events have a
        /// consumer as soon as ici_initialize can raise them. It then wires the log, elog and event
        /// callbacks and the util_ips events. Returns false, after logging, when ici_initialize
        /// fails or anything throws.
        /// </summary>
        private bool dll_init_once()
        {
            bool success = false;
            try
            {
                SetupDistributeThread();

                var lcb = new native.log_cbd(LogMessage.IciLogCallback);
                var ecb = new native.elog_cbd(ElogMessage.IciElogCallback);
                var scb = new native.event_cbd(IciEventCallback);
                util.cookie_marshal.MakePtr(lcb);
                util.cookie_marshal.MakePtr(ecb);
                util.cookie_marshal.MakePtr(scb);

                util_ips.OnDeviceCreated += util_ips_OnDeviceCreated;
                util_ips.OnSignalChanged += util_ips_OnSignalChanged;
                util_ips.OnParamChanged += util_ips_OnParamChanged;

                success = native.ici_initialize(lcb, ecb, scb);
                if (!success)
                    util.LogIciRes("ici_initialize() failed");
            }
            catch (Exception ex) { util.LogException(ex, true); }
            return success;
        }

        // Whether ICI may lose packets.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static bool AllowDataLoss
        {
            get { return m_allow_dataloss; }
            // Stores the value and forwards the same value to the native library in one
            // expression.
            set { native.ici_allow_dataloss(m_allow_dataloss = value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public IciNode Connect(IciNode host, string portname, string address)
        {
            // Holds _lock1 so the native connect and the node registration happen as one step. The
            // native call returns the new server's code, with 255 meaning failure. The child's
            // path is the host path extended by that code, and an existing node at that path is
            // reused with its location updated.
            lock (_lock1)
            {
                var svcode = native.ici_create_connection(host, (util.cstr)portname, (util.cstr)address);
                if (svcode == 255)
                    util.ThrowIciRes("connect failed : " + portname + "/" + address);

                var node = FindOrCreateNode(host.Path + svcode);
                node.SetLocation(host, portname, address);
                return node;
            }
        }

        /// <summary>
        /// A node already in _nodes counts as connected, and nothing is sent. Otherwise the
        /// connection goes through its parent, port name and address. On a code other than 255 the
        /// node gets its path and is registered; failure returns false rather than throwing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool Connect(IciNode node)
        {
            lock (_lock1)
            {
                var success = _nodes.Contains(node);
                if (!success)
                {
                    var svcode = native.ici_create_connection(node.ParentNode, (util.cstr)node.HostPort.PortName, (util.cstr)node.Address);
                    success = svcode != 255;
                    if (success)
                    {
                        node.Path = node.ParentNode.Path + svcode;
                        _nodes.Add(node);
                    }
                }
                return success;
            }
        }

        public IciNode Connect(string portname, string address)
        {
            // Connects through a port of this local node.
            return Connect(this, portname, address);
        }

        public IciNode Connect(System.Net.IPAddress address)
        {
            // Uses an empty port name with the address text.
            return Connect(string.Empty, address.ToString());
        }

        /// <summary>
        /// The native removal result is only logged, and the node tree is marked Deleted whether or
        /// not removal succeeded.
        /// </summary>
        public void Disconnect(IciNode node)
        {
            var code = native.ici_remove_connection(node.ParentNode, node.Path.LeafId);
            RecurseRemove(node);
            util.LogIciRes(code);
        }

        /// <summary>
        /// Marks the node and, depth first, every node attached to its ports as Deleted, always
        /// reporting the old state as Unavailable. Each StateChanged call only queues work, so the
        /// cleanup runs later on pool threads.
        /// </summary>
        private void RecurseRemove(IciNode node)
        {
            StateChanged(node, NodeState.Deleted, NodeState.Unavailable);
            foreach (var port in node.Ports)
                foreach (var child in port.AttachedNodes)
                    RecurseRemove(child);
        }

        /// <summary>
        /// For the local node returns every device; for any other node, the devices whose HostNode
        /// BelongsTo it, as a copy taken under _lock1.
        /// </summary>
        public Device[] GetDevicesFromNode(IciNode node)
        {
            lock (_lock1)
            {
                if (node == Instance)
                    return _devices.ToArray();

                List<Device> devList = new List<Device>();

                foreach (Device dev in _devices)
                {
                    if (dev.HostNode.BelongsTo(node))
                        devList.Add(dev);
                }

                return devList.ToArray();
            }
        }

        /// <summary>
        /// Asks the node for the names of configured devices of the given type and matches them
        /// against known Device objects by exact, case-sensitive name, skipping names with no
        /// Device. Returns null when the command fails and an empty array when nothing matches.
        /// </summary>
        public Device[] GetDevicesOfTypeFromNode(IciNode node, string cfgTypeName)
        {
            // Build argument array for device info command
            object[] arg = new object[] { (byte)native.IciDeviceInfoGroup.DevicesWithTypeName, cfgTypeName };

            // Create return type for device info command
            object retVal;
            // The type object tells cmd.execute which reply type to produce; on success retVal
            // holds a string[] instead.
            retVal = typeof(string[]);

            // Do device info command
            string err = cmd.execute(node, (int)IciService.ICI_CMD_DEVICE_INFO, arg, ref retVal);
            if (string.IsNullOrEmpty(err))
            {
                List<Device> devList = new List<Device>(); // Create an empty list

                string[] devNames = (string[])retVal;
                Device[] devices = GetDevicesFromNode(node);
                // Try to find a Device object for each item in the list of device names in the configuration
                foreach (var name in devNames)
                {
                    foreach (var device in devices)
                    {
                        if (device.Name.Equals(name)) // Found the Device, add it to the list
                            devList.Add(device);
                    }
                }
                return devList.ToArray(); // Return array found device objects
            }
            return null;
        }

        public Device GetDevice(IciNode node, string shortName)
        {
            // Case-insensitive name match among the node's devices; null if none.
            return GetDevicesFromNode(node).Where( x => x.Name.Equals( shortName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// Runs on the native callback thread and only enqueues, so no handler runs there. A
        /// Startup event is queued as Offline.
        /// </summary>
        private void IciEventCallback(IntPtr svr_path, int evt)
        {
            var path = (NodePath)svr_path;
            var state = (NodeState)evt;
            if (state == NodeState.Startup)
            {
                state = NodeState.Offline;
            }
            QueueDistributeMsg(new DistributeMsg(path, state));
        }

        /// <summary>
        /// Ignores the local node. lock(node) keeps transitions of the same node from overlapping.
        /// Online builds the initial device list before InitDevListCreated is set. Any other state
        /// disconnects devices hosted by the node and removes its filters, file paths and
        /// calibration, and Deleted also unregisters it. OnStateChange is raised last, still inside
        /// the node lock.
        /// </summary>
        private void StateChanged(IciNode node, NodeState newState, NodeState oldState)
        {
            ThreadPool.QueueUserWorkItem((_) =>
                {
                    // Special treatment for my node
                    if (node != IciClientNode.Instance)
                    {
                        lock (node)
                        {
                            if (newState == NodeState.Online)
                            {
                                // This line is needed to prevent ICI messages and ICI events to arrive out of
                                // sequence, which will cause timeouts and loss of temporary device list creation.
                                CreateInitialDeviceList(node);
                                node.InitDevListCreated = true;
                            }
                            else
                            {
                                node.InitDevListCreated = false;
                                lock (_lock1)
                                {
                                    foreach (var dv in _devices)
                                    {
                                        if (dv.ipsHostNode == node)
                                            dv.drop_connection();
                                    }
                                }
                                Filter.RemoveFilters(node);
                                FilePath.RemovePaths(node); // Remove paths
                                Calibration.DropNode(node);
                            }

                            if (newState == NodeState.Deleted)
                                RemoveNode(node);

                            if (_onStateChange != null)
                                _onStateChange(node, newState, oldState);
                        }
                    }
                });
        }

        /// <summary>
        /// Lets other classes in the assembly report a state change through the same queued path.
        /// </summary>
        internal void FireStateChange(IciNode node, NodeState newState, NodeState oldState)
        {
            StateChanged(node, newState, oldState);
        }

        /// <summary>
        /// Replays the node's current device list through util_ips_OnDeviceCreated, so known
        /// devices are rebound to the node and new ones raise OnDeviceCreate.
        /// </summary>
        private void CreateInitialDeviceList(object state)
        {
            IciNode node = state as IciNode;

            foreach (var dev in util_ips.DeviceList(node))
                util_ips_OnDeviceCreated(node, dev.name, dev.fxdev, dev.status);
        }

        private Signal FindSignal(byte server, ushort handle)
        {
            return Signal.FindSignal(server, handle);
        }

        /// <summary>
        /// parno carries the object kind in flag bits. With the FilterBase bits set the rest is a
        /// filter index, else with the LinearCurveBase bits a curve index, else a plain parameter
        /// number. Filter is tested first, and unknown devices or parameters are ignored.
        /// </summary>
        private void util_ips_OnParamChanged(IciNode node, string devname, uint parno, double value, DateTime ts)
        {
            // The flag bits are masked off to get the index passed on, and the value is narrowed
            // to float for filters and curves.
            if ((parno & (uint)native.IpsObjectIndex.FilterBase) != 0)
                Filter.InternalUpdate(node, devname, (int)(parno & ~(ulong)native.IpsObjectIndex.FilterBase), (float)value, ts);
            else
                if ((parno & (uint)native.IpsObjectIndex.LinearCurveBase) != 0)
                    LinearCurve.InternalUpdate(node, devname, (int)(parno & ~(ulong)native.IpsObjectIndex.LinearCurveBase), (float)value, ts);
                else
                {
                    Device dev = FindDevice(node, devname);
                    Parameter param = dev != null ? dev.ParamByIndex(parno) : null;
                    if (param != null)
                        param.InternalUpdate(value, ts);
                }
        }

        /// <summary>
        /// Groups the batch by target Signal, resolved from server and handle, so each signal gets
        /// one InternalBulkUpdate. GroupBy keeps each signal's changes in batch order, and changes
        /// whose signal is not found form a null-key group that is skipped.
        /// </summary>
        private void util_ips_OnSignalChanged(util_ips.signal_data[] change_list)
        {
            var bulkSigUpd = (from chg in change_list group new SignalChange(chg.timestamp, chg.value) by FindSignal(chg.server, chg.handle) into g select new { Signal = g.Key, Changes = g });

            if (bulkSigUpd != null)
                foreach (var upd in bulkSigUpd.ToList())
                {
                    if (upd.Signal != null && upd.Changes != null)
                        upd.Signal.InternalBulkUpdate(upd.Changes.ToList());
                }
        }

        /// <summary>
        /// Looks the device up by host address path and native name under _lock1. A match is
        /// rebound to the new host node and notified through UtilIpsOnDeviceCreated without
        /// OnDeviceCreate. Otherwise a Device is created and registered, and OnDeviceCreate is
        /// raised after the lock is released.
        /// </summary>
        private void util_ips_OnDeviceCreated(IciNode host_node, string devname, bool isfixed, UInt32 status)
        {
            Device newDevice = null;

            string hostPath = host_node.AddressPath;
            bool isTmp = false;

            lock (_lock1)
            {
                newDevice = FindDevice( hostPath, devname);

                if (newDevice != null)
                {
                    newDevice.ipsHostNode = host_node;
                    isTmp = true;
                }
                else
                {
                    newDevice = new Device(host_node, hostPath, devname, isfixed, status);
                    _devices.Add(newDevice);
                }
            }

            if (isTmp)
            {
                newDevice.UtilIpsOnDeviceCreated();
                return;
            }

            if (OnDeviceCreate != null)
                OnDeviceCreate(newDevice);
        }

        internal void FireOnDeviceChagned(Device dev)
        {
            if (OnDeviceChanged != null)
                OnDeviceChanged(dev);
        }

        /// <summary>
        /// A background thread does not keep the process alive; it runs at raised priority.
        /// </summary>
        private void SetupDistributeThread()
        {
            _iciDistributeThread = new Thread(DistributeThread);
            _iciDistributeThread.Name = "ICI distribute thread";
            _iciDistributeThread.IsBackground = true;
            _iciDistributeThread.Priority = ThreadPriority.AboveNormal;
            _iciDistributeThread.Start();
        }

        /// <summary>
        /// Each wake drains the whole queue, because one AutoResetEvent signal can stand for
        /// several enqueued messages. Exceptions are logged and the loop goes on; it never exits.
        /// </summary>
        private void DistributeThread()
        {
            while (true)
            {
                try
                {
                    _distributeEvent.WaitOne();
                    while (_distributeQueue.Count > 0)
                    {
                        DistributeMsg msg;
                        lock (_distributeQueue)
                            msg = _distributeQueue.Dequeue();

                        Distribute(msg);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Called from native callback threads; the enqueue and the wake-up signal both happen
        /// under the queue lock.
        /// </summary>
        internal void QueueDistributeMsg(DistributeMsg msg)
        {
            lock (_distributeQueue)
            {
                _distributeQueue.Enqueue(msg);
                _distributeEvent.Set();
            }
        }

        /// <summary>
        /// Registers a placeholder Device, not fixed and with status UInt32.MaxValue, then raises
        /// OnDeviceCreate outside the lock as for a real device.
        /// </summary>
        internal Device CreateDummyDevice(IciNode node, string hostPath, string name)
        {
            Device newDevice = null;
            lock (_lock1)
            {
                newDevice = new Device(node, hostPath, name, false, UInt32.MaxValue);
                _devices.Add(newDevice);
            }
            if (OnDeviceCreate != null)
                OnDeviceCreate(newDevice);

            return newDevice;
        }

        /// <summary>
        /// Node lookup runs on the distribute thread and creates a node for an unseen path. The
        /// handling then goes to OrderedThreadPool, so state changes and log messages run one at a
        /// time in queue order without holding up the distribute thread.
        /// </summary>
        private void Distribute(DistributeMsg msg)
        {
            IciNode node = FindOrCreateNode(msg.ServerPath);
            OrderedThreadPool.QueueUserWorkItem(() =>
            {
                if (msg.ServerEvent is NodeState)
                {
                    NodeState state = (NodeState)msg.ServerEvent;
                    node.SetState(state);
                }
                else
                {
                    LogServerMessage(new log_msg(node, msg.ServerEvent));
                }
            });
        }

        /// <summary>
        /// Messages of any other type are dropped.
        /// </summary>
        private void LogServerMessage(log_msg msg)
        {
            if (msg.message is LogMessage)
            {
                if (OnLogMessage != null)
                    OnLogMessage(msg.node, msg.message as LogMessage);
            }
            else if (msg.message is ElogMessage)
            {
                if (OnElogMessage != null)
                    OnElogMessage(msg.node, msg.message as ElogMessage);
            }
        }

        /// <summary>
        /// Linear search by path. An unknown path gets a new node that is registered at once, so
        /// later events for that path reach the same object.
        /// </summary>
        internal IciNode FindOrCreateNode(NodePath path)
        {
            lock (_lock1)
            {
                foreach (var node in _nodes)
                    if (node.Path == path)
                        return node;

                var newNode = new IciNode(path);
                _nodes.Add(newNode);
                return newNode;
            }
        }

        /// <summary>
        /// Searches a snapshot by host port and address; a node created here is not added to
        /// _nodes.
        /// </summary>
        internal IciNode FindOrCreateNode(IciPort hostPort, string address)
        {
            foreach (var node in Nodes)
                if (node.HostPort == hostPort && node.Address == address)
                    return node;

            return new IciNode(hostPort, address);
        }

        /// <summary>
        /// Refreshes the host node's children first, then filters a snapshot outside the lock.
        /// </summary>
        internal IciNode[] FindAttachedNodes(IciPort port)
        {
            List<IciNode> ret = new List<IciNode>();
            port.HostNode.UpdateChildNodes();
            IciNode[] l = null;
            lock (_lock1)
            {
                l = _nodes.ToArray();
            }
            foreach (var n in l)
                if (n.HostPort == port)
                    ret.Add(n);
            return ret.ToArray();
        }

        /// <summary>
        /// Considers only devices whose native host node the given node BelongsTo. A device hosted
        /// natively by exactly this node matches on its native name; otherwise one whose HostNode
        /// is this node matches on Name. Both comparisons ignore case, and the first match wins.
        /// </summary>
        internal Device FindDevice(IciNode node, string dev_name)
        {
            lock (_lock1)
            {
                foreach (var dev in _devices)
                {
                    if (node.BelongsTo(dev.ipsHostNode))
                    {
                        if (dev.ipsHostNode == node)
                        {
                            if (String.Compare(dev.ipsHostName, dev_name, true) != 0)
                                continue;
                            return dev;
                        }
                        else if (dev.HostNode == node)
                        {
                            if (String.Compare(dev.Name, dev_name, true) == 0)
                                return dev;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Takes no lock; its caller util_ips_OnDeviceCreated holds _lock1. ':' and '/' count as
        /// the same separator, so "a:b" matches "a/b", while the device name comparison is
        /// case-sensitive.
        /// </summary>
        private Device FindDevice(string host_path, string dev_name)
        {
            foreach (var dev in _devices)
            {
                string hostPath = (dev.ipsHostPath.Replace(':', '/'));

                if (hostPath == host_path.Replace(':', '/') && dev.ipsHostName == dev_name)
                    return dev;
            }
            return null;
        }
    }
}
