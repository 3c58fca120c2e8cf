using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using WebSocketSharp;
using Google.Protobuf;

namespace RobotStudio.Services.RobApi
{
  /// <summary>
  /// Defines the preferred protocol when communicating with a specific controller
  /// </summary>
  public enum RobApiProtocolPreference
  {
    /// <summary>
    /// RobApiProtocol will be preferred when communicating with the controller
    /// </summary>
    PreferRobAPI1,

    /// <summary>
    /// RWS will be preferred when communicating with the controller
    /// </summary>
    PreferRWS
  }

  /// <summary>
  /// Defines the acknowledgment type for events in event log.
  /// </summary>
  public enum RobAcknowledgeType
  {
    /// <summary>
    /// Values are implicit 0, 1 and 2 by position. Inserting or reordering a member changes the
    /// numbers of the members after it wherever the value is stored or converted as an integer.
    /// </summary>
    AutoAck,
    ManfAck,
    ColDetAck
  }

  /// <summary>
  /// Defines the backup error.
  /// </summary>
  public enum RobBackupEvent
  {
    /// <summary>
    /// None is 0 and the default. The other numbers come from position only.
    /// </summary>
    NoResponse,
    BackupFinished,
    Failure
  }

  /// <summary>
  /// Defines the backup state
  /// </summary>
  public enum RobBackupState
  {
    /// <summary>
    /// None is 0 and the default. The other numbers come from position only.
    /// </summary>
    None,
    InProgress,
    Error
  }

  /// <summary>
  /// Defines the base frame type.
  /// </summary>
  public enum RobBaseFrameType
  {
    /// <summary>
    /// Undefined is 0 and therefore the default value.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Robot base frame.
    /// </summary>
    IRBRobot = 1,

    /// <summary>
    /// Robot Base frame is fixed on a 3rd party external axis.
    /// </summary>
    Orbit = 2,

    /// <summary>
    /// Robot Base frame is fixed on a linear track.
    /// </summary>
    LinTrack = 3,

    /// <summary>
    /// The Robot Base Frame is fixed on a Conveyor.
    /// </summary>
    LinConveyor = 4,

    /// <summary>
    /// The Robot Base Frame is fixed on a free rotating axis.
    /// </summary>
    FreeRotAxis = 5,

    /// <summary>
    /// The Robot Base Frame is fixed on a rotational Conveyor.
    /// </summary>
    RotConveyor = 6,
  }

  /// <summary>
  /// Members start at 1, so default(RobCalibAbsAccMethod) is 0 and has no name.
  /// </summary>
  public enum RobCalibAbsAccMethod
  {
    RobCalibCalcMasterAbsAccErrParXYZ = 1,
    RobCalibAnalyzeMasterParJacXYZ = 2,
    RobCalibCalcMasterAbsAccErrParR = 3,
    RobCalibAnalyzeMasterParJacR = 4,
  }

  public enum RobCameraStatus
  {
    /// <summary>
    /// Statuses of the Camera are unknown
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Camera Status is disconnected
    /// </summary>
    Disconnected = 1,

    /// <summary>
    /// Camera is in the program mode
    /// </summary>
    Program = 2,

    /// <summary>
    /// Camera is in the state of online running
    /// </summary>
    Running = 3,

    /// <summary>
    /// The camera is not properly configured
    /// </summary>
    Unconfigured = 4
  }

  public enum RobCfgLoadMode
  {
    /// <summary>
    /// No Reset before adding (allows to add entries) (RWS 1.0 value 0)
    /// </summary>
    Add = 0,

    /// <summary>
    /// Reset before adding(deletes all existing entries) (RWS 1.0 value 0)
    /// </summary>
    Replace = 1,

    /// <summary>
    /// Add entries. System will reset the CFG subsystem automatically. (RWS 1.0 value 2)
    /// </summary>
    AddWithReset = 2
  }

  public enum RobCfgSaveMode
  {
    /// <summary>
    /// Save just configured entries to file (RWS 1.0 value 0)
    /// </summary>
    Normal = 0,

    /// <summary>
    /// Save configured entries as well as default entries to file (RWS 1.0 value 0)
    /// </summary>
    NormalEx = 1,

    /// <summary>
    /// Save only internal topics/domains to file (RWS 1.0 value 2)
    /// </summary>
    Internals = 2,

    /// <summary>
    /// Save only basic domains to file (RWS 1.0 value 2)
    /// </summary>
    Types = 3
  }

  public enum RobCfgType
  {
    /// <summary>
    /// Unknown is -1, so default(RobCfgType) is 0, which is Char, not Unknown.
    /// </summary>
    Unknown = -1,
    Char    = 0,
    String  = 1,
    Short   = 2,
    Long    = 3,
    Float   = 4,
    Bool    = 5,
    Byte    = 6,
    Word    = 7,
    Ulong   = 8,
    Ushort  = 9,
    BoolC99 = 10,
  }

  /// <summary>
  /// Values are spaced in tens, and an _ALWAYS member is its base plus 5: MOTION is 40 and
  /// MOTION_ALWAYS 45, MOTSET_ADV is 200 and MOTSET_ADV_ALWAYS 205. Numbers in the gaps, such as 3,
  /// have no name.
  /// </summary>
  public enum RobClassificationKey
  {
    Unspecified = 0,
    ARL = 1,
    ARL_INTERNAL = 2,
    PFLOW = 10,
    BASE = 20,
    MOTSET = 30,
    MOTSET_ALWAYS = 35,
    MOTION = 40,
    MOTION_ALWAYS = 45,
    IO = 50,
    COM = 60,
    INT = 70,
    ERR = 80,
    SYS = 90,
    MATH = 100,
    MOTSET_ADV = 200,
    MOTSET_ADV_ALWAYS = 205,
    MOTION_ADV = 210,
    MOTION_ADV_ALWAYS = 215,
    EXT_COMP = 220,
    MULTI_TASK = 230,
    RAPID_SUP = 380,
    SERVICE = 390,
    POSORI = 400,
    POSE = 410,
    ROBT = 420,
    STR = 430,
    HIDDEN = 500,
    INTERNAL = 600
  }

