/*
 * Internal subscription lists for motion, RAPID and RAPID task events, plus one internal
 * info-stream signal type. JointStreamNonTCPRobot reuses 224, the value of the public
 * RobInfoStreamMocSignalType.JointPos.
 */
namespace RobotStudio.Services.RobApi.Internal
{
    public enum RobInfoStreamMocSignalTypeInternal
    {
        JointStreamNonTCPRobot = 224
    }

    // Events
    internal enum RobMotionSystemSubscriptions
    {
        MechUnitsModeChange = 0,
        EnergyInfoChange = 1,
        CollisionPrediction = 2
    }

    // Events
    internal enum RobRapidSubscriptions
    {
        ExecutionEvents = 0,
        HoldToRunEvents = 1,
        TaskPanelEvents = 2,
        CtrlExecStateEvents = 3,
        RapidExecStateChange = 4,
        RapidBuildLogChange = 5,
        RapidChange = 6,
        RapidExecStateChange2 = 7,
        ExecutionCycle = 8,
        UIInstruction = 9
    }

    // Events
    internal enum RobRapidTaskSubscriptions
    {
        ExecutionStateChange = 0,
        /// <summary>
        /// Numbering skips 1, so these values cannot serve as contiguous array indexes.
        /// </summary>
        CycleChange = 2,
        RapidTaskChange = 3,
        RapidPCPChange = 4,
        RapidMotionPointerChange = 5,
        RapidTaskBuildLog = 6,
        MotionTaskSyncStateChange = 7
    }
}
