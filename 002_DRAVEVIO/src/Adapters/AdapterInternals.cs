using System;
using System.Collections.Generic;
using System.IO;

namespace Adapters
{
    /// <summary>
    /// The event id that identifies the type of event.
    /// </summary>
    public enum EventId
    {

        /// <summary>
        /// RAPID variable changed.
        /// </summary>
        DataChanged = 1,
        /// <summary>
        /// Controller event log message.
        /// </summary>
        EventLogMessageWritten = 5,
        /// <summary>
        /// Task panel execution mode changed.
        /// </summary>
        StateChanged = 10,
        /// <summary>
        /// A io-signal was changed.
        /// </summary>
        IOSignalChanged = 12,
        /// <summary>
        /// Changes to the network scanned appeared.
        /// </summary>
        NetscanChanged = 13,
        /// <summary>
        /// Mechanical unit mode has been changed.
        /// </summary>
        MechUnitModeChanged = 14,
        /// <summary>
        /// Event of controlling the process of validating.
        /// </summary>
        ExecutionChanged = 19,
        /// <summary>
        /// The operating mode of the controller has been changed.
        /// </summary>
        OperatingModeChanged = 65545,
        /// <summary>
        /// The state of system is changed.
        /// </summary>
        LogicalAndPhysicalState = 65554,
        /// <summary>
        /// Master RAPID program has changed.
        /// </summary>
        MasterRapidChanged = 131078,
        /// <summary>
        /// Unit state changed
        /// </summary>
        IOUnitStateBitChanged = 131089,
        /// <summary>
        /// Task enable state changed.
        /// </summary>
        TaskEnabledChanged = 131093,
        /// <summary>
        /// Execution status has changed.
        /// </summary>
        ExecutionStatusChanged = 196610,
        /// <summary>
        /// Task program pointer has changed.
        /// </summary>
        ProgramCounterChanged = 262148,
        /// <summary>
        /// Mechanical unit motion pointer has changed.
        /// </summary>
        MotionPointerChanged = 327683,
        /// <summary>
        /// External connection has changed.
        /// </summary>
        ConnectionChanged = 327688,
        /// <summary>
        /// Configuration database has changed.
        /// </summary>
        MasterCfgChanged = 458759,
        /// <summary>
        /// ExecutionCycle has changed.
        /// </summary>
        ExecutionCycleChanged = 524304,
        /// <summary>
        /// UIInstruction/TPInstruction has changed.
        /// </summary>
        UIInstructionChanged = 589844,
        /// <summary>
        /// Backup Completed
        /// </summary>
        BackupCompleted = 786443,

        /// <summary>
        /// Has no summary like its neighbours; the value is fixed, so it must stay as it is for
        /// events to keep matching this kind.
        /// </summary>
        AutoConditionChanged = 851983,
    }

    /// <summary>
    /// A snapshot of a EventLogMessage.
    /// </summary>
    public struct EventLogMessage
    {
        /// <summary>
        /// Message timestamp.
        /// </summary>
        public DateTime Timestamp;
        /// <summary>
        /// Message Type.
        /// </summary>
        public int MessageType;
        /// <summary>
        /// Debug message id.
        /// </summary>
        public int Id;
        /// <summary>
        /// Number of message arguments, minus 1.
        /// </summary>
        public int Number;
        /// <summary>
        /// Message sequence number.
        /// </summary>
        public int SequenceNumber;
        /// <summary>
        /// Message arguments.
        /// </summary>
        public List<string> Arguments;
    }

    /// <summary>
    /// Life cycle state of an adapter.
    /// </summary>
    public enum AdapterState
    {
        /// <summary>
        /// Adapter is in use.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Adapter is being disposed.
        /// </summary>
        Disposing = 1,
        /// <summary>
        /// Adapter is disposed.
        /// </summary>
        Disposed = 2,
    }

    /// <summary>
    /// Callback for asynchronous controller events.
    /// </summary>
    public delegate void AsyncEventCallback(int status, int pdata, DateTime timestamp);