  public enum RobCollisionPredictionMode
  {
    /// <summary>
    /// Off is 0 and the default, and On is 1.
    /// </summary>
    Off,
    On
  }

  public enum RobControllerExecutionState
  {
    /// <summary>
    /// Running is 0, so default(RobControllerExecutionState) and any unset field of this type read
    /// as Running, not Unknown.
    /// </summary>
    Running = 0,
    Stopped = 1,
    Unknown = 2,
  }

  public enum RobControllerInfoType
  {
    SystemInfo = 0,
    ReleaseInfo = 1,
    ControllerRsf = 2
  }

  public enum RobControllerOperatingMode
  {
    /// <summary>
    /// Unknown (0, the default) and Undefined (7) are distinct values, so a test against one does
    /// not match the other.
    /// </summary>
    Unknown = 0,
    Auto = 1,
    Init = 2,
    ManualReducedSpeed = 3,
    ManualFullSpeed = 4,
    AutoChange = 5,
    ManualFullSpeedChange = 6,
    Undefined = 7,
    Virtual = 8
  }

  public enum RobControllerState
  {
    /// <summary>
    /// Unknown is 0, so an unset state reads as Unknown.
    /// </summary>
    Unknown = 0,
    Init = 1,
    MotorsOff = 2,
    MotorsOn = 3,
    GuardStop = 4,
    EmergencyStop = 5,
    EmergencyStopReset = 6,
    SystemFailure = 7,
  }

  public enum RobCoordSystem
  {
    /// <summary>
    /// Coordinate system is not defined.
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// The reference coordinate system for all robots and tools in the station.
    /// </summary>
    World = 1,

    /// <summary>
    /// Robot coordinate system.
    /// </summary>
    Base = 2,

    /// <summary>
    /// Tool coordinate system.
    /// </summary>
    Tool = 3,

    /// <summary>
    /// Work object coordinate system.
    /// </summary>
    Wobj = 4,
  }

  /// <summary>
  /// Values are explicit and not in declaration order: CtrlRemoved (3) is listed before
  /// CtrlUnavailable (2). No member is 0, so the default value is unnamed.
  /// </summary>
  public enum RobCtrlAvailability
  {
    CtrlAvailable = 1,
    CtrlRemoved = 3,
    CtrlUnavailable = 2
  }

  /// <summary>
  /// BootLevel (2) is listed before SystemLevel (1), so add new members by value, not by position.
  /// The default, 0, is unnamed.
  /// </summary>
  public enum RobCtrlLevel
  {
    BootLevel = 2,
    SystemLevel = 1,
    MotorsOn = 3
  }

  public enum RobCtrlLocation
  {
    /// <summary>
    /// NetworkRC is 0 and therefore the default value.
    /// </summary>
    NetworkRC = 0,
    Local = 1,
    LegacyRemoteVC = 2,
    RemoteVRC = 3,
    rclLocal = 4
  }

  /// <summary>
  /// No member is 0, so the default value of this type has no name.
  /// </summary>
  public enum RobCtrlType
  {
    rctNonSpecific = 0,
    RC = 1,
    VC = 2,
    rctDockerVirtual = 3,
    Robot = 4,
  }

  public enum RobDeviceObjectType
  {
    /// <summary>
    /// The device container can contain any objects.
    /// </summary>
    Device = 0,
    /// <summary>
    /// The int property object can contain an integer value.
    /// </summary>
    IntProperty = 1,
    /// <summary>
    /// The string property object can contain an string value.
    /// </summary>
    StringProperty = 2,
    /// <summary>
    /// The TextIdt property object can contain an string value.
    /// </summary>
    TextIdProperty = 3,
    /// <summary>
    /// The Float property object can contain a floating point value.
    /// </summary>
    FloatProperty = 4,
  }

  public enum RobDisableReason
  {
    /// <summary>
    /// Not disabled.
    /// </summary>
    None = 0,
    /// <summary>
    /// The boot loader is running.
    /// </summary>
    BootServer = 1,
    /// <summary>
    /// System Failure (SF) has occurred.
    /// </summary>
    InSysFail = 2,
    /// <summary>
    /// User has not logged into controller.
    /// </summary>
    RequireUserLogon = 3,
    /// <summary>
    /// Another RWS client than "this" has mastership.
    /// </summary>
    RequireMastership = 4,
    /// <summary>
    /// The client does not have the specified grant.
    /// </summary>
    NoGrants = 5,
    /// <summary>
    /// Controller is executing. (Legacy value. Not used with Robot API.)
    /// </summary>
    Executing = 6,
    /// <summary>
    /// Controller is in Manual Full speed.
    /// </summary>
    InManualFullSpeed = 7,
    /// <summary>
    /// Controller is not loaded or established connection has been shut down.
    /// </summary>
    NotConnected = 8,
    /// <summary>
    /// A robot controller is at the motors-on level.
    /// </summary>
    MotorsOn = 9
  }

  public enum RobEnablingDeviceState
  {
    /// <summary>
    /// Enabled is 0, so an unset value of this type reads as Enabled.
    /// </summary>
    Enabled = 0,
    Disabled = 1
  }

  /// <summary>
  /// Defines possible values for the role of this event log.
  /// </summary>
  public enum RobEventLogDomain
  {
    /// <summary>
    /// Numbers come from position only: Common is 0 and Rapid is 13. Inserting a member shifts
    /// every member after it.
    /// </summary>
    Common,
    Operational,
    System,
    Hardware,
    Program,
    Motion,
    Operator,
    IO,
    UserDefined,
    Safety,
    Internal,
    Process,
    CFG,
    Rapid
  }

