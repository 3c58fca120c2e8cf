using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers.EventLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System.ComponentModel;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
    /// <summary>
    /// EventHandler to handle controller state changed.
    /// </summary>
    /// <param name="controller">Controller</param>
    /// <param name="state">State of the controller</param>
    public delegate void StateChangedEventHandler(IController controller, ControllerState state);

    /// <summary>
    /// EventHandler to handle controller connection changed.
    /// </summary>
    /// <param name="controller">Controller</param>
    /// <param name="connected">Controller connected or not</param>
    public delegate void ConnectionChangedEventHandler(IController controller, bool connected);

    /// <summary>
    /// Controller interface.
    /// </summary>
    public interface IController : IDisposable, IMachineElement
    {
        /// <summary>
        /// The controller property with the given name, e.g. "RobotSerial".
        /// </summary>
        object GetProperty(string name);

        /// <summary>
        /// Represents the Event that should run when the controller state has changed.
        /// </summary>
        event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Represents the Event that should run when the controller connection has changed.
        /// </summary>
        event ConnectionChangedEventHandler ConnectionChanged;

        /// <summary>
        /// Software version of controller.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// System name of controller.
        /// </summary>
        string SystemName { get; }

        /// <summary>
        /// Id of controller.
        /// </summary>
        string SystemID { get; }

        /// <summary>
        /// Type (S4, S4CPlus, IRC5) of controller.
        /// </summary>
        string TypeName { get; }

        /// <summary>
        /// Controller connection state (online/offline).
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Gets/Sets the controller clock.
        /// </summary>
        DateTime DateTime { get; set; }

        /// <summary>
        /// Base frame of controller.
        /// </summary>
        Transformation BaseFrame { get; }

        /// <summary>
        /// State of controller.
        /// </summary>
        ControllerState State { get; }

        /// <summary>
        /// Mode of controller.
        /// </summary>
        ControllerMode Mode { get; }

        /// <summary>
        /// DataServer of controller.
        /// </summary>
        IDataServer DataServer { get; }

        /// <summary>
        /// Replica of controller used for file I/O.
        /// </summary>
        IReplica Replica { get; }

        /// <summary>
        /// EventLog of controller.
        /// </summary>
        IEventLog EventLog { get; }

        /// <summary>
        /// Mastership of controller.
        /// </summary>
        IMastership Mastership { get; }

        /// <summary>
        /// Available mechanical options of controller.
        /// </summary>
        IList<string> Options { get; }

        /// <summary>
        /// The machine is the direct parent of this controller part of the plant structure.
        /// </summary>
        IMachine ParentMachine { get;  }

        /// <summary>
        /// The string explains why the controller is not connected
        /// Only used for presentation
        /// </summary>
        string ConnectionStatus { get;  }

        /// <summary>
        /// Restarts the controller.
        /// Use with caution...
        /// </summary>
        bool Restart();

        /// <summary>
        /// Login on controller.
        /// </summary>
        void Login(string user, string password);


        /// <summary>
        /// Retrieves a service (for example a process) for this controller
        /// </summary>
        /// <typeparam name="T"> The service type to return</typeparam>
        /// <param name="machine"> The machine</param>
        /// <param name="paint"> The paint</param>
        /// <returns> The service to return</returns>
        T GetService<T>(IMachine machine, IPaint paint);

    }

    /// <summary>
    /// Mastership interface.
    /// </summary>
    public interface IMastership
    {
        /// <summary>
        /// Mastership info of RobView.
        /// True if RobView is the current master.
        /// </summary>
        bool IsMaster { get; }

        /// <summary>
        /// Mastership info of controller.
        /// Returns the current master.
        /// </summary>
        string CurrentMaster { get; }

        /// <summary>
        /// RobView tries to get master rights for the controller.
        /// </summary>
        /// <returns>Granted or Rejected</returns>
        MasterResult RequestMaster();

        /// <summary>
        /// Releases the RobView master right of the controller.
        /// </summary>
        void ReleaseMaster();
    }

    /// <summary>
    /// Number of mastership.
    /// </summary>
    public enum MasterResult
    {
        /// <summary>
        /// Granted is 0, so a default MasterResult reads as granted.
        /// </summary>
        Granted,
        Rejected
    }

    /// <summary>
    /// The ControllerMode enumeration indicates the controller mode.
    /// </summary>
    public enum ControllerMode
    {
        /// <summary>
        /// The State attribute gives the status color for each mode, and Description gives its
        /// display text.
        /// </summary>
        [State(StateColor.Unknown)]
        [Description("Unknown")]
        Unknown = 0,
        [State(StateColor.Green)]
        [Description("Automatic")]
        Auto = 1,
        [State(StateColor.Yellow)]
        [Description("Manual")]
        Manual = 2,
        [State(StateColor.Yellow)]
        [Description("Manual Full Speed")]
        ManualFullSpeed = 3
    }

    /// <summary>
    /// State of the controller.
    /// Can be a combination of the listed states.
    /// </summary>
    [Flags]
    public enum ControllerState
    {
        /// <summary>
        /// Although the enum is marked Flags, the values 1 to 6 are an ordinal state code kept in
        /// the low 7 bits, selected with StateMask. MotorsOn (3) equals Init | MotorsOff, so test
        /// with (state &amp; StateMask) == value and not with HasFlag.
        /// </summary>
        [State(StateColor.Unknown)]
        [Description("Unknown State")]
        Unknown = 0x0000,
        [State(StateColor.Red)]
        [Description("Disabled")]
        Disabled = 0x0007,
        [State(StateColor.Green)]
        [Description("Ready")]
        Ready = 0x0008,
        [State(StateColor.Green)]
        [Description("Run Chain OK")]
        RunChainOk = 0x0009,
        [State(StateColor.Green)]
        [Description("Program Running")]
        ProgramRunning = 0x000A,
        [State(StateColor.Yellow)]
        [Description("Pause External")]
        PauseExternal = 0x000B,
        [State(StateColor.Green)]
        [Description("Continue Running")]
        ContinueRunning = 0x000C,
        [State(StateColor.Yellow)]
        [Description("Inititalizing")]
        Init = 0x0001,
        [State(StateColor.Red)]
        [Description("Motors Off")]
        MotorsOff = 0x0002,
        [State(StateColor.Green)]
        [Description("Motors On")]
        MotorsOn = 0x0003,
        [State(StateColor.Red)]
        [Description("Guard Stop")]
        GuardStop = 0x0004,
        [State(StateColor.Red)]
        [Description("Emergency Stop")]
        EmergencyStop = 0x0005,
        [State(StateColor.Red)]
        [Description("System failure")]
        SysFail = 0x0006,
        /// <summary>
        /// This is a mask for extracting the state code and is not a state of its own.
        /// </summary>
        [State(StateColor.Yellow)]
        [Description("State Mask")]
        StateMask = 0x7F,

        /// <summary>
        /// A separate bit outside StateMask that can be combined with any state code, for example
        /// EmergencyStop | NotAcknowledged = 0x85.
        /// </summary>
        [Description("E-stop Not Acknowledged")]
        [State(StateColor.Yellow)]
        NotAcknowledged = 0x80
    }
}
