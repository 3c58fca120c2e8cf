/*
 * Lists paint commands with fixed numeric identifiers, grouped by hundreds. Controller commands
 * are in the 100s, material change in the 200s, applicator in the 300s, programs and the job queue
 * in the 400s, and CBS, AES and volume operations in the 700s. Every number is set explicitly and
 * the sequence has gaps, so reordering members keeps their values. An int cast to CommandId may
 * still hold a value with no member: Enum.IsDefined returns false for 3 and true for 5, which is
 * FlushLogBuffers.
 */
namespace DRAVEVIO.Robotics.RobApi2.Paint
{
        public enum CommandId
        {
            /// <summary>
            /// Values 1, 2 and 5 sit below the controller group, and 3 and 4 have no member.
            /// </summary>
            GetMaster = 1,
            ReleaseMaster = 2,
            FlushLogBuffers = 5,
            ControllerResetError = 101,
            ControllerStopExecution = 102,
            ControllerStartContinueProgExec = 103,
            ControllerCancelProgramExec = 104,
            ControllerModeChangeAck = 106,
            SystemMotorsOn = 110,
            SystemMotorsOff = 111,
            /// <summary>
            /// The material change group leaves 205 to 208 unnamed, so 204 is followed by 209.
            /// </summary>
            MaterialChangeStart = 200,
            MaterialChangeProceed = 201,
            MaterialChangeSuspend = 202,
            ResumeMaterialChange = 203,
            MaterialChangeCancel = 204,
            MaterialChangeCancelPending = 209,
            MaterialChangeErrorReset = 210,
            /// <summary>
            /// Applicator values skip 300, 301 and 304, which shows each number is assigned by hand
            /// rather than by position.
            /// </summary>
            ApplicatorEnable = 302,
            ApplicatorDisable = 303,
            ApplicatorFluidEnable = 305,
            ApplicatorfluidDisable = 306,
            ReadMaterialConsumption = 310,
            HighVoltageEnable = 314,
            HighVoltageDisable = 315,
            SetBrushFactor = 320,
            GetBrushFactor = 321,
            CalibrateIPSCurve = 350,
            CalibrateRotationSensor = 355,
            /// <summary>
            /// Program and job queue commands run from 400 to 450, and most queue operations sit in
            /// the block from 420 to 428.
            /// </summary>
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
            /// <summary>
            /// CBS commands start at 700, and SaveCbsData and GetCbsState also fall inside this
            /// block.
            /// </summary>
            CBSServoEnableOperationOperation = 700,
            CBSServoBrakeOperation = 701,
            CbsServoCalibration = 702,
            CbsServeroAcceleration = 703,
            CbsServoSpeed = 704,
            CbsResetStatesAndRereadData = 705,
            CbsRereadBypassFile = 706,
            CbsResetMaintenanceCounters = 707,
            SaveCbsData = 708,
            GetCbsState = 709,
            CBSArmVerticalOp = 710,
            CBSGripperOperation = 711,
            CBSServoMove = 712,
            CBSStationLocking = 713,
            CBSApplicatorControl = 714,
            CbsMarkCartridgeAsUnclean = 725,
            CbsMarkIfsAsUnclean = 726,
            CbsAddManualCartridge = 730,
            CbsRemoveManualCartridge = 731,
            CbsSemiAutomaticMaintenanceOp = 750,
            /// <summary>
            /// AES commands occupy 770 to 775, and the accumulated volume commands occupy 780 to
            /// 789.
            /// </summary>
            AesMoveApplicator = 770,
            AesMoveCleaningUnit = 771,
            AesApplicatorChuckControl = 772,
            AesIntegrityCheck = 775,
            SetAccumulatedVolume = 780,
            GetAccumulatedVolume = 781,
            ResetAccumulatedVolume = 782,
            SaveAccumulatedVolume = 789
        }
    }