  public enum RobEventLogMessageType
  {
    /// <summary>
    /// Values are implicit 0, 1 and 2 by position, and StateChange is the default.
    /// </summary>
    StateChange,
    Warning,
    Error
  }

  public enum RobEventLogRetrievalMode
  {
    /// <summary>
    /// FIFO is 0 and therefore the default.
    /// </summary>
    FIFO,
    LIFO
  }

  /// <summary>
  /// A class containing RAPID task cycle mode constants.
  /// </summary>
  public static class RobExecutionCycle
  {
    /// <summary>
    /// These are int constants, not an enum, so they carry no type check. The negative values are
    /// named sentinels: Forever is -1, Undefined -2 and AsIs -3.
    /// </summary>
    public const int None = 0;
    public const int Once = 1;
    public const int Forever = - 1;
    public const int Undefined = - 2;
    public const int AsIs = - 3;
  }

  public enum RobExecutionEvent
  {
    /// <summary>
    /// Members take the values 0 to 3 by position, and Start is the default. Inserting a member
    /// renumbers every member after it.
    /// </summary>
    Start,
    Stop,
    RegainStart,
    RegainStop
  }

  /// <summary>
  /// A zero-initialised instance has Task null, Event Start and EventInfo Undefined.
  /// </summary>
  public struct RobExecutionEventData
  {
    public string Task;
    public RobExecutionEvent Event;
    public RobExecutionEventInfo EventInfo;
  }

  /// <summary>
  /// Defines the description of the execution event.
  /// </summary>
  public enum RobExecutionEventInfo
  {
    /// <summary>
    /// Undefined reason.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Start reasons are 1 to 3 and stop reasons 4 to 15 and 17, with RegainStop_Ready at 16. A
    /// range test of 4 to 15 for stop reasons misses Stop_Undo.
    /// </summary>
    Start = 1,
    Start_Restart = 2,
    Start_EventRoutine = 3,
    Stop_Instr = 4,
    Stop_Exit = 5,
    Stop_Ready = 6,
    Stop_UserRoutineReady = 7,
    Stop_Step = 8,
    Stop_Break = 9,
    Stop = 10,
    Stop_Error = 11,
    Stop_AtBeginning = 12,
    Stop_AtStructure = 13,
    /// <summary>
    /// A RAPID event routine exited with stopped execution.
    /// </summary>
    Stop_EventRoutineReady = 14,
    Stop_Motion = 15,
    RegainStop_Ready = 16,
    Stop_Undo = 17
  }

  /// <summary>
  /// The execution level of the RAPID execution context.
  /// </summary>
  public enum RobExecutionLevel
  {
    /// <summary>
    /// None is -1, so default(RobExecutionLevel) is Normal (0), not None.
    /// </summary>
    None = - 1,
    Normal = 0,
    Trap = 1,
    User = 2,
  }

  /// <summary>
  /// No member is 0, so default(RobExecutionMode) has no name. Undefined is 8.
  /// </summary>
  public enum RobExecutionMode
  {
    Continous = 1,
    StepIn = 2,
    StepOver = 3,
    StepOut = 4,
    StepBack = 5,
    StepLast = 6,
    StepMotion = 7,
    Undefined = 8,
  }

  /// <summary>
  /// Ready is 0, so a zero-initialised value reads as Ready. Unknown is 4.
  /// </summary>
  public enum RobExecutionState
  {
    /// <summary>
    /// The specific task is waiting for start command,but a valid program is in the task.
    /// </summary>
    Ready = 0,

    /// <summary>
    /// The task is in stop mode,but is ready to start again
    /// </summary>
    Stopped = 1,

    /// <summary>
    /// A valid program is currently running on the specific task
    /// </summary>
    Started = 2,

    /// <summary>
    /// No program is loaded in the specific task.
    /// </summary>
    UnInitiated = 3,

    /// <summary>
    /// The task's state is unknown
    /// </summary>
    Unknown = 4
  }

  public enum RobExecutionType
  {
    /// <summary>
    /// The execution type is unknown.
    /// </summary>
    None = 0,
    Normal = 1,
    Interrupt = 2,
    ExternalInterrupt = 3,
    UserRoutine = 4,
    EventRoutine = 5,
  }

  public enum RobExpressionType
  {
    /// <summary>
    /// none.
    /// </summary>
    None = 0,

    Lit = 1,
    LitAgg = 2,
    Agg = 3,
    Ent = 4,
    Cpt = 5,
    Elt = 6,
    Fnc = 7,
    Exp = 8,
  }

