/*
 * Declares the public enumerations of the RobApi namespace: IO signals and units, info streams,
 * installation, mastership, mechanical units, RAPID objects and symbols, restart and restore,
 * Scorch configuration, tasks and UI instructions, plus two internal subscription lists. Enums
 * marked [Flags] hold single-bit members that are combined with |. The other enums hold exclusive
 * values, and their numbers matter when a value is stored or exchanged as an integer. Several
 * enums, such as RobPduType, RobRapidObjectListType and RobSymbolBuiltinType, start at 1, so a
 * default-initialised field of that type holds 0, which matches no member.
 */
using System;

namespace RobotStudio.Services.RobApi
{
    public enum RobIOSignalLogicalState
    {
        Unknown = 0,
        Blocked = 1,
        Unblocked = 2
    }

    /// <summary>
    /// Each criterion owns one bit, so filters combine with |; for example, ByName | ByUnit is 5.
    /// NoFilter is 0, so Enum.HasFlag(NoFilter) returns true for every value; to test for no
    /// filter, compare with == NoFilter instead.
    /// </summary>
    [Flags]
    public enum RobIOSignalSearchMethod
    {
        NoFilter = 0,
        ByName = 1,
        ByType = 2,
        ByUnit = 4,
        ByBus = 8,
        ByCategory = 0x10,
        ByBlockedStatus = 0x20,
        ByCategoryPON = 0x40
    }

    /// <summary>
    /// Single-bit members let one value name several signal kinds: DI | DO is 3 and AI | AO is
    /// 0x30. A default field holds NotDefined (0).
    /// </summary>
    [Flags]
    public enum RobIOSignalType
    {
        NotDefined = 0,
        DI = 1,
        DO = 2,
        GI = 4,
        GO = 8,
        AI = 0x10,
        AO = 0x20
    }

    public enum RobIOSignalValueQuality
    {
        Unknown = 0,
        Good = 1,
        Bad = 2
    }

    /// <summary>
    /// These modes are exclusive and not bits: OR-ing Invert (1) with Pulse (2) gives 3, which is
    /// PulseToggle, not both modes.
    /// </summary>
    public enum RobIOSignalWriteMode
    {
        Value = 0,
        Invert = 1,
        Pulse = 2,
        PulseToggle = 3,
        QueueDelay = 4
    }

    internal enum RobIOSystemSubscriptions
    {
        // Events
        IOSystem_State = 0,
    }

    public enum RobIOUnitLogicalState
    {
        Unknown = 0,
        Disabled = 1,
        Enabled = 2,
    }

    public enum RobIOUnitPhysicalState
    {
        Unknown = 0,
        Deactivated = 1,
        Running = 2,
        Error = 3,
        Unconnected = 4,
        Unconfigured = 5,
        Startup = 6,
        Init = 7
    }

    internal enum RobIOUnitSubscriptions
    {
        // Events
        IOUnit_State = 0,
        IOUnit_LogicalAndPhysicalState = 1,
        IOUnit_StateAndBitValues = 2,
    }

    public enum RobIPMethod
    {
        None = 0,
        FixIP = 1,
        DHCP = 2
    }

    public enum RobInboxOperation
    {
        Clear = 0,
        Open = 1,
        PreCheck = 2,
        LoadCompleted = 3,
        ApplyUpdate = 4
    }

    public enum RobIncrementalMode
    {
        No = 0,
        Small = 1,
        Medium = 2,
        Large = 3,
        User = 4
    }

    public enum RobInfoStreamEioSigType
    {
        Analog = 0,
        Binary = 1
    }

    /// <summary>
    /// The only member is 1, so a default value of this type (0) has no name.
    /// </summary>
    public enum RobInfoStreamEventType
    {
        EndOfSlice = 1
    }

