using System.Net;
using ici.abbr;

namespace ici.ips
{
    /// <summary>
    /// main class in the ici.ips namespace and represents an IPS device.
    /// </summary>
    public class IPS : System.IDisposable
    {
        /// <summary>
        /// Created lazily on first access to the Purger property and kept for the life of this
        /// instance.
        /// </summary>
        private Purger _purger = null; // Purger instance associated this device Instance 070714

        // added to support multiple device instances 100714 ->
        #region private member variables
        public readonly IciNode MainNode;       // reference to IPS Node object that IPS Class attached to. 300714 ->
        #endregion

        #region Events
        /// <summary>
        /// The public events below only see notifications whose node is this unit's main node or
        /// belongs to it, because the client node is shared by every IPS instance.
        /// </summary>
        public event OnLogMessageDelegate OnLogMessage;
        public event OnElogMessageDelegate OnElogMessage;
        public event OnDeviceCreateDelegate OnDeviceCreate;
        public event OnDeviceChangedDelegate OnDeviceChanged;
        private event OnStateChangeDelegate _onStateChange;
        /// <summary>
        /// Explicit accessors over a private event so the handler can test and invoke the backing
        /// delegate; state changes are relayed only for the main node itself, not for child nodes.
        /// </summary>
        public event OnStateChangeDelegate OnStateChange
        {
            add {
                _onStateChange += value;
            }
            remove {
                _onStateChange -= value;
            }
        }
        #endregion

        #region initialization and destruction of IPS Class instance
        /// <summary>
        /// Constructor for IPS class instance
        /// </summary>
        public IPS(IPAddress target)
        {
            // Handlers are attached before Connect so events raised while the connection is set up
            // are not lost. Each IPS adds its own handlers to the shared client node, so Dispose
            // must remove them or this instance stays reachable and keeps filtering events.
            IciClientNode.Instance.OnDeviceChanged += new OnDeviceChangedDelegate(_client_OnDeviceChanged);
            IciClientNode.Instance.OnLogMessage += new OnLogMessageDelegate(_client_OnLogMessage);
            IciClientNode.Instance.OnStateChange += new OnStateChangeDelegate(_client_OnStateChange);
            IciClientNode.Instance.OnDeviceCreate += new OnDeviceCreateDelegate(_client_OnDeviceCreate);
            IciClientNode.Instance.OnElogMessage += new OnElogMessageDelegate(_client_OnElogMessage);

            DRAVEVIO.Robotics.Paint.Logging.Log.Msg((DRAVEVIO.Robotics.Paint.Logging.Log.Severity)8, target.ToString(), "Connecting to IPS @ {0}", target);

            // initiate the IPS connection to new Host Node to IPS interface software -> 300714
            MainNode = IciClientNode.Instance.Connect(target);
        }

        /// <summary>
        /// Parsed again on every read; throws if the node's address text is not a valid IP address.
        /// </summary>
        public IPAddress Address { get { return IPAddress.Parse(MainNode.Address); } }

        /// <summary>
        /// get device array from connected node and cast it into Device type -> 010814
        /// </summary>
        public Device[] Devices { get { return IciClientNode.Instance.GetDevicesFromNode(MainNode); } }

        /// <summary>
        /// Purger object is IPS Device containing Purger information 070714
        /// </summary>
        public Purger Purger
        {
            // Not locked, so two threads reading this for the first time at once can each create a
            // Purger.
            get {
                if (_purger == null) {
                    _purger = new Purger(this);
                }
                return _purger;
            }
        }
        
        public string PathToIndexFiles {
            get { return FilePath.GetFrom(MainNode, FilePath.PathType.IndexPath); }
        }

        public void Dispose()
        {
            // Removing a new delegate works because delegate equality compares target and method,
            // so it matches the one added in the constructor.
            IciClientNode.Instance.OnLogMessage -= new OnLogMessageDelegate(_client_OnLogMessage);
            IciClientNode.Instance.OnStateChange -= new OnStateChangeDelegate(_client_OnStateChange);
            IciClientNode.Instance.OnDeviceCreate -= new OnDeviceCreateDelegate(_client_OnDeviceCreate);
            IciClientNode.Instance.OnDeviceChanged -= new OnDeviceChangedDelegate(_client_OnDeviceChanged);
            IciClientNode.Instance.OnElogMessage -= new OnElogMessageDelegate(_client_OnElogMessage);

            // Disconnect comes after the handlers are removed, so no event for this node reaches a
            // disposed instance.
            IciClientNode.Instance.Disconnect(MainNode);
        }
        #endregion

        #region finding devices
        /// <summary>
        /// get an instance of a device which exists on main host node and has a specific short name - > 010814
        /// </summary>
        public Device GetDevice(string shortName) { return IciClientNode.Instance.GetDevice(MainNode, shortName); }

        /// <summary>
        /// get a devices instances array from connected node
        /// </summary>
        public Device[] GetDevicesOfType(string domain) { return IciClientNode.Instance.GetDevicesOfTypeFromNode(MainNode, domain); }
        #endregion

        #region comparison utility
        /// <summary>
        /// return a string identifying the connected main node -> 020814
        /// </summary>
        public override string ToString()
        {
            // Uses FullAddress rather than Address, so instances on different nodes give different
            // strings.
            return "IPS:" + MainNode.FullAddress;
        }
        #endregion

        /// <summary>
        /// gets curve devices from connected device instance
        /// </summary>
        public System.Collections.Generic.IList<Device> GetXYCurveDevices()
        {
            return XYCurve.GetCurveOwnersFrom(MainNode);
        }

        public Calibrator[] Calibrators { get { return Calibrator.GetCalibrators(MainNode); } }


        #region Internal Methods
        /// <summary>
        /// A null node throws here, because BelongsTo is called on it.
        /// </summary>
        private bool IsHostOrChildNode(IciNode node)
        {
            if (MainNode != null && node.BelongsTo(MainNode)) return true;
            else return false;
        }

        private void _client_OnLogMessage(IciNode node, LogMessage msg)
        {
            if (IsHostOrChildNode(node) && OnLogMessage != null)
                OnLogMessage(node, msg);
        }

        private void _client_OnElogMessage(IciNode node, ElogMessage msg)
        {
            if (IsHostOrChildNode(node) && OnElogMessage != null)
                OnElogMessage(node, msg);
        }

        private void _client_OnDeviceCreate(Device dev)
        {
            if (IsHostOrChildNode(dev.ipsHostNode) && OnDeviceCreate != null)
                OnDeviceCreate(dev);
        }

        private void _client_OnDeviceChanged(Device dev)
        {
            if (IsHostOrChildNode(dev.ipsHostNode) && OnDeviceChanged != null)
                OnDeviceChanged(dev);
        }


        private void _client_OnStateChange(IciNode node, NodeState newState, NodeState oldState)
        {
            // Reference equality: only the main node's own transitions pass, unlike the log and
            // device events, which also accept child nodes.
            if (node == MainNode && _onStateChange != null)
            {
                _onStateChange(node, newState, oldState);
            }
        }
        #endregion
    }
}