  /// <summary>
  /// The top two bits follow the names: 00 on the _S_ codes, 10 on the ROB_W_ codes and 11 on the
  /// _E_ codes. The base type is uint so that values at or above 0x80000000 fit. An error read as a
  /// signed int, such as -1073478655, maps back with unchecked((RobHResult)(uint)value) to
  /// 0xC0040401, ROB_E_NOTCONNECTED.
  /// </summary>
  public enum RobHResult : uint
  {
    ROB_S_LOCAL_CONTROLLER                = 0x00040401,
    ROB_S_ALREADY_EXISTS                  = 0x00040402,
    /// <summary>
    /// These two warnings have the sign bit set. A sign-bit failure test, as with HRESULT FAILED,
    /// counts them as failures. They differ from errors only in the 0x40000000 bit, which is clear
    /// here.
    /// </summary>
    ROB_W_SUBSCR_LEVEL_USED_LOW           = 0x80040401,
    ROB_W_SUBSCR_LEVEL_USED_MEDIUM        = 0x80040402,
    ROB_E_NOTCONNECTED                    = 0xC0040401,
    ROB_E_CONNECT                         = 0xC0040402,
    ROB_E_TIMEOUT                         = 0xC0040403,
    ROB_E_QFULL                           = 0xC0040404,
    ROB_E_BUSY                            = 0xC0040405,
    ROB_E_MESSAGETOLARGE                  = 0xC0040406,
    ROB_E_INVALIDENCODING                 = 0xC0040408,
    ROB_E_IN_USE                          = 0xC0040409,
    ROB_E_ALREADY_LOGGED_ON               = 0xC0040410,
    ROB_E_CONTROLLER_NOT_PRESENT          = 0xC0040411,
    ROB_E_NETSCAN_ID_REMOVED              = 0xC0040412,
    ROB_E_NOT_LOGGED_ON                   = 0xC0040413,
    ROB_E_LATER_RW_VERSION                = 0xC0040414,
    ROB_E_LATER_RW_REVISION               = 0xC0040415,
    ROB_E_OBSOLETE_RW_VERSION             = 0xC0040416,
    ROB_E_UNSUPPORTED_HELPER              = 0xC0040417,
    ROB_E_WRONGSYSTEM                     = 0xC0040418,
    ROB_E_PCIN_NOT_PRESENT                = 0xC0040419,
    ROB_E_WRONG_CLIENT                    = 0xC0040601,
    ROB_E_FILE_NOT_FOUND                  = 0xC0040602,
    ROB_E_REMOTE_FILE_NOT_FOUND           = 0xC0040603,
    ROB_E_GENERAL_FILE_ERROR              = 0xC0040604,
    ROB_E_GENERAL_REMOTE_FILE_ERROR       = 0xC0040605,
    ROB_E_INVALIDPATH                     = 0xC0040606,
    ROB_E_TRANSFER_ERROR                  = 0xC0040607,
    ROB_E_LOCAL_DEVICE_FULL               = 0xC0040608,
    ROB_E_ALREADY_CONNECTED               = 0xC0040609,
    ROB_E_SRVWIL_RCV_FAIL                 = 0xC004060A,
    MSG_BACKUP_UNDEFINED_ERROR            = 0xC004060B,
    MSG_BACKUP_NIVUI_INTERNAL_ERROR       = 0xC004060C,
    ROB_E_VC_RELEASE_CORRUPT              = 0xC0040701,
    ROB_E_VC_SYSTEM_CORRUPT               = 0xC0040702,
    ROB_E_VC_RUNNING                      = 0xC0040703,
    ROB_E_VC_COLDSTART_REQUIRED           = 0xC0040704,
    ROB_E_VC_OWNERSHIP_NOT_HELD           = 0xC0040705,
    ROB_E_VC_INVALID_SYSTEM_PATH          = 0xC0040706,
    ROB_E_FAIL                            = 0xC0040FFE,
    ROB_E_UNEXPECTED                      = 0xC0040FFF,
    SYS_CTRL_S_OK                         = 0x00048000,
    SYS_CTRL_S_DONE                       = 0x00048001,
    SYS_CTRL_S_PENDING                    = 0x00048002,
    SYS_CTRL_S_GRANTED                    = 0x00048003,
    SYS_CTRL_S_NODATA_IN_EVENT            = 0x00048004,
    SYS_CTRL_S_NO_CHANGE                  = 0x00048005,
    SYS_CTRL_S_NOT_VALID                  = 0x00048006,
    /// <summary>
    /// These three are success-severity codes (top bits 00) despite error-like names, so a sign-bit
    /// failure test passes them. The matching SYS_CTRL_E_ codes, such as 0xC004900d for the syntax
    /// error, are different values.
    /// </summary>
    SYS_CTRL_S_RAPID_SYNTAX_ERROR         = 0x00049000,
    SYS_CTRL_S_RAPID_SEMANTIC_ERROR       = 0x00049001,
    SYS_CTRL_S_MECSTA_NOT_READY           = 0x00049002,
    SYS_CTRL_S_RAPID_UNKNOWN_PROCEDURE    = 0x00049003,
    /// <summary>
    /// This is the success-severity twin of SYS_CTRL_E_CFG_NAME_EXIST. With the severity bits
    /// stripped the two still differ (0x4A401 against 0x4A407).
    /// </summary>
    SYS_CTRL_S_CFG_NAME_EXIST             = 0x0004A401,
    /// <summary>
    /// SYS_CTRL_E_ codes share the 0xC004 high word and are grouped by the low word: 0x84xx for
    /// general and user handling, 0x90xx for RAPID, 0xA0xx for files, 0xA2xx for I/O, 0xA4xx for
    /// configuration, 0xA8xx for mechanical units, calibration and poses, and 0xABxx for the rest.
    /// </summary>
    SYS_CTRL_E_OUTOFMEMORY                = 0xC0048401,
    SYS_CTRL_E_NOTIMPL                    = 0xC0048402,
    SYS_CTRL_E_SERVICE_NOT_SUPPORTED      = 0xC0048403,
    SYS_CTRL_E_ACTIVE_SYSTEM              = 0xC0048404,
    SYS_CTRL_E_NO_DATA                    = 0xC0048405,
    SYS_CTRL_E_DIR_NOT_COMPLETE           = 0xC0048406,
    SYS_CTRL_E_REJECT                     = 0xC0048407,
    SYS_CTRL_E_RESOURCE_NOT_HELD          = 0xC0048408,
    SYS_CTRL_E_INVALIDARG                 = 0xC0048409,
    SYS_CTRL_E_RESTORE_MISMATCH_CONTROLLER_ID = 0xC004840a,
    SYS_CTRL_E_RESTORE_MISMATCH_KEY_ID        = 0xC004840b,
    SYS_CTRL_E_RESTORE_MISMATCH_ROBOT_TYPE    = 0xC004840c,
    SYS_CTRL_E_LOCAL_NOT_ALLOWED          = 0xC004840d,
    SYS_CTRL_E_NOT_LOGGED_ON              = 0xC004840f,
    SYS_CTRL_E_RESOURCE_ALREADY_HELD      = 0xC0048410,
    SYS_CTRL_E_MAX_LIMIT_REACHED          = 0xC0048411,
    SYS_CTRL_E_NO_SUCH_REQUEST            = 0xC0048412,
    SYS_CTRL_E_TIMEOUT                    = 0xC0048413,
    SYS_CTRL_E_NO_LOCAL_USER              = 0xC0048414,
    SYS_CTRL_E_UAS_REJECT                 = 0xC0048415,
    SYS_CTRL_E_UNRESOLVED_URL             = 0xC0048416,
    SYS_CTRL_E_BUFFER_OVERFLOW            = 0xC0048417,
    SYS_CTRL_E_DENIED                     = 0xC0048419,
    SYS_CTRL_E_RESOURCE_HELD              = 0xC004841a,
    SYS_CTRL_E_FEATURE_DISABLED           = 0xC004841b,
    SYS_CTRL_E_MODE_REJECT                = 0xC004841c,
    SYS_CTRL_E_MASTER_REJECT              = 0xC004841d,
    SYS_CTRL_E_BACKUP_IN_PROGRESS         = 0xC004841e,
    SYS_CTRL_E_SYNC_STATE_REJECT          = 0xC004841f,
    SYS_CTRL_E_NOT_ACTIVE_REJECT          = 0xC0048420,
    SYS_CTRL_E_RESTORE_MISMATCH_SYSTEM_ID = 0xC0048421,
    SYS_CTRL_E_RESTORE_MISMATCH_TEMPLATE_ID      = 0xC0048422,
    SYS_CTRL_E_INVALID_CID                = 0xC0048423,
    SYS_CTRL_E_TASK_SELECTION_PANEL_DISABLED     = 0xC0048424,
    SYS_CTRL_E_SYSFAIL_REJECT             = 0xc0048425,
    SYS_CTRL_E_SUBNET_MASK                = 0xc0048426,
    SYS_CTRL_E_IP_ADDRESS                 = 0xc0048427,
    SYS_CTRL_E_IP_ADDRESS_DUPLICATE       = 0xc0048428,
    SYS_CTRL_E_NO_SUCH_CONDITION          = 0xc0048429,
    SYS_CTRL_E_PATH_STILL_ACTIVE          = 0xc004842a,
    SYS_CTRL_E_EXTERNAL_CLIENT_REJECT     = 0xc004842b,
    SYS_CTRL_E_RESOURCE_MOTION_HELD_REJECT = 0xc004842c,
    SYS_CTRL_E_INVALIDSIZE                = 0xC0048430,
    SYS_CTRL_E_NAMEEXIST                  = 0xC0048431,
    SYS_CTRL_E_INVALIDMSG                 = 0xC0048432,
    SYS_CTRL_E_ALREADY_EXISTS             = 0xC0048434,
    SYS_CTRL_E_DEVICE_BUSY                = 0xC0048435,
    SYS_CTRL_E_INVALID_USER_NAME          = 0xC0048440,
    SYS_CTRL_E_INVALID_PASSWD             = 0xC0048441,
    SYS_CTRL_E_USER_NOT_EXIST             = 0xC0048442,
    SYS_CTRL_E_DELETING_OWN_ACCONT        = 0xC0048443,
    SYS_CTRL_E_USER_ALREADY_HAS_ROLE      = 0xC0048444,
    SYS_CTRL_E_USER_MAX_NUMBER_OF_ROLES   = 0xC0048445,
    SYS_CTRL_E_WRONG_PASSW                = 0xc0048446,
    SYS_CTRL_E_USER_CANNOT_CHANGE_PASSWD  = 0xc0048447,
    SYS_CTRL_E_NOT_ALLOWED_TO_DISABLE_OWN_USER = 0xC0048448,
    SYS_CTRL_E_PASSWORD_REQUIREMENT_NOT_FULFILLED = 0xc0048449,
    SYS_CTRL_E_REJECT_TOO_MANY_LOCAL_CLIENTS = 0xc004844e,
    SYS_CTRL_E_PERMISSION_CONTROLLER_STATE_REJECT = 0xC0048452,
    SYS_CTRL_E_PERMISSION_ENERGY_STATE_REJECT = 0xC0048453,
    SYS_CTRL_E_PERMISSION_HPJ_STATE_REJECT= 0xC0048454,
    SYS_CTRL_E_PERMISSION_IMAGE_LOST_REJECT= 0xC0048455,
    SYS_CTRL_E_PERMISSION_MECSTA_REJECT= 0xC0048456,
    SYS_CTRL_E_PERMISSION_RESTR_REJECT= 0xC0048457,
    SYS_CTRL_E_RMMP_E_REJECT              = 0xC0048458,
    SYS_CTRL_E_SYSORCH_ALREADY_ACTIVE     = 0xC0048459,
    SYS_CTRL_E_SYSORCH_POWER_FAIL_IN_PROGRESS = 0xC004845a,
    SYS_CTRL_E_ACCOUNT_LOCKED             = 0xC004845b,
    /// <summary>
    /// Declaration order does not follow numeric order here or in the 0xABxx block below. C#
    /// accepts duplicate enum values without error, and ToString then returns either name, so check
    /// a new value against the whole list.
    /// </summary>
    SYS_CTRL_E_GATEWAY_ADDRESS            = 0xc0048436,
    SYS_CTRL_E_NO_SUCH_SYMBOL             = 0xC0049000,
    SYS_CTRL_E_SOURCEPOS                  = 0xC0049001,
    SYS_CTRL_E_INVALID_PROGRAMFILE        = 0xC0049002,
    SYS_CTRL_E_MOD_AMBNAME                = 0xC0049003,
    SYS_CTRL_E_NO_PROGRAMNAME             = 0xC0049004,
    SYS_CTRL_E_MOD_READ_PROTECTED         = 0xC0049005,
    SYS_CTRL_E_MOD_WRITE_PROTECTED        = 0xC0049006,
    SYS_CTRL_E_EXEC_STATE                 = 0xC0049007,
    SYS_CTRL_E_TASK_STATE                 = 0xC0049008,
    SYS_CTRL_E_NOT_ON_PATH                = 0xC0049009,
    SYS_CTRL_E_EXEC_LEVEL                 = 0xC004900a,
    SYS_CTRL_E_EXEC_CONTEXT_CONFLICT      = 0xC004900b,
    SYS_CTRL_E_RAPID_HEAP_FULL            = 0xC004900c,
    SYS_CTRL_E_RAPID_SYNTAX_ERROR         = 0xC004900d,
    SYS_CTRL_E_RAPID_SEMANTIC_ERROR       = 0xC004900e,
    SYS_CTRL_E_ILLEGAL_ENTRYPOINT         = 0xC004900f,
    SYS_CTRL_E_ILLEGAL_PCP_MOVE           = 0xC0049010,
    SYS_CTRL_E_MAX_ROBTARGETS_EXCEEDED    = 0xC0049011,
    SYS_CTRL_E_NOT_MODPOSSIBLE            = 0xC0049012,
    SYS_CTRL_E_ACTIVE_DISPLACEMENT        = 0xC0049013,
    SYS_CTRL_E_NOT_ON_PATH_CLEAR_DENIED   = 0xC0049014,
    SYS_CTRL_E_PREVIOUS_PATH_REMAINS      = 0xC0049015,
    SYS_CTRL_E_CHANGE_EXEC_MODE           = 0xC0049016,
    SYS_CTRL_E_EXEC_PAST_BEGINNING        = 0xC0049017,
    SYS_CTRL_E_ILLEGAL_TO_MOVE_PCP        = 0xC0049018,
    SYS_CTRL_E_TOO_MANY_USER_LEVELS       = 0xC0049019,
    SYS_CTRL_E_LAST_IN_CALL_CHAIN         = 0xC004901a,
    SYS_CTRL_E_START_ORDER_BREAK          = 0xC004901b,
    SYS_CTRL_E_CHANGE_EXEC_MODE_TASK_RUNNING     = 0xC004901c,
    SYS_CTRL_E_BACKWARD                   = 0xC004901d,
    SYS_CTRL_E_SYMBOL_NOT_PERSISTENT      = 0xC004901e,
    SYS_CTRL_E_EXEC_STATE_BGTSK           = 0xC004901f,
    SYS_CTRL_E_UI_INSTRUCTION_NOT_ACTIVE  = 0xC0049020,
    SYS_CTRL_E_NO_PP                      = 0xC0049021,
    SYS_CTRL_E_SYMBOL_REFERENCED          = 0xC0049023,
    SYS_CTRL_E_GENERAL_FILE_ERROR         = 0xC004a000,
    SYS_CTRL_E_DEVICE_FULL                = 0xC004a001,
    SYS_CTRL_E_WRONG_DISK                 = 0xC004a002,
    SYS_CTRL_E_DEVICE_NOT_READY           = 0xC004a003,
    SYS_CTRL_E_INVALID_PATH               = 0xC004a004,
    SYS_CTRL_E_NO_DEVICE                  = 0xC004a005,
    SYS_CTRL_E_CREATE_DIRECTORY           = 0xC004a006,
    SYS_CTRL_E_DIR_NOT_EXIST              = 0xC004a007,
    SYS_CTRL_E_DIR_EXIST                  = 0xC004a008,
    SYS_CTRL_E_DIR_NOT_EMPTY              = 0xC004a009,
    SYS_CTRL_E_CREATE_FILE                = 0xC004a00b,
    SYS_CTRL_E_FILE_NOT_FOUND             = 0xC004a00c,
    SYS_CTRL_E_FILENAME_TOO_LONG          = 0xC004a00d,
    SYS_CTRL_E_NOT_ENOUGH_SPACE           = 0xC004a00e,
    SYS_CTRL_E_PATH_TOO_LONG              = 0xC004a00f,
    SYS_CTRL_E_IO_UNIT_DISABLE_NOT_ALLOWED= 0xC004a200,
    SYS_CTRL_E_IO_UNIT_NOT_RUNNING        = 0xC004a201,
    SYS_CTRL_E_IO_UNBLOCKED_INSIGNAL      = 0xC004a202,
    SYS_CTRL_E_IO_CROSS_RESULTANT         = 0xC004a203,
    SYS_CTRL_E_IO_SET_BY_DEVICE_TRANSFER  = 0xC004a204,
    SYS_CTRL_E_IO_BLOCKED_IN_MANUAL_MODE  = 0xC004a210,
    SYS_CTRL_E_CFG_DOMAIN_INVALID         = 0xC004a400,
    SYS_CTRL_E_CFG_TYPE_INVALID           = 0xC004a401,
    SYS_CTRL_E_CFG_ATTRIBUTE_INVALID      = 0xC004a402,
    SYS_CTRL_E_CFG_ATTRIBUTE_OUT_OF_RANGE = 0xC004a403,
    SYS_CTRL_E_CFG_INSTANCE_INVALID       = 0xC004a405,
    SYS_CTRL_E_CFG_NAME_EXIST             = 0xC004a407,
    SYS_CTRL_E_CFG_DATA_INCORRECT         = 0xC004a408,
    SYS_CTRL_E_CFG_STRING_ATTRIBUTE_LENGTH= 0xC004a409,
    SYS_CTRL_E_CFG_VERSION                = 0xC004a40a,
    SYS_CTRL_E_CS_NONEXISTENT             = 0xC004a40b,
    SYS_CTRL_E_TOOL_ERROR                 = 0xC004a800,
    SYS_CTRL_E_WOBJ_ERROR                 = 0xC004a801,
    SYS_CTRL_E_MECHUNIT_DEACTIVATED       = 0xC004a802,
    SYS_CTRL_E_MECHPOS_NOT_IN_LIMIT       = 0xC004a803,
    SYS_CTRL_E_NO_SUCH_MECHUNIT           = 0xC004a804,
    SYS_CTRL_E_MECHUNIT_NOT_SINGLE        = 0xC004a805,
    SYS_CTRL_E_NO_TCPROBOT_ACTIVE         = 0xC004a806,
    SYS_CTRL_E_CALIB_NOT_FULL_RANK        = 0xC004a807,
    SYS_CTRL_E_CALIB_TOO_FEW_OR_TOO_MANY_TARGETS = 0xC004a808,
    SYS_CTRL_E_CALIB_BAD_DISPL_RESULT     = 0xC004a809,
    SYS_CTRL_E_CALIB_COLLAPSED_PLANE      = 0xC004a80a,
    SYS_CTRL_E_CALIB_COLLAPSED_NORMALIZATION    = 0xC004a80b,
    SYS_CTRL_E_CALIB_ROBOT_TRACK_NOT_IMPLEMENTED= 0xC004a80c,
    SYS_CTRL_E_CALIB_UNDEFINED_FRAME_COORDINATION = 0xC004a80d,
    SYS_CTRL_E_POSE_X_AXIS_START_END_TOO_CLOSE  = 0xC004a80e,
    SYS_CTRL_E_POSE_DEFINE_COLLAPSED            = 0xC004a80f,
    SYS_CTRL_E_POSE_UNKNOWN_ORIGIN_SWITCH       = 0xC004a810,
    SYS_CTRL_E_POSE_DEFINE_POINTS_TOO_CLOSE     = 0xC004a811,
    SYS_CTRL_E_POSE_OUTSIDE_REACH               = 0xC004a812,
    SYS_CTRL_E_POSE_CONFIG_INCOMPATIBLE         = 0xC004a813,
    SYS_CTRL_E_HPJ_CHANGE_COUNT_MISMATCH        = 0xC004a814,
    SYS_CTRL_E_MECHUNIT_NOT_CONNECTED           = 0xC004a815,
    SYS_CTRL_E_MECSTA_NOT_READY                 = 0xC004a816,
    SYS_CTRL_E_NME_ACTIVATION_ERROR             = 0xC004a817,
    SYS_CTRL_E_POSE_SINGULARITY                 = 0xC004a818,
    SYS_CTRL_E_INVALIDSLOTID              = 0xC004ab00,
    SYS_CTRL_E_QUEUEFULL                  = 0xC004ab01,
    SYS_CTRL_E_CONFIGURATION_LOCKED       = 0xC004ab08,
    SYS_CTRL_E_NOT_MANUAL_MODE            = 0xC004ab09,
    SYS_CTRL_E_NOT_MOTORS_OFF             = 0xC004ab0a,
    SYS_CTRL_E_INVALID_DATA               = 0xC004ab06,
    SYS_CTRL_E_FAIL                       = 0xc004fffe,
    SYS_CTRL_E_UNEXPECTED                 = 0xc004ffff,
    SYS_CTRL_E_OPERATION_FAILED           = 0xC004ab14,
    SYS_CTRL_E_INVALID_PIN_CODE           = 0xC004ab13,
    SYS_CTRL_E_OPERATION_IS_UNLOCKED      = 0xC004ab12,
    SYS_CTRL_E_OPERATION_IS_LOCKED        = 0xC004ab0f,
    SYS_CTRL_E_ALREADY_IN_PROGRESS        = 0xC004ab0e,
    SYS_CTRL_E_OPTION                     = 0xC004ab03,
    SYS_CTRL_E_SC_COMMUNICATION_FAILED    = 0xC004ab0b,
    SYS_CTRL_E_INVALID_ID                 = 0xC004ab04,
    SYS_CTRL_E_NOT_VALIDATED              = 0xC004ab05,
    SYS_CTRL_E_SYNCHCHECK                 = 0xC004ab07,
    /// <summary>
    /// These ROB_E_ codes use the 0x05xx low word and are declared after the SYS_CTRL_ block.
    /// Lowercase hex gives the same value as uppercase.
    /// </summary>
    ROB_E_REMOTE_DISKSPACE                = 0xc004050f,
    ROB_E_CONNECTION_REFUSED              = 0xc0040517,
    ROB_E_CONNECTION_TIMEOUT              = 0xc0040518,
    ROB_E_HOST_ADDRESS                    = 0xc0040519,
    /// <summary>
    /// ROBAPI_E_ codes use their own 0xFAFA high word instead of 0xC004. No member has 0xFAFA0002,
    /// so casting that number gives an unnamed value whose ToString is the decimal number.
    /// </summary>
    ROBAPI_E_NOTFOUND                     = 0xFAFA0001,
    ROBAPI_E_INVALID_DATA                 = 0xFAFA0003,
    ROBAPI_E_TRUSTFAILURE                 = 0xFAFA0004,
    ROBAPI_E_OPERATING_MODE_NOT_CHANGED   = 0xFAFA0005,
  }

