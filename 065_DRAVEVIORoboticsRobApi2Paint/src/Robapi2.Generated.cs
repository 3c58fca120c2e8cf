namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    #region 


    #endregion

    #region Enums

    /// <summary>
    /// Controller mechanism states for MC engine
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum McEngineStateId
    {
        /// <summary>
        /// -1 means the engine has not reported a state yet. All real states are 0 or above.
        /// </summary>
        Uninitialized = -1,
        Idle = 0,
        Deciding = 1,
        Preparing = 2,
        WaitingForRobot = 3,
        SettingParameters = 4,
        Changing = 5,
        Post = 6,
        Cancelling = 7,
        Suspended = 8,
    }

    /// <summary>
    /// Robot mechanism states for MC engine
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum CommandId
    {
        /// <summary>
        /// These numbers are sent to the controller, so existing values must not change.
        /// </summary>
        GetMaster = 1,
        ReleaseMaster = 2,
        FlushLogBuffers = 5,
        ControllerResetError = 101,
        ControllerStopExecution = 102,
        ControllerStartContinueProgExec = 103,
        ControllerCancelProgramExec = 104,
        ControllerModeChangeAck = 106,
        ControllerRecovery = 107,
        SystemMotorsOn = 110,
        SystemMotorsOff = 111,
        EnableEnergySaveMode = 130,
        DisableEnergySaveMode = 131,
        RemoteManualModeRequest = 140,
        RemoteAutomaticModeRequest = 141,
        MaterialChangeStart = 200,
        MaterialChangeProceed = 201,
        MaterialChangeSuspend = 202,
        ResumeMaterialChange = 203,
        MaterialChangeCancel = 204,
        MaterialChangeCancelPending = 209,
        MaterialChangeErrorReset = 210,
        ApplicatorEnable = 302,
        ApplicatorDisable = 303,
        ApplicatorFluidEnable = 305,
        ApplicatorfluidDisable = 306,
        ReadMaterialConsumption = 310,
        HighVoltageEnable = 314,
        HighVoltageDisable = 315,
        SetBrushFactor = 320,
        GetBrushFactor = 321,
        CalibrateIpsCurve = 350,
        CalibrateRotationSensor = 355,
        ExecuteProgram = 400,
        MaterialLoad = 401,
        JobQueueHighPriorityInsert = 405,
        ControllerInhibitProduction = 406,
        ExternalStart = 413,
        JobQueueErase = 416,
        GetCurrentJobInformation = 419,
        JobQueuePeek = 420,
        JobQueueAppend = 421,
        JobQueueInsert = 422,
        JobQueueShift = 423,
        JobQueueReadInfo = 424,
        JobQueueGetIdFromEntry = 425,
        JobQueueDelete = 426,
        JobQueueModify = 427,
        JobQueueClear = 428,
        JobQueueSetExtraData = 450,
        CBSServoEnable = 700,
        CBSServoBrake = 701,
        CbsServoCalibration = 702,
        CbsServeroAcceleration = 703,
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
        CbsSemiAutomaticMaintenanceOp = 750,
        AesMoveApplicator = 770,
        AesMoveCleaningUnit = 771,
        AesApplicatorChuckControl = 772,
        AesIntegrityCheck = 775,
        SetAccumulatedVolume = 780,
        GetAccumulatedVolume = 781,
        ResetAccumulatedVolume = 782,
        /// <summary>
        /// Gaps between numbers are reserved. New commands must use their own controller codes, not
        /// renumbered entries.
        /// </summary>
        SaveAccumulatedVolumeData = 789,
    }

    /// <summary>
    /// Command return codes.  All values 0 or greater are a success.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum CommandResultCode
    {
        /// <summary>
        /// Command executed successfully
        /// </summary>
        Ok = 0,
        /// <summary>
        /// There was an error during command execution
        /// </summary>
        CommandFailed = -1,
        /// <summary>
        /// Undefined command id
        /// </summary>
        UnknownCommand = -2,
        /// <summary>
        /// The current user does not have master privelege
        /// </summary>
        NotMaster = -3,
        /// <summary>
        /// The command timed out
        /// </summary>
        Timeout = -4,
        /// <summary>
        /// The command arguments contained an invalid value
        /// </summary>
        InvalidValue = -5,
        /// <summary>
        /// This command cannot be executed in the current system state
        /// </summary>
        IllegalSystemMode = -6,
        /// <summary>
        /// RESERVED: Another resource is blocking this command
        /// </summary>
        ResourceUnavailable = -7,
    }

    /// <summary>
    /// Controller connection state
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum RobApi2ConnectionState
    {
        /// <summary>
        /// State of the RobApi2 connection is currently unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// RobApi2 connection is offline
        /// </summary>
        Error = 1,
        /// <summary>
        /// Websocket has been closed unexpectedly (network failure or robot reboot)
        /// </summary>
        WebsocketErrorClosed = 2,
        /// <summary>
        /// RobApi2 connection is open, but there is no user logged in to the controller
        /// </summary>
        LoggedOff = 3,
        /// <summary>
        /// Current user is logged in to the controller
        /// </summary>
        StatlessConnected = 4,
        /// <summary>
        /// RobApi2 connection is open and controller is ready to accept commands
        /// </summary>
        ConnectedAndControllerReady = 5,
        /// <summary>
        /// Websocket is connecting
        /// </summary>
        WebsocketConnecting = 6,
        /// <summary>
        /// Websocket opened
        /// </summary>
        WebsocketOpen = 7,
        /// <summary>
        /// Websocket closed locally
        /// </summary>
        WebsocketClosed = 8,
    }

    /// <summary>
    /// Quality of a resource value
    /// </summary>
    internal enum RwsResourceQuality
    {
        /// <summary>
        /// Values run 0 to 2 with no flags.
        /// </summary>
        Good = 0,
        Unavailable = 1,
        NonExistent = 2,
    }

    /// <summary>
    /// Severity of log messages
    /// </summary>
    internal enum Severity
    {
        /// <summary>
        /// Log message with information severity level
        /// </summary>
        Info = 1,
        /// <summary>
        /// Log message with warning severity level
        /// </summary>
        Warning = 2,
        /// <summary>
        /// Log message with error severity level
        /// </summary>
        Error = 4,
        /// <summary>
        /// Log message with debug severity level
        /// </summary>
        Debug = 8,

        /// <summary>
        /// Further debug levels keep the doubling pattern.
        /// </summary>
        DebugLevel2 = 16
        ,

        DebugLevel3 = 32
    }



    /// <summary>
    /// A Flags enum, so one value can combine several states as bits. Unknown (0) means no bit is
    /// set.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    [System.Flags]
    public enum RobotstateState
    {
        Unknown = 0,
        Initializing = 1,
        SystemFailure = 2,
        Disabled = 4,
        Stopped = 8,
        StoppedInJob = 16,
        ExecutingIdle = 32,
        ExecutingJob = 64,
    }

    #endregion

    #region Structs

    #endregion

    [System.Diagnostics.CodeAnalysis.SuppressMessage("DRAVEVIO.Robotics.RobApi2.Monitoring.Scripts.Rules", "SecurityRuleSet0011:SetAPIDocumentationSecurity", Justification = "Auto-generated code")]
    public enum CyclestateState
    {
        Unknown = 0,
        /// <summary>
        /// Plain sequential values, not flags, so only one cycle state applies at a time.
        /// </summary>
        Mc_main = 1,
        Pre_main = 2,
        In_module = 3,
        Post_main = 4,
        Inhibited = 5,
        Idle = 6,

    }
}