    /// <summary>
    /// Values are sparse and do not follow member order. Most lie between 0x268d and 0x26a7,
    /// TotalMotorPower and PowerSupplyUtilization are 0x1F93 and 0x1F94, and JointPos is written in
    /// decimal as 224 (0xE0). JointPos shares 224 with
    /// RobInfoStreamMocSignalTypeInternal.JointStreamNonTCPRobot, so a raw 224 casts to either
    /// type.
    /// </summary>
    public enum RobInfoStreamMocSignalType
    {
        JointStream = 0x2694,
        JointPos = 224,
        SegmentChange = 0x2693,
        TcpSpeed = 0x2692,
        ToolChange = 0x2691,
        WObjChange = 0x2690,
        ZoneEntered = 0x268f,
        ZoneLeft = 0x268e,
        FinePoint = 0x268d,
        TCPSpeedInCurrentWobj = 0x2696,
        OriSpeedInCurrentWobj = 0x2697,
        TCPLinAccInWorld = 0x2698,
        TCPPosXInCurrentWobj = 0x2699,
        TCPPosYInCurrentWobj = 0x269a,
        TCPPosZInCurrentWobj = 0x269b,
        TCPOrientq1InCurrentWobj = 0x269c,
        TCPOrientq2InCurrentWobj = 0x269d,
        TCPOrientq3InCurrentWobj = 0x269e,
        TCPOrientq4InCurrentWobj = 0x269f,
        RobotConfigcf1 = 0x26a0,
        RobotConfigcf4 = 0x26a1,
        RobotConfigcf6 = 0x26a2,
        RobotConfigcfx = 0x26a3,
        TotalMotorPower = 0x1F93,
        PowerSupplyUtilization = 0x1F94,
        CalculatedMechanicalJointAxisLoad = 0x26a4,
        CalculatedMechanicalJointSpeedRef = 0x26a5,
        MechanicalJointSpeed = 0x26a6,
        MechanicalJointTorque = 0x26a7
    }

    public enum RobInfoStreamProtocol
    {
        String = 0,
        Protobuf = 1
    }

    public enum RobInfoStreamSubscriptionStatus
    {
        Undefined = 0,
        Succeeded = 1,
        InvalidIOSignalName = 2,
        InvalidIOSignalType = 3,
        MaximumNumberOfSubscriptionsExceeded = 4
    }

    public enum RobInstallKeyType
    {
        ControlModule = 0,
        DriveModule = 1
    }

    /// <summary>
    /// BaseWare and RobotWare both equal 1, and AdditionalOption and External both equal 6. Parsing
    /// either name of a pair gives the same value, and ToString of 1 or 6 returns only one name of
    /// the pair. The enum lacks [Flags], even though 6 equals ExternalWithOptions |
    /// ExternalWithoutOptions (2 | 4) numerically.
    /// </summary>
    public enum RobInstallProgramType
    {
        None = 0,
        BaseWare = 1,
        RobotWare = 1,
        ExternalWithOptions = 2,
        ExternalWithoutOptions = 4,
        AdditionalOption = 6,
        External = 6,
        BootServer = 8,
        FailSafe = 16
    }

    public enum RobJogSupervision
    {
        Off = 0,
        On = 1
    }

    public enum RobManualModePrivileges
    {
        None = 0,
        Modify = 1,
        Exec = 2
    }

    /// <summary>
    /// None, Modify and Exec use the same numbers 0 to 2 as in RobManualModePrivileges, so a cast
    /// between the two enums keeps them. PendingModify (3) and Unknown (4) have no counterpart
    /// there.
    /// </summary>
    public enum RobManualModePrivilegesState
    {
        None = 0,
        Modify = 1,
        Exec = 2,
        PendingModify = 3,
        Unknown = 4
    }

    public enum RobMastershipPolicy
    {
        Manual = 0,
        Automatic = 1,
        DontTake = 2
    }

    /// <summary>
    /// There is no zero member, so a default value names no resource. RAPID | CFG | Motion |
    /// InfoStream is 15, which covers every resource.
    /// </summary>
    [Flags]
    public enum RobMastershipResource
    {
        RAPID = 1,
        CFG = 2,
        Motion = 4,
        InfoStream = 8
    }

    public enum RobMastershipStatus
    {
        None = 0,
        HeldRemote = 1,
        HeldLocal = 2,
        HeldInternal = 3
    }