  /// <summary>
  /// Defines the access levels
  /// </summary>
  [Flags]
  public enum RobIOAccessLevel
  {
    /// <summary>
    /// No access is defined
    /// </summary>
    None = 0,
    /// <summary>
    /// Signal is allowed accesses from RAPID.
    /// </summary>
    Rapid = 1,
    /// <summary>
    /// Signal is allowed access on the FlexPendant.
    /// </summary>
    LocalManual = 2,
    /// <summary>
    /// Signal is allowed accesses in the auto mode at the FlexPendant.
    /// </summary>
    LocalAuto = 4,
    /// <summary>
    /// Signal is allowed accesses by the remote manual clients (OPC server, Field bus master, etc.)
    /// </summary>
    RemoteManual = 8,
    /// <summary>
    ///Signal is allowed accesses by the remote auto clients (OPC server, Field bus master, etc.).
    /// </summary>
    RemoteAuto = 16
}

  /// <summary>
  /// Defines the configurations for auto logon subscription
  /// </summary>
  public enum RobIOBusAutoConfigurationClientAction
  {
    /// <summary>
    /// The client follows the default configuration
    /// </summary>
    None = 0,

    /// <summary>
    /// The client will be informed about the changes
    /// </summary>
    Inform = 1,

    /// <summary>
    /// The client will be restarted
    /// </summary>
    Restart = 2
  }

