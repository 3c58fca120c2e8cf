using System;
using System.Collections.Generic;
using System.Linq;

namespace ici.ips
{
    /// <summary>
    /// One device of an ICI node: its signals, parameters, curves and connections, read through
    /// the native ICI library. IciClientNode creates it when a node reports the device.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// The status the node reported with the device.
        /// </summary>
        public class DeviceStatus
        {
            public readonly StatusCode Code;

            internal DeviceStatus(uint status)
            {
                Code = (StatusCode)status;
            }
        }

        private readonly object _lock = new object();
        private Signal[] _signals;
        private Parameter[] _parameters;
        private XYCurve[] _curves;
        private DeviceConnection[] _children;

        /// <summary>
        /// Native handle of the device for subscriptions; zero until the first subscription and
        /// again after the connection drops.
        /// </summary>
        internal ushort _handle;
        internal IciNode ipsHostNode;
        internal readonly string ipsHostName;
        internal readonly string ipsHostPath;

        public readonly string Name;
        public readonly bool IsFixed;
        public readonly ElogSignal Alarm;

        internal Device(IciNode hostNode, string hostPath, string name, bool isFixed, uint status)
        {
            ipsHostNode = hostNode;
            ipsHostPath = hostPath;
            ipsHostName = name;
            // A name reported with a path ("Safety/InPort1") is known by its last part.
            Name = name.Substring(name.LastIndexOf('/') + 1);
            IsFixed = isFixed;
            Status = new DeviceStatus(status);
            Alarm = new ElogSignal(this);
        }

        public IciNode HostNode
        {
            get { return ipsHostNode; }
        }

        public string Path
        {
            get { return ipsHostPath + "/" + ipsHostName; }
        }

        public DeviceStatus Status { get; private set; }

        public string StatusText
        {
            get { return Status.Code.ToString(); }
        }

        /// <summary>
        /// True once the signals and parameters have been read from the node.
        /// </summary>
        public bool ConfigStructureComplete
        {
            get { return CreateDevice(); }
        }

        public Signal[] Signals
        {
            get { CreateDevice(); return _signals ?? new Signal[0]; }
        }

        public Parameter[] Parameters
        {
            get { CreateDevice(); return _parameters ?? new Parameter[0]; }
        }

        /// <summary>
        /// The signal at index 2, the device's value.
        /// </summary>
        public Signal Value
        {
            get { return SignalByIndex(2); }
        }

        /// <summary>
        /// The XY curves of the device; read from the node on first use, null if it has none.
        /// </summary>
        public XYCurve[] Curves
        {
            get
            {
                if (_curves == null)
                    XYCurve.GetCurveOwnersFrom(ipsHostNode);
                return _curves;
            }
            internal set { _curves = value; }
        }

        public DeviceConnection[] Children
        {
            get
            {
                lock (_lock)
                {
                    if (_children == null && ipsHostNode.State == NodeState.Online)
                    {
                        List<DeviceConnection> list = new List<DeviceConnection>();
                        foreach (DeviceConnectionInfo info in util_ips.GetDeviceConnections(ipsHostNode, ipsHostName))
                        {
                            Device child = IciClientNode.Instance.FindDevice(ipsHostNode, info.DeviceName);
                            list.Add(new DeviceConnection(info.Name, info.SignalNumber, child != null ? child.SignalByIndex(info.SignalNumber) : null));
                        }
                        _children = list.ToArray();
                    }
                    return _children;
                }
            }
        }

        /// <summary>
        /// The device on the same node that has a connection to this one, or null.
        /// </summary>
        public Device Parent
        {
            get
            {
                foreach (Device dev in IciClientNode.Instance.GetDevicesFromNode(ipsHostNode))
                {
                    if (dev != this && dev.Children != null && dev.Children.Any(c => (Device)c == this))
                        return dev;
                }
                return null;
            }
        }

        public Signal FindSignal(string name)
        {
            return Signals.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Signal SignalByIndex(int index)
        {
            return Signals.FirstOrDefault(s => s.Index == (uint)index);
        }

        internal Parameter ParamByIndex(uint parno)
        {
            return Parameters.FirstOrDefault(p => p.Index == parno);
        }

        internal double ReadSignal(uint index)
        {
            return util_ips.ReadSignal(ipsHostNode, ipsHostName, index);
        }

        internal void WriteSignal(uint index, object value, DateTime? trig)
        {
            if (!util_ips.WriteSignal(ipsHostNode, ipsHostName, index, IpsUnit.Convert(value), trig))
                throw new IciException("write failed : " + ipsHostName + " " + index);
        }

        /// <summary>
        /// Starts or stops the node's streaming of a signal so that it follows whether anyone
        /// listens to it.
        /// </summary>
        internal void UpdateSubscribeSignal(Signal signal)
        {
            bool subscribe = signal.IsSubscribed;
            if (subscribe == signal.SubscribeActivated)
                return;
            if (subscribe && _handle == 0)
                _handle = util_ips.CreateDevice(ipsHostNode.RootId, ipsHostName);
            if (util_ips.SignalSubscribe(ipsHostNode.RootId, _handle, signal.Index, subscribe))
            {
                signal.SubscribeActivated = subscribe;
                if (subscribe)
                    signal.UpdateCurrentValue();
            }
        }

        /// <summary>
        /// The node reported this device again: renew the subscriptions and tell the listeners.
        /// </summary>
        internal void UtilIpsOnDeviceCreated()
        {
            if (_signals != null)
            {
                foreach (Signal signal in _signals)
                    UpdateSubscribeSignal(signal);
            }
            IciClientNode.Instance.FireOnDeviceChagned(this);
        }

        /// <summary>
        /// The node went away: its handle and subscriptions are gone.
        /// </summary>
        internal void drop_connection()
        {
            _handle = 0;
            if (_signals != null)
            {
                foreach (Signal signal in _signals)
                    signal.SubscribeActivated = false;
            }
        }

        /// <summary>
        /// Reads the signal and parameter lists once the node is online; parameters get their
        /// current value at once.
        /// </summary>
        private bool CreateDevice()
        {
            lock (_lock)
            {
                if (_signals == null && ipsHostNode.State == NodeState.Online)
                {
                    List<Signal> signals = new List<Signal>();
                    List<Parameter> parameters = new List<Parameter>();
                    foreach (util_ips.signal_info info in util_ips.SignalList(ipsHostNode, ipsHostName))
                    {
                        IpsUnit unit = info.unit;
                        if (info.is_param)
                            parameters.Add(new Parameter(this, info.name, unit, info.signo, info.settable ? new ParamInfo(unit, info.dflt_val, info.min_val, info.max_val) : null));
                        else
                        {
                            // The list carries the current value; it is taken without an event.
                            Signal signal = new Signal(this, info.name, unit, info.signo);
                            signal.InternalUpdateNoEvent(info.value, DateTime.Now);
                            signals.Add(signal);
                        }
                    }
                    _parameters = parameters.ToArray();
                    _signals = signals.ToArray();
                    foreach (Parameter parameter in _parameters)
                        parameter.ForceReadValue();
                }
                return _signals != null;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
