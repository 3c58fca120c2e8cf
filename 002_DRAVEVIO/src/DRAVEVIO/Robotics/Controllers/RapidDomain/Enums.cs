using System;


namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Access modes for RAPID arrays.
    /// </summary>
    [Flags]
    public enum ArrayModes
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Values are read once.
        /// </summary>
        Snapshot = 0,
        /// <summary>
        /// Values are read on access.
        /// </summary>
        Dynamic = 1,
    }

    /// <summary>
    /// Execution cycle of a program.
    /// </summary>
    public enum ExecutionCycle
    {
        /// <summary>
        /// Negative values are special modes, not counts; Max 32767 is the upper limit for a
        /// counted number of cycles.
        /// </summary>
        None = 0,
        Once = 1,
        /// <summary>
        /// Forever is -1, so a signed check such as "cycles &gt; 0" will not treat it as remaining
        /// cycles.
        /// </summary>
        Forever = -1,
        Undefined = -2,
        AsIs = -3,
        Max = 32767,
    }

    /// <summary>
    /// Additional information about an execution event.
    /// </summary>
    internal enum ExecutionEventInfo
    {
        Undefined = 0,
        Started = 1,
        Restarted = 2,
        EventRoutineStarted = 3,
        StopInstr = 4,
        StopExit = 5,
        StopReady = 6,
        StopUserRoutineReady = 7,
        StopStep = 8,
        StopBreak = 9,
        StopOrdered = 10,
        StopError = 11,
        StopAtBeginning = 12,
        StopAtStructure = 13,
        StopEventRoutineReady = 14,
        StopMotion = 15,
        StopRegainReady = 16,
    }

    /// <summary>
    /// Execution level.
    /// </summary>
    public enum ExecutionLevel
    {
        None = -1,
        Normal = 0,
        Trap = 1,
        User = 2,
    }

    /// <summary>
    /// Execution mode.
    /// </summary>
    public enum ExecutionMode
    {
        Continuous = 1,
        StepIn = 2,
        StepOver = 3,
        StepOut = 4,
        StepBack = 5,
        StepLast = 6,
        StepMotion = 7,
        /// <summary>
        /// Undefined is 0 even though it is declared last, so a default-initialised value reads as
        /// Undefined.
        /// </summary>
        Undefined = 0,
    }

    /// <summary>
    /// Execution status.
    /// </summary>
    public enum ExecutionStatus
    {
        Unknown = 0,
        Running = 1,
        Stopped = 2,
    }

    /// <summary>
    /// Execution type.
    /// </summary>
    public enum ExecutionType
    {
        None = 0,
        Normal = 1,
        Interrupt = 2,
        ExternalInterrupt = 3,
        UserRoutine = 4,
        EventRoutine = 5,
    }

    /// <summary>
    /// Attributes of a RAPID module.
    /// </summary>
    [Flags]
    public enum ModuleAttributes
    {
        None = 0,
        System = 1,
        Encoded = 2,
        NoView = 4,
        NoStepIn = 8,
        ViewOnly = 16,
        ReadOnly = 32,
    }

    /// <summary>
    /// Load mode for RAPID programs and modules.
    /// </summary>
    public enum RapidLoadMode
    {
        Add = 0,
        Replace = 1,
    }

    /// <summary>
    /// Regain mode when starting execution.
    /// </summary>
    public enum RegainMode
    {
        Continue = 0,
        Regain = 1,
        Clear = 2,
    }

    /// <summary>
    /// Checks made when starting execution.
    /// </summary>
    public enum StartCheck
    {
        None = 0,
        CallChain = 1,
    }

    /// <summary>
    /// Result of starting execution.
    /// </summary>
    public enum StartResult
    {
        Ok = 0,
        /// <summary>
        /// Both regain results ask the caller to choose a RegainMode before starting again.
        /// </summary>
        RegainRequest = 1,
        RegainRequestNoClear = 2,
        Error = 3,
        PathRemain = 4,
        IllegalEntryPoint = 5,
    }

    /// <summary>
    /// Stop mode.
    /// </summary>
    public enum StopMode
    {
        Cycle = 0,
        Instruction = 1,
        Immediate = 2,
    }

    /// <summary>
    /// Symbol search method.
    /// </summary>
    public enum SymbolSearchMethod
    {
        None = 0,
        Block = 1,
        Scope = 2,
    }

    /// <summary>
    /// RAPID symbol types.
    /// </summary>
    [Flags]
    public enum SymbolTypes
    {
        /// <summary>
        /// Flag values; Routine and Data below are unions of these, so compare them with masking,
        /// not equality. The value 512 is not used.
        /// </summary>
        None = 0,
        Atomic = 1,
        Record = 2,
        Alias = 4,
        RecordComponent = 8,
        Constant = 16,
        Variable = 32,
        Persistent = 64,
        Parameter = 128,
        Label = 256,
        Function = 1024,
        Procedure = 2048,
        Trap = 4096,
        Module = 8192,
        Task = 16384,
        /// <summary>
        /// Equals 1024|2048|4096 = 7168.
        /// </summary>
        Routine = Function | Procedure | Trap,
        /// <summary>
        /// Equals 16|32|64 = 112.
        /// </summary>
        Data = Constant | Variable | Persistent,
    }

    /// <summary>
    /// Execution status of a task.
    /// </summary>
    public enum TaskExecutionStatus
    {
        Ready = 0,
        Stopped = 1,
        Running = 2,
        UnInitiated = 3,
        Unknown = 4,
    }

    /// <summary>
    /// Task panel execution mode.
    /// </summary>
    public enum TaskPanelExecutionMode
    {
        NormalTasks = 0,
        AllTasks = 1,
    }

    /// <summary>
    /// Task type.
    /// </summary>
    public enum TaskType
    {
        Normal = 0,
        Static = 1,
        SemiStatic = 2,
    }

    /// <summary>
    /// Buttons of a UI instruction.
    /// </summary>
    public enum UIButton
    {
        /// <summary>
        /// Negative values mean "not set"; UIButtonResult starts at 1, so it does not share these
        /// values.
        /// </summary>
        None = -1,
        OK = 0,
        AbortRetryIgnore = 1,
        OKCancel = 2,
        RetryCancel = 3,
        YesNo = 4,
        YesNoCancel = 5,
    }

    /// <summary>
    /// Button pressed in a UI instruction.
    /// </summary>
    public enum UIButtonResult
    {
        OK = 1,
        Abort = 2,
        Retry = 3,
        Ignore = 4,
        Cancel = 5,
        Yes = 6,
        No = 7,
    }

    /// <summary>
    /// Icon of a UI instruction.
    /// </summary>
    public enum UIIcon
    {
        Undefined = -1,
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
    }

    /// <summary>
    /// Type of a UI instruction event.
    /// </summary>
    public enum UIInstructionEventType
    {
        Undefined = 0,
        Post = 1,
        Send = 2,
        Abort = 3,
    }

    /// <summary>
    /// Type of a UI instruction.
    /// </summary>
    public enum UIInstructionType
    {
        UIAlphaEntry = 0,
        UIListView = 1,
        UIMessageBox = 2,
        UIMsgBox = 3,
        UINumEntry = 4,
        UINumTune = 5,
        TPErase = 6,
        TPReadFK = 7,
        TPReadNum = 8,
        TPWrite = 9,
        Undefined = 10,
    }

    /// <summary>
    /// Function keys of the teach pendant.
    /// </summary>
    public enum UITPFunctionKey
    {
        TPFK1 = 1,
        TPFK2 = 2,
        TPFK3 = 3,
        TPFK4 = 4,
        TPFK5 = 5,
    }
}