  /// <summary>
  /// Defines the configurations for auto logon subscription
  /// </summary>
  public enum RobIOBusAutoConfigurationType
  {
    /// <summary>
    /// Auto logon will generate SignalChanged Event only for units and signals
    /// </summary>
    OnlyUnits = 0,

    /// <summary>
    /// Auto logon will generate SignalChanged Event only for bit signals
    /// </summary>
    OnlyBits = 1,

    /// <summary>
    /// Auto logon will generate SignalChanged Event only for group signals
    /// </summary>
    OnlyGroups = 2,

    /// <summary>
    /// Auto logon will generate SignalChanged Event for both units,bits and group signals
    /// </summary>
    BitsAndGroups = 3,

    /// <summary>
    /// Auto logon will generate SignalChanged Event whose instances are not deleted
    /// </summary>
    OnlyScan = 4
  }

  /// <summary>
  /// Defines the logical states of a I/O bus.
  /// </summary>
  public enum RobIOBusLogicalState
  {
    Unknown = 0,
    Stopped = 1,
    Started = 2
  }

  /// <summary>
  /// Defines the physical states of a I/O bus.
  /// </summary>
  public enum RobIOBusPhysicalState
  {
    Unknown = 0,
    Halted = 1,
    Running = 2,
    Error = 3,
    Startup = 4,
    Init = 5
  }