    public enum RobMechUnitMode
    {
        Deactivated = 0,
        Activated = 1
    }

    public enum RobMechUnitStatus
    {
        Undefined = 0,
        Initiated = 1,
        NotCommutated = 2,
        NotCalibrated = 3,
        NotAMSSynchronized = 4,
        NotSMSSynchronized = 5,
        Synchronized = 6,
        Locked = 7,
        LockedShow = 8
    }

    public enum RobMechUnitType
    {
        None = 0,
        TcpRobot = 1,
        MultiAxis = 2,
        SingleAxis = 3
    }

    /// <summary>
    /// The attribute bits combine; for example, SysMod | ReadOnly is 0x21. There is no zero member,
    /// so 0 prints as a number.
    /// </summary>
    [Flags]
    public enum RobModuleAttributes
    {
        SysMod = 1,
        Encoded = 2,
        NoView = 4,
        NoStepIn = 8,
        ViewOnly = 0x10,
        ReadOnly = 0x20
    }

    /// <summary>
    /// This enum and RobNetworkPortSpeed both give 1 to 3 to the 10, 100 and 1000 speeds but differ
    /// at 0 (Unknown here, Auto there). A cast between them turns Unknown into Auto.
    /// </summary>
    public enum RobNetworkInterfacePortSpeed
    {
        Unknown = 0,
        Mbps10 = 1,
        Mbps100 = 2,
        Mbps1000 = 3
    }

    public enum RobNetworkPortSpeed
    {
        Auto = 0,
        Speed10 = 1,
        Speed100 = 2,
        Speed1000 = 3
    }

    /// <summary>
    /// Numbering starts at 1, so a default field (0) matches none of the three lock states.
    /// </summary>
    public enum RobOPModeLockState
    {
        OPModeLockStateUndefined = 1,
        OPModeLockStateLocked = 2,
        OPModeLockStateUnlocked = 3
    }

    /// <summary>
    /// ReadOnly is 0, so HasFlag(ReadOnly) returns true for every value. ReadWrite (2) is its own
    /// value and not ReadOnly | WriteOnly, which is 1. Create is a separate bit that joins an
    /// access value; for example, ReadWrite | Create is 0x202.
    /// </summary>
    [Flags]
    public enum RobOpenStreamFlags
    {
        ReadOnly = 0,
        WriteOnly = 1,
        ReadWrite = 2,
        Create = 0x200
    }

    public enum RobOperationalErrorState
    {
        OK = 0,
        InvalidUncalibratedMotionType = 1,
        UnitNotActive = 2,
        RobholdMismatch = 3,
        UnnormalizedQuaternion = 4,
        InvalidToolMass = 5,
        InvalidMotionType = 6
    }

    public enum RobPathPlannerClient
    {
        Internal = 0,
        External = 1
    }

    public enum RobPduType
    {
        MDU = 1,
        ADU = 2,
        IDU = 3
    }

    public enum RobQueryMode
    {
        Try = 0,
        Force = 1
    }

    public enum RobRapidChangeType
    {
        Unknown = 0,
        Module = 1,
        TaskStructural = 2,
        ProgramLoad = 3,
        ProgramName = 4
    }

    public enum RobRapidError
    {
        None = 0,
        Semantic = 1,
        Syntax = 2
    }

    public enum RobRapidLoadMode
    {
        Add = 0,
        Replace = 1
    }

    public enum RobRapidObjectDestination
    {
        Inner = 0,
        Outer = 1,
        Outer2 = 2,
        Before = 3,
        After = 4,
        Statement = 5,
        InnerStatement = 6
    }

    public enum RobRapidObjectListType
    {
        Statements = 1,
        BackwardStatements = 2,
        ErrorStatements = 3,
        UndoStatements = 4,
        TypeDecls = 5,
        DataDecls = 6,
        ParameterDecls = 7,
        RoutineDecls = 8,
        Attributes = 9
    }

