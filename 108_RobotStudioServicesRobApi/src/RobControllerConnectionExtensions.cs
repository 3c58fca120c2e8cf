using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// Configuration facts about the mechanical units of a connection.
    /// </summary>
    public static class RobControllerConnectionExtensions
    {
        public enum RobotType
        {
            Standard,
            /// <summary>
            /// A four-axis robot (axes 1, 2, 3 and 6), such as a palletizer.
            /// </summary>
            Palletizer
        }

        /// <summary>
        /// The kind of robot of a mechanical unit and its robot type name, from the MOC
        /// configuration (MECHANICAL_UNIT use_robot, ROBOT use_robot_type and use_joint_0..5).
        /// A unit without a robot is Standard with a null name.
        /// </summary>
        public static async Task<Tuple<RobotType, string>> GetConfigRobotType(this RobControllerConnection conn, string mechUnit)
        {
            string robot = await conn.Configuration.TryGetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnit, "use_robot", true).ConfigureAwait(false);
            if (string.IsNullOrEmpty(robot))
                return Tuple.Create(RobotType.Standard, (string)null);
            string typeName = await conn.Configuration.TryGetAttributeValue("MOC", "ROBOT", robot, "use_robot_type", true).ConfigureAwait(false);
            int joints = 0;
            for (int i = 0; i < 6; i++)
            {
                if (!string.IsNullOrEmpty(await conn.Configuration.TryGetAttributeValue("MOC", "ROBOT", robot, "use_joint_" + i, true).ConfigureAwait(false)))
                    joints++;
            }
            return Tuple.Create(joints == 4 ? RobotType.Palletizer : RobotType.Standard, typeName);
        }
    }
}