  /// <summary>
  /// Defines the subscriptions available on a I/O bus.
  /// </summary>
  internal enum RobIOBusSubscriptions
  {
    State = 0
  }

  /// <summary>
  /// Defines the types of configurations to be loaded.
  /// </summary>
  public enum RobIOConfigurationType
  {
    /// <summary>
    /// Defines the configuration to be loaded at runtime.
    /// </summary>
    RobIOConfigurationRunTime = 1,

    /// <summary>
    /// Defines the configuration to be loaded while system boot.
    /// </summary>
    RobIOConfigurationGeneral = 2
  }

  /// <summary>
  /// Defines the firmware upgrade state
  /// </summary>
  public enum RobIOFirmwareUpgradeState
  {
    /// <summary>
    /// not defined firmware upgrade state
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// Values have gaps. The Running states are 10, 11, 15, 20, 25 and 30, followed by Check 40,
    /// Deallocate 45 and Finished 50. Numbers in between, such as 12, have no name.
    /// </summary>
    Automatic = 1,
    Manual = 2,
    Info = 3,
    Allocate = 4,
    Start = 5,
    Running = 10,
    Running_start_received = 11,
    Running_check_in_progress = 15,
    Running_erase_in_progress = 20,
    Running_burn_in_progress = 25,
    Running_end_received = 30,
    Check = 40,
    Deallocate = 45,
    Finished = 50
  }