    /// <summary>
    /// Despite the mix of decimal and hex literals, values run without gaps from 0 to 45. For
    /// example, GotoStatement (20) sits between ExitStatement (0x13, or 19) and AssignmentStatement
    /// (0x15, or 21).
    /// </summary>
    public enum RobRapidObjectType
    {
        NoObject = 0,
        PlaceHolder = 1,
        End = 2,
        Module = 3,
        ConstantDeclaration = 4,
        VariableDeclaration = 5,
        PersistentDeclaration = 6,
        FunctionDeclaration = 7,
        ProcedureDeclaration = 8,
        TrapDeclaration = 9,
        RequiredParameter = 10,
        OptionalParameter = 11,
        AlternativeParameter = 12,
        LabelStatement = 13,
        ReturnStatement = 14,
        RaiseStatement = 15,
        RetryStatement = 0x10,
        TrynextStatement = 0x11,
        ConnectStatement = 0x12,
        ExitStatement = 0x13,
        GotoStatement = 20,
        AssignmentStatement = 0x15,
        IfStatement = 0x16,
        CompactIfStatement = 0x17,
        WhileStatement = 0x18,
        ForStatement = 0x19,
        TestStatement = 0x1a,
        ProcedureCallStatement = 0x1b,
        ElseifStatementPart = 0x1c,
        CaseStatementPart = 0x1d,
        RequiredArgument = 30,
        OptionalArgument = 0x1f,
        ConstantExpression = 0x20,
        Expression = 0x21,
        LiteralExpression = 0x22,
        DataObjectReference = 0x23,
        ObjectName = 0x24,
        ObjectNameReference = 0x25,
        ValueType = 0x26,
        DataType = 0x27,
        ArrayDimmensions = 40,
        Comment = 0x29,
        ProcedureEvaluateAndCall = 0x2a,
        AliasTypeDeclaration = 0x2b,
        RecordDeclaration = 0x2c,
        RecordComponentDeclaration = 0x2d
    }

    public enum RobRegainMode
    {
        Continue = 0,
        Regain = 1,
        Clear = 2,
        ContinueConsume = 3
    }

    public enum RobRemoteLoginState
    {
        Undefined = 0,
        Login = 1,
        Logout = 2,
        StandBy = 3,
        Transfer = 4
    }

    public enum RobReplaceMode
    {
        ReplaceText = 0,
        InsertBefore = 1,
        InsertAfter = 2
    }

    public enum RobRestartMode
    {
        WarmStart = 0,
        ColdStart = 1,
        PStart = 2,
        IStart = 3,
        XStart = 4,
        SStart = 5,
        BStart = 6
    }

    /// <summary>
    /// All (0xffff) sets all 16 low bits, so it includes SystemId | TemplateId (3) and every bit
    /// that has no name.
    /// </summary>
    [Flags]
    public enum RobRestoreIgnoreMismatch
    {
        None = 0,
        SystemId = 1,
        TemplateId = 2,
        All = 0xffff
    }

    /// <summary>
    /// AllNonSystemSettings is CFG | Modules, which is 3. All (0xffff) is a superset of it, so
    /// HasFlag(All) is true only when all 16 low bits are set.
    /// </summary>
    [Flags]
    public enum RobRestoreInclude
    {
        CFG = 1,
        Modules = 2,
        AllNonSystemSettings = CFG | Modules,
        All = 0xffff
    }

    /// <summary>
    /// Like the two enums after it, this flags type acts as a yes/no switch. HasFlag(Exclude) tests
    /// against 0 and so is always true; compare with == instead.
    /// </summary>
    [Flags]
    public enum RobRestoreIncludeControllerSettings
    {
        Exclude = 0,
        Include = 1
    }

    [Flags]
    public enum RobRestoreIncludeSafetySettings
    {
        Exclude = 0,
        Include = 1
    }

    [Flags]
    public enum RobRestoreIncludeUasSettings
    {
        Exclude = 0,
        Include = 1
    }

    public enum RobSMBControllerSelector
    {
        RobSMBControllerData_SMBboard = 0,
        RobSMBControllerData_Controller = 1
    }