    /// <summary>
    /// Operating mode that has to be acknowledged.
    /// </summary>
    public enum ControllerAcknowledge
    {
        /// <summary>
        /// Automatic mode.
        /// </summary>
        AutoMode = 0,
        /// <summary>
        /// Manual full speed mode.
        /// </summary>
        ManualFullspeedMode = 1,
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = -1,
    }

    /// <summary>
    /// A condition reported when switching to automatic mode.
    /// </summary>
    public struct ControllerAutoCondition
    {
        /// <summary>
        /// Condition type.
        /// </summary>
        public ControllerAutoConditionType Type;
        /// <summary>
        /// True if the condition may be kept.
        /// </summary>
        public bool AllowKeep;
        /// <summary>
        /// Condition id.
        /// </summary>
        public int Id;
    }

    /// <summary>
    /// Types of conditions reported when switching to automatic mode.
    /// </summary>
    public enum ControllerAutoConditionType
    {
        /// <summary>
        /// Blocked signals.
        /// </summary>
        BlockedSignals = 1,
        /// <summary>
        /// Deactivated tasks.
        /// </summary>
        DeactivatedTasks = 2,
        /// <summary>
        /// Call chain.
        /// </summary>
        CallChain = 3,
        /// <summary>
        /// Speed override.
        /// </summary>
        SpeedOverride = 4,
        /// <summary>
        /// Run mode.
        /// </summary>
        RunMode = 5,
        /// <summary>
        /// Start execute.
        /// </summary>
        StartExecute = 6,
    }

    /// <summary>
    /// Items to include when listing a directory.
    /// </summary>
    public enum FileListIncludes
    {
        /// <summary>
        /// Files.
        /// </summary>
        Files = 1,
        /// <summary>
        /// Directories.
        /// </summary>
        Directories = 2,
    }

    /// <summary>
    /// IO signal types.
    /// </summary>
    public enum IOSignalTypes
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Input.
        /// </summary>
        Input = 1,
        /// <summary>
        /// Output.
        /// </summary>
        Output = 2,
        /// <summary>
        /// Analog.
        /// </summary>
        Analog = 4,
        /// <summary>
        /// Digital.
        /// </summary>
        Digital = 8,
        /// <summary>
        /// Unit.
        /// </summary>
        Unit = 16,
        /// <summary>
        /// Group.
        /// </summary>
        Group = 128,
        /// <summary>
        /// The kinds of signal: a direction and a value type.
        /// </summary>
        DigitalInput = Digital | Input,
        DigitalOutput = Digital | Output,
        AnalogInput = Analog | Input,
        AnalogOutput = Analog | Output,
        GroupInput = Group | Input,
        GroupOutput = Group | Output,
    }

    /// <summary>
    /// A snapshot of a storage device.
    /// </summary>
    public struct StorageDeviceInfo
    {
        /// <summary>
        /// Device name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Device type.
        /// </summary>
        public DriveType Type;
        /// <summary>
        /// True if the device is enabled.
        /// </summary>
        public bool Enabled;
        /// <summary>
        /// True if the device is read only.
        /// </summary>
        public bool ReadOnly;
    }

    /// <summary>
    /// Task events.
    /// </summary>
    public enum TaskEvent
    {
        /// <summary>
        /// Program pointer has changed.
        /// </summary>
        ProgramPointerChanged = 4,
        /// <summary>
        /// Motion pointer has changed.
        /// </summary>
        MotionPointerChanged = 5,
        /// <summary>
        /// No event.
        /// </summary>
        None = 255,
    }

    /// <summary>
    /// Load modes for task programs and modules.
    /// </summary>
    [Flags]
    public enum TaskLoadModes
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,
        /// <summary>
        /// Add.
        /// </summary>
        Add = 1,
        /// <summary>
        /// Replace.
        /// </summary>
        Replace = 2,
        /// <summary>
        /// S4 format.
        /// </summary>
        S4 = 16,
        /// <summary>
        /// S5 format.
        /// </summary>
        S5 = 32,
    }
}