  /// <summary>
  /// Defines the status codes that can be sent back by the VR server.
  /// </summary>
  public enum RobIOFirmwareUpgradeStatus
  {
    /// <summary>
    /// Indicates an unknown error
    /// </summary>
    Error = - 1,
    /// <summary>
    /// No error occured
    /// </summary>
    OK = 0,
    /// <summary>
    /// Upgrade is ok but a reboot is required
    /// </summary>
    Upgraded = 1,
    /// <summary>
    /// Action will be performed after a reboot
    /// </summary>
    Pending = 2
  }


  /// <summary>
  /// Defines the status of the internal counter
  /// </summary>
  public enum RobIOInternalCounterState
  {
    Unknown = 0,
    Stopped = 1,
    Suspended = 2,
    Running = 3
  }

  /// <summary>
  /// The specific communication device card configuration service
  /// </summary>
  public enum RobIOUnitConfigureService
  {
    Verify = 0,
    Reload = 1,
    Download = 2,
    Reset = 3,
    Update = 4,
  }

  /// <summary>
  /// The specific status of the communication device(cards) provided
  /// </summary>
  public enum RobIOUnitConfigureState
  {
    Unknown = 0,
    Current = 1,
    Verifying = 2,
    Mismatch = 3,
    Error = 4,
    Updating = 5,
    Achieved = 6
  }

  /// <summary>
  /// The Unit configuration status of Input/output device provided.
  /// </summary>
  public enum RobIOUnitConfigureStatus
  {
    Unknown = 0,
    Unconfigured = 1,
    Downloading = 2,
    DownloadErrors = 3,
    Configuring = 4,
    ConfigErrors = 5,
    NodeIDErrors = 6,
    NodeIDOverflow = 7,
    VerifyErrors = 8
}
}
