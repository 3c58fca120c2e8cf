/*
 * Declares, across several namespaces, the delegates, interfaces and enums that a host application
 * and its plugins share for a paint-robot plant; none of the types has a method body. A plant
 * structure holds cells, cells hold machines laid out on a grid, and a machine exposes its
 * controller, IPS, servers and processes, with the paint process as the widest surface. The paint
 * process reaches materials, programs, option codes, the job queue, conveyor, status and a command
 * channel. Several status enums pair each member with a display description and a StateColor
 * through StateAttribute.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Navigation
{
    /// <summary>
    /// Raised with the item that navigation has moved to; the element type is chosen by each user
    /// of the delegate.
    /// </summary>
    public delegate void NavigationEventHandler<T>(T currentItem);
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure
{
    public delegate void CellLayoutChangeDelegate();
    /// <summary>
    /// Passes the machine, the object whose connection changed and the new state, with true meaning
    /// connected.
    /// </summary>
    public delegate void ConnectionChangedDelegate(IMachine sender, object content, bool connected);
    /// <summary>
    /// Generic add/remove notification; IMachine uses it with the machine as P and the created or
    /// removed controller, IPS, server or process as T.
    /// </summary>
    public delegate void ContentChange<P, T>(P element, T content);
    public delegate void ContentChangedDelegate(IMachine sender);
    public delegate void ElementChange(IElement element);
    public interface ICell : IElement, IDisposable
    {
        IList<IMachine> Machines { get; }
        ICellLayout Layout { get; }
    }
    /// <summary>
    /// Grid placement of a cell's machines; MachineLocations maps each machine to its column and
    /// row, and Rows and Columns give the grid size.
    /// </summary>
    public interface ICellLayout
    {
        event CellLayoutChangeDelegate OnLayoutChanged;
        IDictionary<IMachine, IMachineLocation> MachineLocations { get; }
        int Rows { get; }
        int Columns { get; }
        /// <summary>
        /// Takes the column first and the row second, the reverse of IBasePlate.GetAddress, so
        /// check argument order when moving code between the two.
        /// </summary>
        IMachine GetMachineAtLocation(int col, int row);
    }
    public interface IElement : IDisposable
    {
        IElement Parent { get; }
        string ID { get; }
        string Name { get; }
        string FolderId { get; }
        string TypeName { get; }
        string Description { get; }
        Image Image { get; }
        object Tag { get; set; }
        /// <summary>
        /// Looks up a child element by name and type; the parameter is also called Name, like the
        /// property, but here it is the search key.
        /// </summary>
        T GetElement<T>(string Name);
        IList<T> GetAllElements<T>();
    }
    public interface IMachine : IElement, IDisposable
    {
        /// <summary>
        /// Summary health of the machine; see MachineState, whose zero value is Green.
        /// </summary>
        MachineState MachineState { get; }
        event ConnectionChangedDelegate ConnectionChanged;
        event IPSReadyStateChangedDelegate IPSReadyStateChanged;
        event ContentChangedDelegate ContentChanged;
        /// <summary>
        /// Each created/removed pair reports the machine and the part that appeared or went away,
        /// so a subscriber can keep its own list in step with Controller, IPS and Servers.
        /// </summary>
        event ContentChange<IMachine, Controllers.IController> ControllerCreated;
        event ContentChange<IMachine, Controllers.IController> ControllerRemoved;
        event ContentChange<IMachine, IPS.IIPS> IPSCreated;
        event ContentChange<IMachine, IPS.IIPS> IPSRemoved;
        event ContentChange<IMachine, Servers.IServer> ServerCreated;
        event ContentChange<IMachine, Servers.IServer> ServerRemoved;
        event ContentChange<IMachine, Process.IProcess> ProcessCreated;
        /// <summary>
        /// Returns a bool, so callers learn whether the controller became ready rather than
        /// receiving the controller; read Controller afterwards.
        /// </summary>
        bool WaitForControllerReady();
        Controllers.IController Controller { get; }
        IPS.IIPS IPS { get; }
        IList<Servers.IServer> Servers { get; }
        /// <summary>
        /// EditorBrowsableState.Never hides the member from IntelliSense only; it stays public and
        /// callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        string PlantStructurePath { get; }
        Process.Processes Processes { get; }
        /// <summary>
        /// Generic lookup of a process by type, e.g. GetProcess&lt;Process.Paint.IPaint&gt;() for
        /// the paint process.
        /// </summary>
        T GetProcess<T>();
        Replicator.IReplica GetReplica(string replicaId);
        void SetControllerStartupCompleted();
        /// <summary>
        /// Unlike IPlugin.GetService, this returns T directly and is scoped by a paint process
        /// argument.
        /// </summary>
        T GetService<T>(Process.Paint.IPaint paint);
    }
    public interface IMachineElement
    {
        string IPAddress { get; }
        string Name { get; }
        Image Image { get; }
    }
    public interface IMachineLocation
    {
        /// <summary>
        /// Both coordinates are settable, so a location object can be moved without replacing the
        /// dictionary entry in ICellLayout.MachineLocations.
        /// </summary>
        int Column { get; set; }
        int Row { get; set; }
    }
    public delegate void IPSReadyStateChangedDelegate(IMachine sender, IPS.IIPS ips, bool ready);
    public interface IPlantStructure : IElement, IDisposable
    {
        event ElementChange ElementCreated;
        event ElementChange ElementRemoved;
        /// <summary>
        /// Settable, so the active cell can be switched through the plant structure itself.
        /// </summary>
        ICell ActiveCell { get; set; }
        string Path { get; }
        Selectors.ISelector Selector { get; }
        /// <summary>
        /// Finds a machine by a server name string rather than by element ID.
        /// </summary>
        IMachine GetMachine(string serverName);
    }
    /// <summary>
    /// Same first four names as StateColor but a separate type; default(MachineState) is Green
    /// because Green is 0, so an unset value reads as healthy.
    /// </summary>
    public enum MachineState
    {
        Green,
        Yellow,
        Red,
        Gray
    };
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors
{
    public interface IMachineSelector
    {
        /// <summary>
        /// Raised when the selection changes; SetSelected is the way to change it from code.
        /// </summary>
        event EventHandler<MachineSelectorEventArgs> SelectedChangedEvent;
        IMachine Selected { get; }
        void SetSelected(IMachine machine);
    }
    public interface ISelector
    {
        /// <summary>
        /// Show and Hide take the requesting object as sender, and Show hands back the selector
        /// whose Selected and event the caller then uses.
        /// </summary>
        IMachineSelector ShowMachineSelector(object sender);
        void HideMachineSelector(object sender);
        IMachineSelector GetMachineSelector();
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins
{
    public interface IPlugin
    {
        string Name { get; }
        string GroupName { get; }
        Image Image { get; }
        Type AppType { get; }
        /// <summary>
        /// Settable, so the host can attach or replace a plugin's tool strip after the plugin is
        /// built.
        /// </summary>
        ToolStrip Menu { get; set; }
        bool Excluded { get; }
        GUI.IQuickLaunchItem QuickLaunchItem { get; }
        GUI.ITopBarStatusIcon TopBarStatusIcon { get; }
        /// <summary>
        /// Settable, unlike most plugin properties; it sits beside CloseOrHide, which can close or
        /// hide the plugin.
        /// </summary>
        bool KeepAlive { get; set; }
        bool HiddenByUAS { get; }
        void Activate(object sender, ActivationData activationData);
        void CloseOrHide();
        /// <summary>
        /// Returns object rather than T, so callers must cast the result, e.g.
        /// (IFoo)plugin.GetService&lt;IFoo&gt;().
        /// </summary>
        object GetService<T>();
    }
    public interface IPluginStatusBarIcons
    {
        GUI.IStatusBarIcon[] Icons { get; }
        /// <summary>
        /// Add returns the created icon; keep that reference, since Remove takes the icon object
        /// and not its text.
        /// </summary>
        GUI.IStatusBarIcon Add(string text, string toolTipText, Image image);
        void Remove(GUI.IStatusBarIcon item);
        void RemoveAll();
        void Clear();
    }
    public interface IPlugins
    {
        IPlugin GetPluginByName(string pluginName);
        IList<IPlugin> GetPluginApps();
        /// <summary>
        /// The name overload makes ActivationData optional (null by default); the IPlugin overload
        /// requires it to be passed, even if null.
        /// </summary>
        bool ActivatePlugin(string pluginName, ActivationData activationData = null);
        bool ActivatePlugin(IPlugin plugin, ActivationData activationData);
        IPlugin GetActivePlugin();
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes
{
    /// <summary>
    /// Bit-flag values (1, 2, 4 … 0x80) so options combine, e.g. CreateOnLoad | NeverDestroy = 0x6;
    /// Default is 0x1, so 0 has no name.
    /// </summary>
    [Flags]
    public enum CreationData
    {
        Default = 0x1,
        CreateOnLoad = 0x2,
        NeverDestroy = 0x4,
        Invisible = 0x8,
        ForceCreateGroup = 0x10,
        BuiltIn = 0x20,
        ContextMenu = 0x40,
        V6 = 0x80
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Custom
{
    public interface IDiffViewerInput
    {
        /// <summary>
        /// Property names here start in lower case, unlike the rest of the API; use them as
        /// spelled.
        /// </summary>
        string senderPlugin { get; }
        Replicator.VersionControl.IVersionControlFile leftFile { get; }
        Replicator.VersionControl.IVersionControlFile rightFile { get; }
        Replicator.IReplica replica { get; }
    }
    public interface IUserPlugin
    {
        string FileName { get; }
        string Name { get; }
        string GroupName { get; }
        Image Image { get; }
        Image GroupImage { get; }
    }
    public interface IUserPlugins
    {
        /// <summary>
        /// User plugins are keyed by file name: GetByFilename and Remove both take the fileName
        /// that Add was given.
        /// </summary>
        IUserPlugin Add(string fileName, string pluginName, Image pluginImage, string groupName, Image groupImage);
        IUserPlugin GetByFilename(string fileName);
        void Remove(string fileName);
    }
    public interface IUserScreenContex
    {
        IList<Data.IDataSource> DataSources { get; set; }
    }
    public interface IUserScreens
    {
        IList<string> Views { get; }
        bool InDesignMode { get; }
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process
{
    /// <summary>
    /// Two change-notification shapes: sender only, or sender plus the new value, e.g.
    /// ChangedEventHandler&lt;ICavity, int&gt; passes the cavity and its new material index.
    /// </summary>
    public delegate void ChangedEventHandler<TSender>(TSender sender);
    public delegate void ChangedEventHandler<TSender, TValue>(TSender sender, TValue value);
    public interface IModule
    {
        string Name { get; }
        string Path { get; }
        Replicator.IFile File { get; }
    }
    public interface IOption : IDisposable
    {
        string Name { get; }
    }
    public interface IProcess
    {
        string Description { get; }
        Options Options { get; }
        T GetOption<T>();
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint
{
    public enum BrushMapType
    {
        Material,
        Program,
        Option,
        AdvProgMtrl,
        AdvProgOption,
        AdvMtrlOption
    }
    public enum CavityState
    {
        [Description("Unknown"), StateAttribute(StateColor.Unknown)]
        UNKNOWN = 0,
        [Description("Ready"), StateAttribute(StateColor.Green)]
        READY = 1,
        [Description("Cleaning"), StateAttribute(StateColor.Green)]
        CLEANING = -1,
        [Description("Cleaned"), StateAttribute(StateColor.Green)]
        CLEANED = -2,
        [Description("Loading"), StateAttribute(StateColor.Green)]
        LOADING = -3,
        [Description("Solvent"), StateAttribute(StateColor.Green)]
        SOLVENT = -4,
        [Description("Emy cleaned"), StateAttribute(StateColor.Green)]
        EMY_CLEANED = -5,
        [Description("Pushing solvent"), StateAttribute(StateColor.Green)]
        PUSHING_SOLV = -6,
        [Description("Pushed solvent"), StateAttribute(StateColor.Green)]
        PUSHEDSOLV = -7,
        [Description("Air"), StateAttribute(StateColor.Green)]
        AIR = -8
    }
    public enum ExecutionState
    {
        Unknown,
        Init,
        SystemFailure,
        EmergencyStop,
        EmergencyStopNotAcknowledged,
        MotorsOff,
        Stopped,
        Ready,
        Production
    }
    /// <summary>
    /// A list of mappings that can also be indexed by a mapping-type string; GetAlias resolves an
    /// index to its alias for a given Type.
    /// </summary>
    public interface IAliasMapping : IList<IMapping>
    {
        string GetAlias(Type type, int index);
        /// <summary>
        /// The string key is compared with each mapping's Type property as exposed by IMapping.
        /// </summary>
        IMapping this[string mappingType] { get; }
    }
    public interface IBrushTableIndexMapping
    {
        /// <summary>
        /// Translates one integer index into another; callers pass an index and get the mapped
        /// value.
        /// </summary>
        int this[int index] { get; }
    }
    public interface ICavity
    {
        /// <summary>
        /// Material index and sequence each raise their own event carrying the cavity and the new
        /// value.
        /// </summary>
        event ChangedEventHandler<ICavity, int> MtrlIndexChanged;
        event ChangedEventHandler<ICavity, string> SequenceChanged;

        CavityState State { get; }
        int Index { get; }
        int MtrlIndex { get; }
        string Name { get; }
        string Sequence { get; }
    }
    public interface IConveyor
    {
        event EventHandler ConveyorStateChanged;
        int ObjectsInQueue { get; }
        bool Connected { get; }
        double Position { get; }
        bool WaitWorkObject { get; }
        double Speed { get; }
        int StartWindow { get; }
    }
    /// <summary>
    /// A dictionary from integer index to alias string, with a Type naming the mapping and
    /// MappingChanged to report edits.
    /// </summary>
    public interface IMapping : IDictionary<int, string>
    {
        event MappingChangedDelegate MappingChanged;

        string Type { get; }
        void Save();
    }
    /// <summary>
    /// Index and Alias are settable here, unlike IProgram and IOptionCode, whose members are
    /// read-only.
    /// </summary>
    public interface IMaterial : IComparable
    {
        int Index { get; set; }
        string Alias { get; set; }
    }
    public interface IMaterialChange
    {
        bool CancelMaterialChange();
        bool ResumeMaterialChange();

        IList<ICavity> Cavities { get; }
        event ChangedEventHandler<IMaterialChange> CavityChanged;
        int NoOfCavities { get; }
        /// <summary>
        /// Async counterpart of the Cavities property; await it when the list must not be read on
        /// the calling thread.
        /// </summary>
        System.Threading.Tasks.Task<IList<ICavity>> GetCavitiesAsync();
    }
    public interface IMaterialSupply
    {
        event ChangedEventHandler<object, bool> EnabledChanged;
        event ChangedEventHandler<object, bool> ErrorChanged;

        bool Error { get; }
        bool Enabled { get; }
        void Enable();
        void Disable();
    }
    /// <summary>
    /// Non-generic IEnumerable, so foreach yields object unless the loop variable is typed, e.g.
    /// foreach (IMaterial m in materials), which casts each item.
    /// </summary>
    public interface IMaterials : System.Collections.IEnumerable
    {
       event IMaterialsCollectionChangedDelegate CollectionChangedEvent;

        IMaterial this[int materialIndex] { get; }
        int Count { get; }
        int GetNextIndex();
        bool Contains(IMaterial material);
        IMaterial GetByIndex(int materialIndex);
    }
    public delegate void IMaterialsCollectionChangedDelegate(object sender, System.EventArgs e);
    public interface IOptionCode
    {
        int Index { get; }
        string Alias { get; }
    }
    /// <summary>
    /// Same shape as IPrograms: indexer, GetByIndex, GetNextIndex, add/remove by index or object,
    /// and Save returning whether it succeeded.
    /// </summary>
    public interface IOptionCodes : System.Collections.IEnumerable
    {
        event IOptionCodesCollectionChangedDelegate CollectionChangedEvent;

        IOptionCode this[int optionCodeIndex] { get; }
        int Count { get; }
        int GetNextIndex();
        bool Contains(IOptionCode optionCode);
        IOptionCode GetByIndex(int optionCodeIndex);
        /// <summary>
        /// Two ways to add: by index and alias, or by an existing IOptionCode; AddDefault needs
        /// neither argument.
        /// </summary>
        IOptionCode AddOptionCode(int optionCodeIndex, string alias);
        IOptionCode AddOptionCode(IOptionCode optionCode);
        IOptionCode AddDefault();
        void RemoveOptionCode(int optionCodeIndex);
        void RemoveOptionCode(IOptionCode optionCode);
        bool Save();
    }
    public delegate void IOptionCodesCollectionChangedDelegate(object sender, System.EventArgs e);
    public interface IPaint : Process.IProcess
    {
        /// <summary>
        /// Raised with the paint process as its argument; Initialized gives the current state for
        /// code that subscribes late.
        /// </summary>
        event PaintProcessInializedDelegate PaintProcessInitialized;

        bool Initialized { get; }
        /// <summary>
        /// Enum form of the brush map type; IProcessConfig.BrushMapType exposes the same setting as
        /// a string.
        /// </summary>
        BrushMapType BrushMapType { get; }
        IBrushTableIndexMapping BrushTableIndexMapping { get; }
        IList<IPS.IApplicator> Applicators { get; }
        IMaterials Materials { get; }
        IOptionCodes OptionCodes { get; }
        System.Collections.Generic.List<IModule> Modules { get; }
        IPrograms Programs { get; }
        /// <summary>
        /// ProgramsPath appears both here and in IProcessConfig; both are read-only strings.
        /// </summary>
        string ProgramsPath { get; }
        IAliasMapping AliasMapping { get; }
        IMaterialSupply MaterialSupply { get; }
        IMaterialChange MaterialChange { get; }
        IPaintCommands PaintCommands { get; }
        JobQueue.IJobQueue JobQueue { get; }
        IConveyor Conveyor { get; }
        IProcessStatus ProcessStatus { get; }
        IProgramSegmentsMapping ProgramSegmentsMapping  { get; }
        IProcessConfig ProcessConfig { get; }
    }
    public interface IPaintCommands : IDisposable
    {
        bool LoadMaterial(int index);
        /// <summary>
        /// The overload adds a force flag and a target cavity; the one-argument form takes only the
        /// material index.
        /// </summary>
        bool LoadMaterial(int index, bool force, int cavity);
        bool ResetError();
        bool ResumeExecution();
        bool Stop();
        bool Start(StartupMode startMode);
        bool ExecuteProgram(int program, ProgramPriority priority);
        bool InhibitProduction();
        bool SetAccumulatedVolume(int program, int material, double volume);
        /// <summary>
        /// Reports success through the bool and the reading through the out parameter, so check the
        /// return before using volume.
        /// </summary>
        bool GetAccumulatedVolume(int program, int material, out double volume);
        bool ResetAccumulatedVolume(int program, int material);
        bool CancelMaterialChange();
        bool ResumeMaterialChange();
        bool SetBrushFactor(int applicator, int material, int channel, double factor);
        bool GetBrushFactors(int applicator, int material, out double[] factors);
        /// <summary>
        /// Generic command entry: the command id picks the operation and the arguments follow, as
        /// ints or as a list of objects.
        /// </summary>
        bool Execute(PaintCommandIds commandId, params int[] args);
        bool Execute(PaintCommandIds commandId, List<object> args);
        /// <summary>
        /// Returns an IPcpResponse, giving the PaintCommandResult and any returned strings, where
        /// Execute only reports true or false.
        /// </summary>
        IPcpResponse ExecutePCPCommand(PaintCommandIds commandId, params int[] args);
    }
    public interface IPcpResponse
    {
        /// <summary>
        /// Success is 0 and every controller failure is negative; NoCommand (-1000) sits far from
        /// the others and marks that nothing was sent.
        /// </summary>
        PaintCommandResult Result { get; }
        string[] ReturnParameters { get; }
    }
    public interface IProcessConfig
    {
        string MaterialChangePath { get; }
        string MaterialMappingFile { get; }
        string ProgramMappingFile { get; }
        string ProgramsPath { get; }
        string SegmentsMappingFile { get; }
        string OptionCodeMappingFile { get; }
        /// <summary>
        /// String form of the brush map type; compare IPaint.BrushMapType for the enum.
        /// </summary>
        string BrushMapType { get; }
        bool ProductionLogOn { get; set; }
        string ProductionLogFormat { get; }
    }
    public interface IProcessStatus
    {
        /// <summary>
        /// All four events share ProcessStatusEventArgs; subscribe to the one matching the property
        /// group of interest.
        /// </summary>
        event EventHandler<ProcessStatusEventArgs> StateChanged;
        event EventHandler<ProcessStatusEventArgs> ConnectionModeChanged;
        event EventHandler<ProcessStatusEventArgs> JobQueueStateChanged;
        event EventHandler<ProcessStatusEventArgs> OperationModeChanged;
        /// <summary>
        /// Applicator flags are separate booleans, so any combination can be reported at once.
        /// </summary>
        bool ApplicatorExist { get; }
        bool ApplicatorEnable { get; }
        bool ApplicatorNeedle { get; }
        bool ApplicatorError { get; }
        bool ApplicatorConnected { get; }
        bool ApplicatorHighVoltage { get; }
        int BrushTable { get; }
        int BrushNumber { get; }
        IProgram Program { get; }
        IMaterial Material { get; }
        CavityState CavityState { get; }
        bool MotorsOn { get; }
        bool HomePosition { get; }
        bool MaterialChangePosition { get; }
        Controllers.ControllerMode OperationMode { get; }
        Controllers.ControllerState ControllerState { get; }
        bool ReadyForProduction { get; }
        MaterialChangeState  MaterialChangeState { get; }
        /// <summary>
        /// A Status value, which is a [Flags] enum and may hold more than one bit.
        /// </summary>
        Status RobotState { get; }
        bool RobotError { get; }
        RapidState ProcessState { get; }
        bool ProcessError { get; }
        RapidState ApplicatorState { get; }
    }
    public interface IProgram : IComparable
    {
        int Index { get; }
        string Alias { get; }
    }
    public interface IProgramSegments
    {
        int Index { get; }
        string Segments { get; set; }
    }
    public interface IProgramSegmentsMapping : System.Collections.Generic.IEnumerable<IProgramSegments>
    {
        /// <summary>
        /// Lets callers test whether a program index has segments before using the indexer; New
        /// creates an entry for an index.
        /// </summary>
        bool Exist(int  programIndex);
        IProgramSegments this[int programIndex] { get; }
        int Count { get; }
        void Save();
        IProgramSegments New(int programIndex);
        void Clear();
        event EventHandler MappingChanged;
    }
    public interface IPrograms : System.Collections.IEnumerable
    {
        event IProgramsCollectionChangedDelegate CollectionChangedEvent;

        IProgram this[int programIndex] { get; }
        int Count { get; }
        int GetNextIndex();
        bool Contains(IProgram program);
        IProgram GetByIndex(int programIndex);
        IProgram AddProgram(int programIndex, string alias);
        IProgram AddProgram(IProgram program);
        IProgram AddDefault();
        void RemoveProgram(int programIndex);
        void RemoveProgram(IProgram program);
        bool Save();
    }
    public delegate void IProgramsCollectionChangedDelegate(object sender, System.EventArgs e);
    public delegate void MappingChangedDelegate(IMapping sender);
    /// <summary>
    /// Unknown is -1 and Idle is 0, so default(MaterialChangeState) is Idle; Cancelling and
    /// Suspended are the only members marked Yellow.
    /// </summary>
    public enum MaterialChangeState
    {
        [Description("Unknown"), StateAttribute(StateColor.Unknown)]
        Unknown = -1,
        [Description("Idle"), StateAttribute(StateColor.Green)]
        Idle = 0,
        [Description("Deciding"), StateAttribute(StateColor.Green)]
        Deciding = 1,
        [Description("Preparing"), StateAttribute(StateColor.Green)]
        Preparing = 2,
        [Description("Waiting for Robot"), StateAttribute(StateColor.Green)]
        WaitingForRobot = 3,
        [Description("Setting Parameters"), StateAttribute(StateColor.Green)]
        SettingParameters = 4,
        [Description("Changing"), StateAttribute(StateColor.Green)]
        Changing = 5,
        [Description("Post"), StateAttribute(StateColor.Green)]
        Post = 6,
        [Description("Cancelling"), StateAttribute(StateColor.Yellow)]
        Cancelling = 7,
        [Description("Suspended"), StateAttribute(StateColor.Yellow)]
        Suspended = 8,
    }
    /// <summary>
    /// Values are set explicitly and grouped in numeric ranges by name prefix: 100s Controller,
    /// 200s System, 300s applicator and high voltage, 400s program, material and job queue, 570s
    /// volume, 700s CBS, 770s Aes, 800s FlexShield.
    /// </summary>
    public enum PaintCommandIds
    {
        /// <summary>
        /// No command chosen.
        /// </summary>
        Unknown = 0,
        GetMaster = 1,
        ReleaseMaster = 2,
        FlushLogBuffers = 5,
        ControllerWarmStart = 100,
        ControllerResetError = 101,
        ControllerStopExecution = 102,
        ControllerStartContinueProgExec = 103,
        ControllerCancelProgramExec = 104,
        ControllerInhibitProduction = 105,
        ControllerModeChangeAck = 106,
        ControllerRecovery = 107,
        SpyLogStart = 120,
        SpyLogStop = 121,
        GenerateSystemDump = 122,
        GetFreeProgramMemory  = 123,
        SystemMotorsOn = 200,
        SystemMotorsOff = 201,
        SystemPositionTeach = 210,
        ApplicatorEnable = 302,
        ApplicatorDisable = 303,
        HighVoltageEnable = 314,
        HighVoltageDisable = 315,
        SetBrushFactor = 320,
        GetBrushFactor = 321,
        ExecuteProgramByIndex = 400,
        MaterialLoad = 401,
        ExecuteProgramByName = 402,
        MaterialChangeCancel = 403,
        MaterialSupplyEnable = 404,
        MaterialSupplyDisable = 405,
        MaterialChangeSuspend = 407,
        ResumeMaterialChange = 408,
        GetMaterialChangeState = 409,
        ReadMaterialConsumption = 410,
        ExternalStart = 413,
        JobQueueErase = 416,
        GetCurrentJobInformation  = 419,
        JobQueuePeek = 420,
        JobQueueAppend = 421,
        JobQueueInsert = 422,
        JobQueueShift = 423,
        JobQueueReadInfo = 424,
        JobQueueGetIdFromEntry = 425,
        JobQueueDelete = 426,
        JobQueueModify = 427,
        JobQueueClear = 428,
        GetCavityMaterial = 430,
        SetCavityMaterial = 431,
        CalibrateIpsCurve = 500,
        CalibrateRotationSensor = 505,
        SetAccumulatedVolume = 570,
        GetAccumulatedVolume = 571,
        ResetAccumulatedVolume = 572,
        SaveAccumulatedVolumeData  = 579,
        CBSServoEnable = 700,
        CBSServoBrake = 701,
        CbsServoCalibration = 702,
        CbsServeroAcceleration  = 703,
        CbsServoSpeed = 704,
        CbsResetStatesAndRereadData = 705,
        CbsRereadBypassFile = 706,
        CbsResetMaintenanceCounters = 707,
        SaveCbsData = 708,
        GetCbsState = 709,
        CBSArmVerticalOp = 710,
        CbsGripperOp = 711,
        CBSServoMove = 712,
        CBSStationLocking = 713,
        CBSApplicatorControl = 714,
        CbsMarkCartridgeAsUnclean = 725,
        CbsMarkIfsAsUnclean = 726,
        CbsAddManualCartridge = 730,
        CbsRemoveManualCartridge = 731,
        /// <summary>
        /// Declared after 730 and 731, but enum values do not depend on declaration order; 720 and
        /// 721 keep their numbers.
        /// </summary>
        CBSMove = 720,
        CBSEmptyApplicator = 721,
        CbsSemiAutomaticMaintenanceOp = 750,
        AesMoveApplicator  = 770,
        AesMoveCleaningUnit = 771,
        AesApplicatorChuckControl = 772,
        AesIntegrityCheck = 775,
        FlexShieldMoveCartridge  = 801,
        FlexShieldMoveDSF  = 802,
        FlexShieldDclPressureRelease  = 803,
        FlexShieldSensorBypass  = 805,
        FlexShieldAbort  = 810,
        FlexShieldVolumeQueueClear  = 820,
    }
    /// <summary>
    /// Only Success is non-negative, so result &lt; 0 distinguishes every failure, NoCommand
    /// included.
    /// </summary>
    public enum PaintCommandResult
    {
        Success = 0,
        CommandFailed = -1,
        UnknownCommand = -2,
        NotMaster = -3,
        Timeout = -4,
        InvalidValue = -5,
        IllegalSystemMode = -6,
        ResourceUnavailable = -7,
        /// <summary>
        /// No command was sent, e.g. because the machine or its paint process is missing.
        /// </summary>
        NoCommand = -1000
    }
    public delegate void PaintProcessInializedDelegate(PluginAPI.Process.Paint.IPaint paint);
    /// <summary>
    /// Normal is 0, so an unset priority is Normal.
    /// </summary>
    public enum ProgramPriority
    {
        Normal,
        Medium,
        High
    }
    /// <summary>
    /// Declaration order differs from the values; Uninizialize is 0 and so the default, and its
    /// Description reads "Unknown".
    /// </summary>
    public enum RapidState
    {
        [Description("Starting"), StateAttribute(StateColor.Yellow)]
        Starting = 8,
        [Description("Unknown"), StateAttribute(StateColor.Unknown)]
        Uninizialize = 0,
        [Description("Disabled"), StateAttribute(StateColor.Yellow)]
        Disabled = 1,
        [Description("Stopped"), StateAttribute(StateColor.Yellow)]
        Stopped = 2,
        [Description("Ready"), StateAttribute(StateColor.Green)]
        Ready_Enable = 3,
        [Description("Paused"), StateAttribute(StateColor.Green)]
        Paused = 4,
        [Description("Execute"), StateAttribute(StateColor.Green)]
        Execute = 5,
        [Description("Seal"), StateAttribute(StateColor.Green)]
        Seal = 6,
        [Description("Modified seal"), StateAttribute(StateColor.Green)]
        ModifiedSeal = 7,
    }
    /// <summary>
    /// Values are fixed explicitly, from Continue = 0 to StartBeforeAnalog = 5; the number is what
    /// the recovery command sends to the controller.
    /// </summary>
    public enum StartupMode
    {
        Continue = 0,
        Cancel = 1,
        CancelHome = 2,
        StartAfterAnalog = 3,
        ContinueAfterAnalog = 4,
        StartBeforeAnalog = 5
    }
    /// <summary>
    /// Used by StateAttribute on the status enums; Unknown is the extra member that MachineState
    /// lacks.
    /// </summary>
    public enum StateColor
    {
        Green,
        Yellow,
        Red,
        Gray,
        Unknown
    }
    /// <summary>
    /// Marked [Flags] with power-of-two values and Unknown = 0, so bits can combine, e.g. Stopped |
    /// StoppedInJob = 24, which ToString prints as "Stopped, StoppedInJob".
    /// </summary>
    [Flags]
    public enum Status
    {
        /// <summary>
        /// The high bits 512, 1024 and 2048 are declared first, but declaration order has no effect
        /// on their values.
        /// </summary>
        [Description("Stopping"), StateAttribute(StateColor.Yellow)]
        Stopping = 512,
        [Description("Started by soft PLC"), StateAttribute(StateColor.Yellow)]
        StartedBySoftPLC = 1024,
        [Description("Waiting for further startup action"), StateAttribute(StateColor.Yellow)]
        WaitingForFurtherStartupAction = 2048,
        [Description("Unknown"), StateAttribute(StateColor.Unknown)]
        Unknown = 0,
        [Description("Initializing"), StateAttribute(StateColor.Yellow)]
        Initializing = 1,
        [Description("System Failure"), StateAttribute(StateColor.Red)]
        SystemFailure = 2,
        [Description("Disabled"), StateAttribute(StateColor.Red)]
        Disabled = 4,
        [Description("Stopped"), StateAttribute(StateColor.Yellow)]
        Stopped = 8,
        [Description("Stopped In Job"), StateAttribute(StateColor.Yellow)]
        StoppedInJob = 16,
        [Description("Idle"), StateAttribute(StateColor.Green)]
        ExecutingIdle = 32,
        [Description("Executing Job"), StateAttribute(StateColor.Green)]
        ExecutingJob = 64,
        [Description("Homing"), StateAttribute(StateColor.Green)]
        Homing = 128,
        [Description("Resetting"), StateAttribute(StateColor.Yellow)]
        Resetting = 256,
    }
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue
{
    /// <summary>
    /// Program, material, option and quantity are plain ints; GetProgram and GetMaterial give the
    /// matching objects for the program and material numbers.
    /// </summary>
    public interface IJobData
    {
        int Program { get; set; }
        int Material { get; set; }
        int Option { get; set; }
        int Quantity { get; set; }
        /// <summary>
        /// ID is read-only while Position is settable, so moving a job in the queue keeps its ID.
        /// </summary>
        int ID { get; }
        int Position { get; set; }
        /// <summary>
        /// Typed overload beside object.Equals; a call with an IJobData argument binds here rather
        /// than to the object override.
        /// </summary>
        bool Equals(IJobData job);
        IProgram GetProgram();
        IMaterial GetMaterial();
    }
    public interface IJobQueue
    {
       /// <summary>
       /// Reads the job at a queue position; Queue gives the whole list at once.
       /// </summary>
       IJobData GetJob(int nQueuePos);
        bool ModifyJob(IJobData job);
        bool Delete(IJobData job);
        bool Append(IJobData job);
        bool Erase();
        bool Insert(IJobData job);
        bool Shift();
        /// <summary>
        /// Builds a job from four ints without queuing it; pass the result to Append, Insert or
        /// ModifyJob.
        /// </summary>
        IJobData CreateJobData(int program, int material, int option, int quantity);
        event ChangedEventHandler<object, IModule> ProgramModuleChanged;
        event ChangedEventHandler<object, IProgram> ProgramChanged;
        event ChangedEventHandler<object, IMaterial> MaterialChanged;
        event ChangedEventHandler<object, int> OptionChanged;
        event QueueChangedEventHandler QueueChanged;
        IList<IJobData> Queue { get; }
        IProgram Program { get; }
        IMaterial Material { get; }
        IModule Module { get; }
        int Option { get; }
        bool IsProductionLogRunning { get; }
        void SetProductionLog(bool run);
    }
    /// <summary>
    /// Carries the full queue list, so subscribers can replace their copy instead of applying a
    /// delta.
    /// </summary>
    public delegate void QueueChangedEventHandler(object sender, IList<IJobData> queue);
}
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS
{
    /// <summary>
    /// Not marked [Flags], yet values are bit-shaped: BothGrip is RightGrip | LeftGrip (1 | 2 = 3),
    /// and a mix such as 1 | 4 = 5 matches no member, so ToString prints "5".
    /// </summary>
    public enum AddressAccess
    {
        Denied = 0,
        RightGrip = 1,
        LeftGrip = 2,
        BothGrip = 3,
        FrontUpper = 4,
        FrontLower = 8,
        BackUpper = 16,
        BackLower = 32
    }
    public delegate void AddressContentChangedDelegate(IAddress address);
    public enum AddressType
    {
        Hole,
        Parking,
        IFS,
        QuickClean,
        FeedOut,
        SpecialStation
    }
    /// <summary>
    /// Starts at 1, so default(ApplicatorAction), 0, is not a named member; ArmDirection, Gripper,
    /// GripperAction, CartridgeAction and HandlerState start at 1 too.
    /// </summary>
    public enum ApplicatorAction
    {
        VacuumOn = 1,
        VacuumOff = 2,
        RemoveAirOn = 3,
        RemoveAirOff = 4
    }
    public enum ArmDirection
    {
        Up = 1,
        Down = 2
    }
    public delegate void BasePlateChangedDelegate(ICBS cbs);
    /// <summary>
    /// Numbered from 0, so the default value is CompactCBS.
    /// </summary>
    public enum CBSType
    {
        CompactCBS = 0,
        CompactCBS_II = 1,
        Cylinder = 2,
        LongArm = 3,
        GlobalCBS = 4,
        Upgrade = 5
    }
    public enum CartridgeAction
    {
        Clean = 1,
        FillSolvent = 2,
        FillAir = 3,
        Fill = 4,
        Inspect = 5,
        FTClean = 6,
        FTDispose = 7
    }
    public delegate void ChangedDelegate(ICBS cbs);
    public enum Gripper
    {
        RightGripper = 1,
        LeftGripper = 2
    }
    public enum GripperAction
    {
        Open = 1,
        Close = 2
    }
    /// <summary>
    /// Steps 1 to 29 are numbered without gaps and Error is 30, the last value.
    /// </summary>
    public enum HandlerState
    {
        HANDLER_IDLE = 1,
        HANDLER_START = 2,
        DECIDE_CART = 3,
        REMOVE_CART = 4,
        PLACE_CART = 5,
        PROCESS_CART = 6,
        EXCHANGE_ONE = 7,
        START_DCU = 8,
        EXCHANGE_TWO = 9,
        WAIT_FOR_DCU = 10,
        EXCHANGE_THREE = 11,
        POST_PROCESS = 12,
        EMPTY_AUX = 13,
        MOVE_ARM_HOME = 14,
        SEMI_START = 15,
        SEMI_PROCESS = 16,
        SEMI_TO_STORE = 17,
        SEMI_TO_IFS = 18,
        SEMI_FROM_STORE = 19,
        SEMI_FROM_IFS = 20,
        SEMI_WHAT_NEXT = 21,
        SEMI_INTEGRITY = 22,
        SEMI_FINISHED = 23,
        PROBE_CART = 24,
        SEMI_PROBE_CART = 25,
        CHECK_SEC_CART = 26,
        REMOVE_SEC_CART = 27,
        PLACE_SEC_CART = 28,
        PROBE_SEC_CART = 29,
        Error = 30
    }
    /// <summary>
    /// A base-plate slot: its type, the cartridge it holds, which grips or sides may reach it, and
    /// its angle, distance and index.
    /// </summary>
    public interface IAddress
    {
        event AddressContentChangedDelegate OnAddressContentChanged;
        AddressType Type { get; }
        ICartridge Cartridge { get; }
        AddressAccess Access { get; }
        double Angle { get; }
        double Distance { get; }
        int AddressIndex { get; }
    }
    public interface IBasePlate
    {
        event BasePlateChangedDelegate OnChanged;
        int Rows { get; }
        int Columns { get; }
        /// <summary>
        /// Takes the row first and the column second, the reverse of
        /// ICellLayout.GetMachineAtLocation.
        /// </summary>
        IAddress GetAddress(int row, int column);
    }
}
