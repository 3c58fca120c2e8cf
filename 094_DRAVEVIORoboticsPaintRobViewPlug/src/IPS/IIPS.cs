using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// Represents the connection between RobView and IPS if it is connected
    /// </summary>
    /// <param name="ips">The IPS</param>
    /// <param name="connected">If it is connected, True else False</param>
    public delegate void ConnectionChangedEventHandler(IIPS ips, bool connected);

    /// <summary>
    /// Delegate for elog message
    /// </summary>
    /// <param name="sender">The sender of the event</param>
    /// <param name="msg">The elog message</param>
    public delegate void ElogMessageDelegate(IIPS sender, IElogMessage msg);

    /// <summary>
    /// The delegate for events for IPS ready state change
    /// </summary>
    /// <param name="sender">The IPS that is ready or not</param>
    /// <param name="ipsReady">The new state</param>
    public delegate void IPSReadyStateChangedDelegate(IIPS sender, bool ipsReady);

    /// <summary>
    /// The delegate for events when the IPS configuration has been analysed
    /// </summary>
    /// <param name="sender">The IPS whose configuration was analysed</param>
    public delegate void IPSConfigAnalysedDelegate(IIPS sender);

    /// <summary>
    /// The delegate for parameter file change events
    /// </summary>
    /// <param name="sender">The IPS the parameter file belongs to</param>
    /// <param name="parameterFile">The changed parameter file</param>
    public delegate void ParameterFileChangeDelegate(IIPS sender, IParameterFile parameterFile);

    /// <summary>
    /// Represents an (IPS) module
    /// </summary>
    public interface IIPS : IDisposable, IMachineElement
    {
        /// <summary>
        /// Event for new incoming Elog messages
        /// </summary>
        event ElogMessageDelegate ElogMessage;

        /// <summary>
        /// The life-cycle monitoring items of the IPS.
        /// </summary>
        IList<ILcmItem> LcmItems { get; }

        /// <summary>
        /// How long the process interface board has been powered.
        /// </summary>
        TimeSpan GetPibUpTime();

        /// <summary>
        /// When the process interface board was started.
        /// </summary>
        DateTime GetPibStartUpTime();

        /// <summary>
        /// Event that is triggered when the IPS configuration has been analysed
        /// </summary>
        event IPSConfigAnalysedDelegate OnConfigAnalysed;

        /// <summary>
        /// Event that is triggered when the IPS connection changes
        /// </summary>
        event ConnectionChangedEventHandler ConnectionChanged;

        /// <summary>
        /// Event that is triggered when the IPS ready state changes
        /// </summary>
        event IPSReadyStateChangedDelegate IPSReadyStateChanged;

        /// <summary>
        /// A state indicating if RobView is inside the IPS network
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// The reason why the IPS is connected or not, only used for presentation
        /// </summary>
        string ConnectionStatus { get; }

        /// <summary>
        /// Returns True when IPS Devices, Brush etc. are ready to be used
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// The network node root element at a network level
        /// </summary>
        INode Node { get; }

        /// <summary>
        /// The IDataServer associated with this IPS can read/write any signal and control the node
        /// </summary>
        IDataServer DataServer { get; }

        /// <summary>
        /// The replicator associated with this IPS can read packaging files and network config files, and maybe other
        /// </summary>
        IReplica Replica { get; }

        /// <summary>
        /// All devices defined in the IPS
        /// </summary>
        IList<IDevice> Devices { get; }

        /// <summary>
        /// All applicators defined in the IPS
        /// </summary>
        IList<IApplicator> Applicators { get; }

        /// <summary>
        /// All brush devices defined in the IPS
        /// </summary>
        IList<IBrushDevice> BrushDevices { get; }

        /// <summary>
        /// All parameter files defined in the IPS
        /// </summary>
        IList<IParameterFile> ParameterFiles { get; }

        /// <summary>
        /// Find Device by  its name
        /// </summary>
        /// <param name="name">Search for name, full name and alias</param>
        /// <returns>IDevice or null if not found</returns>
        IDevice FindDeviceByName(string name);

        /// <summary>
        /// Sends a command to the IPS network, 
        /// commands are described in IPS documentation
        /// full command string is used, see other methods!
        /// </summary>
        /// <param name="command">The command</param>
        /// <param name="reply">A reply from the node</param>
        /// <returns>True if the command succeeeded, false otherwise</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SendCommand(string command, out string reply);

        /// <summary>
        /// The version of IPS Studio on which the IPS was packaged
        /// </summary>
        Version Version { get;  }

        /// <summary>
        /// Get path to PackageIndex and ControlApplication.xml currently loaded 
        /// which latter can be deleted by plugin like MCM to refresh IPS network config files, 
        /// ie. not IPSConfiguration.xml (LocalMachine that don't has packages may use the one from Default folder)
        /// </summary>
        string PathToIndexFiles { get; }

        /// <summary>
        /// The machine is the direct parent of this device part of the plant structure.
        /// </summary>
        IMachine ParentMachine { get; }
    }

    /// <summary>
    /// A signal inside an IPS, a common one like paint.pressure etc. or a vendor specific signal
    /// </summary>
    public interface IIPSSignal
    {
        /// <summary>
        /// Delegate that is called when the signal changes
        /// </summary>
        event SignalChangedDelegate ValueChanged;

        /// <summary>
        /// Delegate that is called when the signal changes
        /// </summary>
        event SignalBulkChangedDelegate ValueBulkChanged;
        
        /// <summary>
        /// The name of the signal
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get or set the value of the signal
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Returns null if Device Node is not OK, or signal is not OK returns DateTime when
        /// signal was last updated
        /// </summary>
        DateTime? Timestamp { get; }

        /// <summary>
        /// Returns null if Device Node is not OK, or signal is not OK returns a TimeSpan object which can be used
        /// to determinate the source signal has been stopped for a l
        /// </summary>
        TimeSpan? Age { get; }

        /// <summary>
        /// Get/Set the unit of the measurement, can contain anything
        /// </summary>
        string Unit { get; }
    }

    /// <summary>
    /// A paramter of a device
    /// </summary>
    public interface IParameter : IIPSSignal
    {
        /// <summary>
        /// Minimum avaiable value of the parameter
        /// </summary>
        object Min { get; }

        /// <summary>
        /// Maximum available value of the parameter
        /// </summary>
        object Max { get; }

        /// <summary>
        /// The device to which the parameter belongs to
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// The MAC ID of the device the parameter belongs to.
        /// </summary>
        int MacID { get; }
    }

    /// <summary>
    /// Represents a IPS Parameter file
    /// </summary>
    public interface IParameterFile : IDisposable
    {
        /// <summary>
        /// An event that is triggered when parameters change in the file
        /// </summary>
        event ParameterFileChangeDelegate OnParameterFileChanged;

        /// <summary>
        /// The file name of the parameter file
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns all IParameters in the file, and any within it's containers
        /// </summary>
        IList<IParameter> Parameters { get; }

        /// <summary>
        /// Save parameter file, all selections made will be backed up on the persist peservable model
        /// </summary>
        /// <returns>True if success</returns>
        bool Save();

        /// <summary>
        /// Sets the file as Active
        /// </summary>
        /// <returns>True if success</returns>
        bool Activate();
    }

    /// <summary>
    /// Base interface for an IPS node
    /// </summary>
    public interface INode
    {
        /// <summary>
        /// The ip-address
        /// </summary>
        string Address { get; }

        /// <summary>
        /// Node ports that above modules are connected to
        /// </summary>
        IEnumerable<IPort> Ports { get; }

        /// <summary>
        /// The state of the node
        /// </summary>
        NodeState State { get; }

        /// <summary>
        /// The module information in the node.
        /// </summary>
        IEnumerable<IModuleInfo> ModuleInfos { get; }

        /// <summary>
        /// The full address path of the node
        /// </summary>
        string FullAddressPath { get; }

        /// <summary>
        /// returns true if this node has a config xml that has been correctly loaded 
        /// comparing primary key attributes like address, macid and id and largely used when
        /// calling DataProxyService.QueryServer(lan, String.Format(IPSDataServer.QueryNodeId, Address));
        /// or same with MacId. If false, some iterative build of curves  has failed. 
        /// </summary>
        bool ConfigLoadedCorrectly();

        /// <summary>
        /// similar to above but checks if node and all devices beneath got loaded configs
        /// </summary>
        bool ConfigLoadedCorrectlyCheckChildren();

    }

    /// <summary>
    /// Represents a port that other modules are connected to
    /// </summary>
    public interface IPort
    {
        /// <summary>
        /// the parent
        /// </summary>
        INode HostNode { get; }

        /// <summary>
        /// The port name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The network type
        /// </summary>
        string NetworkType { get; }

        /// <summary>
        /// The nodes connected
        /// </summary>
        IEnumerable<INode> Nodes { get; }
    }

    /// <summary>
    /// The node state
    /// </summary>
    public enum NodeState
    {
        /// <summary>
        /// Unavailable is 0, so a node state that was never set reads as unavailable and not as
        /// offline.
        /// </summary>
        Unavailable,
        Online,
        Offline,
        Deleted,
        LoadingConfig,
        ErrorInConfig,
        /// <summary>A node answers in place of the configured one.</summary>
        Replaced,
        /// <summary>The node address is held by more than one node.</summary>
        Duplicated
    }

    /// <summary>
    /// Used to categorize the elog messages. 
    /// </summary>
    public enum InfoCategory
    {
        /// <summary>
        /// Contains information about the installed devices.
        /// </summary>
        Application,
        /// <summary>
        /// Contains information about library.
        /// </summary>
        Library,
        /// <summary>
        /// Contains information about firmware.
        /// </summary>
        Firmware,
        /// <summary>
        /// contains information about hardware.
        /// </summary>
        Hardware,
        /// <summary>
        /// contains information about system.
        /// </summary>
        System,
        /// <summary>
        /// contains information about vendor.
        /// </summary>
        Vendor,
        /// <summary>
        /// contains information about undefined.
        /// </summary>
        UNDEFINED
    }

    /// <summary>
    /// Module Information object. Each module object hold such specific information about itself. 
    /// Used to identify all the units in the IPS net. for example not defined, graco pneumatic...
    /// </summary>
    public interface IModuleInfo
    {
        /// <summary>
        /// Each category has it's own integer value.
        /// </summary>
        InfoCategory Category { get; }

        /// <summary>
        /// Name of the unit.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Version number.
        /// </summary>
        Version Version { get; }
    }
}
