namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Mechanical units, motion and collision data of the controller. The public members of RobMotionControl, which implements it.
    /// </summary>
    public interface IRobMotionControl
    {
        Task<RobMechUnitData[]> GetMechanicalUnitsData();
        Task<string[]> GetMechUnits(string taskName);
        Task<RobTarget> GetCartesianPosition(string mechUnit, string tool, string wobj, RobCoordSystem coord, bool elogAtError);
        Task<int> GetNoOfAxes(string mechUnitName);
        Task<string> GetTool(string mechUnit);
        Task<string> GetWorkObject(string mechUnit);
        Task<string> GetTask(string mechUnit);
        Task<RobMechUnitType> GetMechUnitType(string mechUnit);
        Task SetMechUnitMode(string mechUnit, RobMechUnitMode mode);
        Task<RobMechUnitMode> GetMechUnitMode(string mechUnit);
        Task<RobBaseFrameType> GetBaseFrameType(string mechUnit);
        Task<RobJointTarget> GetJointValues(string mechUnit);
        Task<RobJointTarget> GetJointValuesForTask(string taskName);
        Task SetBaseFrame(string mechUnit, RobTypePose baseFrame);
        Task<RobTypePose> GetBaseFrame(string mechUnit);
        Task SetAxisPose(string mechUnit, int axisNo, RobTypePose axisPose);
        Task<RobTypePose> GetAxisPose(string mechUnit, int axisNo);
        Task<string> GetPayLoad(string mechUnit);
        Task<uint> SubscribeOnMechUnitsModeChanged(Action callback);
        Task<RobMechUnitStatus> GetMechUnitStatus(string mechUnit);
        Task<RobMechUnitStatus> GetSingleAxisStatus(string mechUnit, int axis);
        Task FineCalibrate(string mechUnit, int axis);
        Task SetRevCounter(string mechUnit, int axis);
        Task<RobMechUnitNameAndMode[]> GetMechanicalUnitsModeListOld();
        Task<RobAxisNodeInfo> GetJointAxisInfo(string jointName);
        Task SaveSISData(string mechUnit, string path);
        Task SetCollisionPredictionMode(RobCollisionPredictionMode mode);
        Task<RobCollisionPredictionMode> GetCollisionPredictionMode();
        Task CollisionAvoidanceLoadModels();
        Task CollisionTakeSnapshot(string fileName, int instance, int flags);
        Task<uint> SubscribeOnCollisionPrediction(Action<RobCollisionInfo> callback);
        Task ActivateLeadThrough(string mechUnit);
        Task<RobTypePose[]> CalculateKinematicChain(string mechUnit, RobJointTarget robJoints);
        Task<RobSMBData> GetSMBData(string mechUnit);
        Task UpdateSMBData(string mechUnit, RobSMBControllerSelector type);
        Task ClearSMBData(string mechUnit, RobSMBControllerSelector type);
        Task AbsAccCalibrate(string sourceFile, string resultFile, RobCalibAbsAccMethod method, int? timeout);
        Task<RobCollisionModelInfo> GetCollisionModelInfo(string mechUnit);
    }
}