    public enum RobSMBStatus
    {
        VALID = 0,
        VALID_NOT_EQUAL = 1,
        NOT_VALID = 2,
        NOT_USED = 3
    }

    /// <summary>
    /// Each of the five Scorch enums that follow gives 0 to its error member, so a
    /// default-initialised field reads as the error value.
    /// </summary>
    public enum RobScorchConfigDefault
    {
        ScorchConfigError = 0,
        ScorchConfigFalse = 1,
        ScorchConfigTrue = 2
    }

    public enum RobScorchConfigLoadStatus
    {
        ScorchConfigError = 0,
        ScorchConfigFailed = 1,
        ScorchConfigSucceeded = 2
    }

    public enum RobScorchConfigStatus
    {
        ScorchConfigError = 0,
        ScorchConfigLoaded = 1,
        ScorchConfigValidate = 2,
        ScorchConfigLocked = 3,
        ScorchConfigMismatch = 4
    }

    public enum RobScorchLoadConfigStatus
    {
        ScorchLoadConfigError = 0,
        ScorchLoadConfigPermitted = 1,
        ScorchLoadConfigDeclined = 2
    }

    public enum RobScorchSafetyMode
    {
        ScorchSafetyModeError = 0,
        ScorchSafetyModeActiveMode = 1,
        ScorchSafetyModeCommissioningMode = 2,
        ScorchSafetyModeServiceMode = 3
    }

    /// <summary>
    /// Undefined (0) and None (1) are distinct, so a default field is Undefined, not None.
    /// </summary>
    public enum RobScorchViolationType
    {
        Undefined = 0,
        None = 1,
        STZ = 2,
        SAR = 3,
        STS = 4,
        SAS = 5,
        TOM = 6,
        OSR = 7,
        SST = 8,
        ReducedToolSpeed = 9,
        ReducedAxisSpeed = 10,
        UnsynchSpeed = 11,
        EMSTOP = 12,
        Other = 13
    }

    public enum RobStopMode
    {
        Cycle = 0,
        Instruction = 1,
        Stop = 2,
        QuickStop = 3
    }

    public enum RobStorageDeviceType
    {
        Unknown = 0,
        Removable = 1,
        Ramdisk = 2,
        Remote = 3,
        Fixed = 4
    }

    public enum RobSymbolBuiltinType
    {
        Any = 1,
        Num = 2,
        Bool = 3,
        String = 4,
        Switch = 5,
        Pos = 6,
        Orient = 7,
        Pose = 8,
        ErrNum = 9,
        IntNum = 10,
        TaskID = 11,
        DNum = 12
    }

    /// <summary>
    /// Members are single bits up to 0x80, and All (0xff) is their OR. The enum lacks [Flags], so
    /// ToString prints a number for any combination other than All.
    /// </summary>
    public enum RobSymbolSearchBlockType
    {
        System = 1,
        SystemRecord = 2,
        SystemRoutine = 4,
        Task = 8,
        Module = 0x10,
        ModuleRecord = 0x20,
        ModuleRoutine = 0x40,
        For = 0x80,
        All = 0xff
    }

    public enum RobSymbolSearchMethod
    {
        Block = 1,
        Scope = 2,
        Stack = 3
    }

    /// <summary>
    /// Values nest: URL (3) contains Name (1), NoProps (7) contains URL, Props (13) is PropsOnly
    /// (12) plus Name, and All (15) sets all four low bits.
    /// </summary>
    internal enum RobSymbolSearchOutput
    {
        None = 0,
        Name = 1,
        URL = 3,
        NoProps = 7,
        PropsOnly = 12,
        Props = 13,
        All = 15
    }

    public enum RobSymbolStorage
    {
        Loaded = 0,
        Installed = 1,
        Builtin = 2
    }

    /// <summary>
    /// The values are powers of two, but the enum lacks [Flags]; Pers | InOut would be 12, which no
    /// member names.
    /// </summary>
    public enum RobSymbolTransferMode
    {
        In = 1,
        Var = 2,
        Pers = 4,
        InOut = 8,
        Ref = 0x10
    }

