using System;
using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Progress information of a backup.
    /// </summary>
    public struct BackupEventInfo
    {
        /// <summary>
        /// True if the backup is finished.
        /// </summary>
        public bool Finished;
        /// <summary>
        /// Sequence number.
        /// </summary>
        public int SequenceNo;
    }

    /// <summary>
    /// Information about a configuration attribute.
    /// </summary>
    public struct CfgAttributeInfo
    {
        /// <summary>
        /// True if the attribute is mandatory.
        /// </summary>
        public bool Mandatory;
        /// <summary>
        /// Attribute size.
        /// </summary>
        public int Size;
        /// <summary>
        /// Initial value.
        /// </summary>
        public object Initial;
        /// <summary>
        /// Maximum value.
        /// </summary>
        public object Max;
        /// <summary>
        /// Minimum value.
        /// </summary>
        public object Min;
        /// <summary>
        /// Unit.
        /// </summary>
        public object Unit;
    }

    /// <summary>
    /// Controller type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ControllerType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Real controller
        /// </summary>
        Real = 1,
        /// <summary>
        /// Virtual controller
        /// </summary>
        Virtual = 2,
    }

    /// <summary>
    /// An object bound to a controller.
    /// </summary>
    internal interface IControllerBoundObject
    {
        /// <summary>
        /// Called to set the object up for its controller; the shown code does not tie this to
        /// logon or connection events.
        /// </summary>
        void Init();

        /// <summary>
        /// The completed flag separates a finished logoff from one still in progress; implementers
        /// should handle both values.
        /// </summary>
        void HandleLogoff(bool completed);

        /// <summary>
        /// As with logoff, completed is false while the logon is still in progress and true once it
        /// has finished.
        /// </summary>
        void HandleLogon(bool completed);

        /// <summary>
        /// Receives the new connection state; it may arrive while a logon or logoff is still in
        /// progress.
        /// </summary>
        void HandleConnectionChanged(bool connected);

        /// <summary>
        /// The controller this object is bound to; the property is read-only, so an implementer
        /// fixes the binding itself.
        /// </summary>
        ControllerInternal ControllerInternal
        {
            get;
        }
    }

    /// <summary>
    /// Adapter for reading and writing a data value.
    /// </summary>
    public interface IDataAdapter
    {
        /// <summary>
        /// Returns the value as a string; the caller parses it.
        /// </summary>
        string Get();

        /// <summary>
        /// The log flag is passed to the implementer, which decides whether the write is logged.
        /// </summary>
        void Set(string value, bool log);
    }

    /// <summary>
    /// Adapter for inter process communication queues.
    /// </summary>
    public interface IIpcAdapter
    {
        /// <summary>
        /// Packages may be larger than single messages; query both limits instead of assuming one.
        /// </summary>
        int GetMaxPackageSize();

        int GetMaxMessageSize();

        string GetQueueName(short id);

        short GetQueueId(string name);

        /// <summary>
        /// Sizes are short, so the queue length and message size are each capped at 32767.
        /// </summary>
        short CreateQueue(string name, short queueSize, short messageSize);

        void DeleteQueue(short id);

        /// <summary>
        /// Every result comes back through out parameters; size gives the valid byte count, which
        /// may be less than the buffer length.
        /// </summary>
        void Receive(int timeout, short id, out byte[] buffer, out int size, out short senderId, out short cmd, out short msgType, out short userDef, out int userData);

        void Send(short id, short destinationId, byte[] buffer, short command, short type, short userDef, int userData);

        /// <summary>
        /// Sends only the first length bytes of buffer, so a reused larger buffer can be passed
        /// without copying it.
        /// </summary>
        void Send(short id, short destinationId, byte[] buffer, int length, short command, short type, short userDef, int userData);
    }

    /// <summary>
    /// A snapshot of an IO bus.
    /// </summary>
    public struct IOBusData
    {
        /// <summary>
        /// Bus name.
        /// </summary>
        public string Name;
        /// <summary>
        /// Bus type.
        /// </summary>
        public string Type;
        /// <summary>
        /// Physical state.
        /// </summary>
        public IOBusPhysState State;
    }

    /// <summary>
    /// Logical state of an IO bus.
    /// </summary>
    public enum IOBusLogState
    {
        Unknown = 0,
        Stopped = 1,
        Started = 2,
    }

    /// <summary>
    /// Physical state of an IO bus.
    /// </summary>
    public enum IOBusPhysState
    {
        Unknown = 0,
        Halted = 1,
        Running = 2,
        Error = 3,
        Startup = 4,
        Init = 5,
    }

    /// <summary>
    /// Input bits of the panel board.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal enum IOPanelInputMask
    {
        /// <summary>
        /// A bit mask of panel inputs; several bits may be set at once, so test them with bitwise
        /// AND.
        /// </summary>
        None = 0,
        Es1 = 1,
        Es2 = 2,
        SoftEsi = 4,
        En1 = 8,
        En2 = 16,
        Auto1 = 32,
        Auto2 = 64,
        Man1 = 128,
        ManFs1 = 256,
        Man2 = 512,
        ManFs2 = 1024,
        Start = 2048,
        MonPb = 4096,
        As1 = 8192,
        As2 = 16384,
        SoftAsi = 32768,
        Gs1 = 65536,
        Gs2 = 131072,
        SoftGsi = 262144,
        SupEs1 = 524288,
        SupEs2 = 1048576,
        SoftSsi = 2097152,
        Ch1 = 4194304,
        Ch2 = 8388608,
        Enable1 = 16777216,
        /// <summary>
        /// The four Enable2 bits are separate inputs and each must be tested on its own.
        /// </summary>
        Enable2_1 = 33554432,
        Enable2_2 = 67108864,
        Enable2_3 = 134217728,
        Enable2_4 = 268435456,
    }

    /// <summary>
    /// Masked data of an IO unit.
    /// </summary>
    public struct IOUnitData
    {
        /// <summary>
        /// Mask.
        /// </summary>
        public byte mask;
        /// <summary>
        /// Data.
        /// </summary>
        public byte data;
    }

    /// <summary>
    /// Logical state of an IO unit.
    /// </summary>
    public enum IOUnitLogState
    {
        Unknown = 0,
        Disabled = 1,
        Enabled = 2,
    }

    /// <summary>
    /// Physical state of an IO unit.
    /// </summary>
    public enum IOUnitPhysState
    {
        Unknown = 0,
        Deactivated = 1,
        Running = 2,
        Error = 3,
        Unconnected = 4,
        Unconfigured = 5,
        Startup = 6,
        Init = 7,
    }

    /// <summary>
    /// Adapter for browsing objects.
    /// </summary>
    public interface IObjectBrowserAdapter
    {
        List<string> GetChildren();
    }

    /// <summary>
    /// Source of RAPID symbols.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IRapidSymbolSource : IUrlBoundObject, INamedObject
    {
        /// <summary>
        /// The task that owns the symbol source.
        /// </summary>
        RapidTaskInternal Task
        {
            get;
        }

        /// <summary>
        /// Url of the enclosing block, which is separate from the object's own Url.
        /// </summary>
        Url BlockUrl
        {
            get;
        }
    }

    /// <summary>
    /// An object identified by an url.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal interface IUrlBoundObject
    {
        Url Url
        {
            get;
        }
    }

    /// <summary>
    /// Source of weak events.
    /// </summary>
    internal interface IWeakEventSource
    {
        /// <summary>
        /// Drops every registered handler.
        /// </summary>
        void Clear();
    }

    /// <summary>
    /// A snapshot of a RAPID symbol.
    /// </summary>
    public struct RapidSymbolData
    {
        public string Name;
        public SymbolTypes Type;
        public BlockUrl TypeUrl;
        public Url Url;
        /// <summary>
        /// One entry per array dimension, so {3, 4} means a 3 by 4 array.
        /// </summary>
        public int[] Dim;
        public BlockUrl AliasedTypeUrl;
        public SymbolProperties SymbolProperties;
    }

    /// <summary>
    /// A task in the task panel.
    /// </summary>
    public struct TaskPanelItem
    {
        public string TskName;
        public bool MotionTsk;
        public TaskSelectionState state;
    }

    /// <summary>
    /// Selection state of a task in the task panel.
    /// </summary>
    public enum TaskSelectionState
    {
        On = 0,
        Off = 1,
        NA = 2,
    }
}
