using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
    /// <summary>
    /// Kinematics services of a virtual controller. RobApi1 has no commands for them; they go
    /// through the RWS connection of the controller.
    /// </summary>
    internal class RobVcKinematics : IRobVcKinematics
    {
        private RobControllerConnectionRobApi1 _conn;

        internal RobVcKinematics(RobControllerConnectionRobApi1 conn)
        {
            _conn = conn;
        }

        private IRobVcKinematics Rws => _conn.GetRWS().VcKinematics;

        public Task<RobJointSolution[]> GetAllJointSolutions(string mechUnit, RobTarget inputPos, RobTypePose toolFrame, bool fixedObject)
            => Rws.GetAllJointSolutions(mechUnit, inputPos, toolFrame, fixedObject);

        public Task<RobJointTarget?> GetCalculatedJointsFromCartesian(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
            => Rws.GetCalculatedJointsFromCartesian(mechUnit, position, refJoints, toolFrame, fixedObject, elogAtError);

        public Task<RobJointTarget?> GetCalculatedJointsFromPose(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
            => Rws.GetCalculatedJointsFromPose(mechUnit, position, refJoints, toolFrame, fixedObject, elogAtError);

        public Task<RobTarget?> GetCalculatedPositionFromJoints(string mechUnit, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
            => Rws.GetCalculatedPositionFromJoints(mechUnit, refJoints, toolFrame, fixedObject, elogAtError);

        public Task SetMechUnitPosition(string mechUnit, RobJointTarget joints)
            => Rws.SetMechUnitPosition(mechUnit, joints);

        public Task SetMechUnitPosition(string mechUnit, RobTypeJoint robJoints)
            => Rws.SetMechUnitPosition(mechUnit, robJoints);
    }
}