    /// <summary>
    /// Routine (0x1c00) is Function | Procedure | Trap, DataDeclaration (0x70) is Constant |
    /// Variable | Persistent, and All (0x7fff) sets every bit from Atomic to Task. HasFlag(Routine)
    /// is true only when all three routine bits are set; to match any routine kind, use (value
    /// &amp; Routine) != 0.
    /// </summary>
    [Flags]
    public enum RobSymbolType
    {
        NoSymbol = 0,
        Atomic = 1,
        Record = 2,
        Alias = 4,
        RecordComponent = 8,
        Constant = 0x10,
        Variable = 0x20,
        Persistent = 0x40,
        Parameter = 0x80,
        Label = 0x100,
        For = 0x200,
        Function = 0x400,
        Procedure = 0x800,
        Trap = 0x1000,
        Module = 0x2000,
        Task = 0x4000,
        Routine = 0x1c00,
        DataDeclaration = 0x70,
        All = 0x7fff
    }

    /// <summary>
    /// Unknown (0) and None (4) are separate values, and a default field is Unknown.
    /// </summary>
    public enum RobSymbolValueType
    {
        Unknown = 0,
        Val = 1,
        SemiVal = 2,
        NonVal = 3,
        None = 4
    }

    public enum RobSysEnergyState
    {
        Unknown = 0,
        NotPaused = 1,
        Paused = 2,
        Blocked = 3,
        Resuming = 4,
        Pausing = 5
    }

    public enum RobSysInboxState
    {
        Undefined = 0,
        Error = 1,
        Empty = 2,
        Open = 3,
        Loaded = 4,
        Committed = 5
    }

    public enum RobTaskMotionSyncState
    {
        On = 1,
        Off = 2
    }

    /// <summary>
    /// Unlike RobTaskMotionSyncState above, which starts at 1, On is 0 here, so a default field
    /// reads as On.
    /// </summary>
    public enum RobTaskSelectionState
    {
        On = 0,
        Off = 1,
        NotApplicable = 2
    }

    public enum RobTaskState
    {
        Empty = 0,
        Loaded = 1,
        Linked = 2,
        Initiated = 3
    }

    /// <summary>
    /// SysFail is 0, so an uninitialised field holds SysFail rather than None (3).
    /// </summary>
    public enum RobTaskTrustLevel
    {
        SysFail = 0,
        SysHalt = 1,
        SysStop = 2,
        None = 3
    }

    public enum RobTaskType
    {
        Normal = 0,
        Static = 1,
        SemiStatic = 2
    }

    public enum RobUIInstructionEventType
    {
        Post = 0,
        Send = 1,
        Abort = 2
    }

    /// <summary>
    /// Undefined is 12, not 0, so a default field is UIAlphaEntry. UIDisplay (13) comes after
    /// Undefined.
    /// </summary>
    public enum RobUIInstructionType
    {
        UIAlphaEntry = 0,
        UIListView = 1,
        UIMessageBox = 2,
        UIMsgBox = 3,
        UINumEntry = 4,
        UINumTune = 5,
        UIShow = 6,
        TPErase = 7,
        TPReadFK = 8,
        TPReadNum = 9,
        TPShow = 10,
        TPWrite = 11,
        Undefined = 12,
        UIDisplay = 13
    }

    public enum RobUasConfigPart
    {
        Users = 0,
        Groups = 1,
        Grants = 2,
        GroupsTemplate = 3,
        ApplicationGrants = 4
    }

    public enum RobValidateOperation
    {
        ValidateAdd = 0,
        ValidateDelete = 1
    }

    public enum RobVirtualTimeMode
    {
        Stop = 0,
        FreeRun = 1,
        RunSlice = 2,
        NextEvent = 3
    }

    public enum RwsEventPriority
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    /// <summary>
    /// The default value is Basic (0), and NoSafeMove is 3.
    /// </summary>
    public enum SafeMoveLicense
    {
        Basic = 0,
        Pro = 1,
        IOOnly = 2,
        NoSafeMove = 3,
    }

}
