namespace RobotStudio.Services.RobApi
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Kinematics services of a virtual controller. The public members of RobVcKinematicsRWS, which implements it.
    /// </summary>
    public interface IRobVcKinematics
    {
        Task<RobJointSolution[]> GetAllJointSolutions(string mechUnit, RobTarget inputPos, RobTypePose toolFrame, bool fixedObject);
        Task<RobJointTarget?> GetCalculatedJointsFromCartesian(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError);
        Task<RobJointTarget?> GetCalculatedJointsFromPose(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError);
        Task<RobTarget?> GetCalculatedPositionFromJoints(string mechUnit, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError);
        Task SetMechUnitPosition(string mechUnit, RobJointTarget joints);
        Task SetMechUnitPosition(string mechUnit, RobTypeJoint robJoints);
    }
}
