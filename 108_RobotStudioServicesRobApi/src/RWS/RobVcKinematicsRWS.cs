/*
 * Computes robot kinematics on a controller through its RWS interface. Each public method packs
 * positions, quaternion orientations, external axes and the robot configuration into an argument
 * string with UrlArgumentBuilder. It posts that string to a motionsystem endpoint of the named
 * mechanical unit with version "2.0" and parses the returned items back into joint or Cartesian
 * targets. The inverse and forward calculations use TryPostAsync and turn a reported error into
 * null, while the all-solutions and position-setting calls use PostAsync and check no error here.
 * The only state is the connection passed in at construction.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobVcKinematicsRWS : IRobVcKinematics
    {
        /// <summary>
        /// Connection whose RwsClient carries every request; it is set once in the constructor and
        /// never replaced.
        /// </summary>
        RobControllerConnectionRWS _conn;

        public RobVcKinematicsRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        /// <summary>
        /// Asks the controller for every joint solution that reaches inputPos with the given tool
        /// frame. The configuration from inputPos.robconf is sent in the order cf1, cf4, cf6, cfx,
        /// and fixedObject is sent as the literal TRUE or FALSE.
        /// </summary>
        public async Task<RobJointSolution[]> GetAllJointSolutions(string mechUnit, RobTarget inputPos, RobTypePose toolFrame, bool fixedObject)
        {
            // Each vector is a bracketed comma list filled from the placeholders, so trans (100,
            // 0, 500) gives curr_position=[100,0,500]; all six external axes are always sent.
            var args = new UrlArgumentBuilder()
                .Add("curr_position", "[{0},{1},{2}]", inputPos.trans.x, inputPos.trans.y, inputPos.trans.z)
                .Add("curr_orientation", "[{0},{1},{2},{3}]", inputPos.rot.q1, inputPos.rot.q2, inputPos.rot.q3, inputPos.rot.q4)
                .Add("curr_ext_joints", "[{0},{1},{2},{3},{4},{5}]", inputPos.extax.eax_a, inputPos.extax.eax_b, inputPos.extax.eax_c, inputPos.extax.eax_d, inputPos.extax.eax_e, inputPos.extax.eax_f)
                .Add("tool_frame_position", "[{0},{1},{2}]", toolFrame.trans.x, toolFrame.trans.y, toolFrame.trans.z)
                .Add("tool_frame_orientation", "[{0},{1},{2},{3}]", toolFrame.rot.q1, toolFrame.rot.q2, toolFrame.rot.q3, toolFrame.rot.q4)
                .Add("robot_fixed_object", fixedObject ? "TRUE" : "FALSE")
                .Add("robot_configuration", "[{0},{1},{2},{3}]", inputPos.robconf.cf1, inputPos.robconf.cf4, inputPos.robconf.cf6, inputPos.robconf.cfx)
                .ToString();

            var response = await _conn.RwsClient.PostAsync($"/rw/motionsystem/mechunits/{mechUnit}/all-joints-solution", args, "2.0").ConfigureAwait(false);

            // Gives one RobJointSolution per response item, in the order the controller returns
            // them. No items gives an empty array, and a single item that float.Parse or int.Parse
            // cannot read aborts the whole result with an exception.
            return response.Items.Select(ParseSolution).ToArray();
		}

        /// <summary>
        /// Copies one solution item into a RobJointSolution: the six robot joints from
        /// robotjoint1..6, external axes eax_a..eax_f from extjoint1..6, and the configuration from
        /// the quarter_rev keys. Floats are read with the invariant culture, so a decimal point is
        /// expected.
        /// </summary>
        RobJointSolution ParseSolution(IRwsResponseItem i)
        {
            RobJointSolution sol = default(RobJointSolution);
            sol.robax.rax_1 = float.Parse(i["robotjoint1"], CultureInfo.InvariantCulture);
            sol.robax.rax_2 = float.Parse(i["robotjoint2"], CultureInfo.InvariantCulture);
            sol.robax.rax_3 = float.Parse(i["robotjoint3"], CultureInfo.InvariantCulture);
            sol.robax.rax_4 = float.Parse(i["robotjoint4"], CultureInfo.InvariantCulture);
            sol.robax.rax_5 = float.Parse(i["robotjoint5"], CultureInfo.InvariantCulture);
            sol.robax.rax_6 = float.Parse(i["robotjoint6"], CultureInfo.InvariantCulture);

            sol.extax.eax_a = float.Parse(i["extjoint1"], CultureInfo.InvariantCulture);
			sol.extax.eax_b = float.Parse(i["extjoint2"], CultureInfo.InvariantCulture);
			sol.extax.eax_c = float.Parse(i["extjoint3"], CultureInfo.InvariantCulture);
			sol.extax.eax_d = float.Parse(i["extjoint4"], CultureInfo.InvariantCulture);
			sol.extax.eax_e = float.Parse(i["extjoint5"], CultureInfo.InvariantCulture);
			sol.extax.eax_f = float.Parse(i["extjoint6"], CultureInfo.InvariantCulture);

			// This parser reads "quarter_rev_j1" with underscores, while ParseRobTarget reads
			// "quarter-rev-j1" with hyphens, so the two response formats differ and keys must not
			// be unified blindly. It uses the current culture, so a locale with unusual sign
			// symbols could change the result.
			sol.conf.cf1 = int.Parse(i["quarter_rev_j1"]);
			sol.conf.cf4 = int.Parse(i["quarter_rev_j4"]);
			sol.conf.cf6 = int.Parse(i["quarter_rev_j6"]);
			sol.conf.cfx = int.Parse(i["quarter_rev_jx"]);
			return sol;
		}

        /// <summary>
        /// Inverse kinematics through the joints-from-cartesian endpoint; GetCalculatedJoints does
        /// the work and yields null on a reported error.
        /// </summary>
        public Task<RobJointTarget?> GetCalculatedJointsFromCartesian(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
        {
            return GetCalculatedJoints("joints-from-cartesian", mechUnit, position, refJoints, toolFrame, fixedObject, elogAtError);
		}

        /// <summary>
        /// Same as GetCalculatedJointsFromCartesian but through the joints-from-pose endpoint.
        /// </summary>
        public Task<RobJointTarget?> GetCalculatedJointsFromPose(string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
        {
            return GetCalculatedJoints("joints-from-pose", mechUnit, position, refJoints, toolFrame, fixedObject, elogAtError);
        }

        /// <summary>
        /// Shared body of both inverse calls, where action is the last URL segment and picks the
        /// endpoint. refJoints goes out as old_rob_joints and old_ext_joints, and elogAtError is
        /// sent as TRUE or FALSE.
        /// </summary>
        async Task<RobJointTarget?> GetCalculatedJoints(string action, string mechUnit, RobTarget position, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
        {
            var args = new UrlArgumentBuilder()
                .Add("curr_position", "[{0},{1},{2}]", position.trans.x, position.trans.y, position.trans.z)
                .Add("curr_ext_joints", "[{0},{1},{2},{3},{4},{5}]", position.extax.eax_a, position.extax.eax_b, position.extax.eax_c, position.extax.eax_d, position.extax.eax_e, position.extax.eax_f)
                .Add("tool_frame_position", "[{0},{1},{2}]", toolFrame.trans.x, toolFrame.trans.y, toolFrame.trans.z)
                .Add("curr_orientation", "[{0},{1},{2},{3}]", position.rot.q1, position.rot.q2, position.rot.q3, position.rot.q4)
                .Add("tool_frame_orientation", "[{0},{1},{2},{3}]", toolFrame.rot.q1, toolFrame.rot.q2, toolFrame.rot.q3, toolFrame.rot.q4)
                .Add("old_rob_joints", "[{0},{1},{2},{3},{4},{5}]", refJoints.robax.rax_1, refJoints.robax.rax_2, refJoints.robax.rax_3, refJoints.robax.rax_4, refJoints.robax.rax_5, refJoints.robax.rax_6)
                .Add("old_ext_joints", "[{0},{1},{2},{3},{4},{5}]", refJoints.extax.eax_a, refJoints.extax.eax_b, refJoints.extax.eax_c, refJoints.extax.eax_d, refJoints.extax.eax_e, refJoints.extax.eax_f)
                .Add("robot_fixed_object", fixedObject ? "TRUE" : "FALSE")
                .Add("robot_configuration", "[{0},{1},{2},{3}]", position.robconf.cf1, position.robconf.cf4, position.robconf.cf6, position.robconf.cfx)
                .Add("elog_at_error", elogAtError ? "TRUE" : "FALSE")
                .ToString();

            var r = await _conn.RwsClient.TryPostAsync($"/rw/motionsystem/mechunits/{mechUnit}/{action}", args, "2.0").ConfigureAwait(false);
            // An error reported by TryPostAsync becomes null, so callers must check HasValue
            // instead of catching an exception.
            if (r.Error != null)
                return null;

            // Single throws InvalidOperationException if the response holds no item or more than
            // one.
            return ParseJointTarget(r.Items.Single());
        }

        /// <summary>
        /// Reads only joint values; unlike ParseSolution it reads no quarter-revolution keys, so
        /// the returned RobJointTarget carries no configuration.
        /// </summary>
        static RobJointTarget ParseJointTarget(IRwsResponseItem item)
        {
            RobJointTarget t = default(RobJointTarget);
            t.robax.rax_1 = float.Parse(item["robotjoint1"], CultureInfo.InvariantCulture);
            t.robax.rax_2 = float.Parse(item["robotjoint2"], CultureInfo.InvariantCulture);
            t.robax.rax_3 = float.Parse(item["robotjoint3"], CultureInfo.InvariantCulture);
            t.robax.rax_4 = float.Parse(item["robotjoint4"], CultureInfo.InvariantCulture);
            t.robax.rax_5 = float.Parse(item["robotjoint5"], CultureInfo.InvariantCulture);
            t.robax.rax_6 = float.Parse(item["robotjoint6"], CultureInfo.InvariantCulture);
            t.extax.eax_a = float.Parse(item["extjoint1"], CultureInfo.InvariantCulture);
            t.extax.eax_b = float.Parse(item["extjoint2"], CultureInfo.InvariantCulture);
            t.extax.eax_c = float.Parse(item["extjoint3"], CultureInfo.InvariantCulture);
            t.extax.eax_d = float.Parse(item["extjoint4"], CultureInfo.InvariantCulture);
            t.extax.eax_e = float.Parse(item["extjoint5"], CultureInfo.InvariantCulture);
            t.extax.eax_f = float.Parse(item["extjoint6"], CultureInfo.InvariantCulture);
            return t;
        }

        /// <summary>
        /// Forward kinematics that sends the joint values and tool frame, with no Cartesian input
        /// and no configuration. It returns the pose the controller computes, or null when
        /// TryPostAsync reports an error.
        /// </summary>
        public async Task<RobTarget?> GetCalculatedPositionFromJoints(string mechUnit, RobJointTarget refJoints, RobTypePose toolFrame, bool fixedObject, bool elogAtError)
		{
			var args = new UrlArgumentBuilder()
                .Add("tool_frame_position", "[{0},{1},{2}]", toolFrame.trans.x, toolFrame.trans.y, toolFrame.trans.z)
                .Add("tool_frame_orientation", "[{0},{1},{2},{3}]", toolFrame.rot.q1, toolFrame.rot.q2, toolFrame.rot.q3, toolFrame.rot.q4)
                .Add("rob_joints", "[{0},{1},{2},{3},{4},{5}]", refJoints.robax.rax_1, refJoints.robax.rax_2, refJoints.robax.rax_3, refJoints.robax.rax_4, refJoints.robax.rax_5, refJoints.robax.rax_6)
                .Add("ext_joints", "[{0},{1},{2},{3},{4},{5}]", refJoints.extax.eax_a, refJoints.extax.eax_b, refJoints.extax.eax_c, refJoints.extax.eax_d, refJoints.extax.eax_e, refJoints.extax.eax_f)
                .Add("robot_fixed_object", fixedObject ? "TRUE" : "FALSE")
                .Add("elog_at_error", elogAtError ? "TRUE" : "FALSE")
                .ToString();

			var r = await _conn.RwsClient.TryPostAsync($"/rw/motionsystem/mechunits/{mechUnit}/pose-from-joints", args, "2.0").ConfigureAwait(false);
			if (r.Error != null)
				return null;

            return ParseRobTarget(r.Items.Single());
		}

        /// <summary>
        /// The configuration comes back from the controller here, and the quaternion components
        /// u0..u3 map to q1..q4 in order. Unlike ParseSolution, int.Parse here uses the invariant
        /// culture.
        /// </summary>
        RobTarget ParseRobTarget(IRwsResponseItem item)
        {
            RobTarget t = default(RobTarget);
            t.trans.x = float.Parse(item["position-x"], CultureInfo.InvariantCulture);
            t.trans.y = float.Parse(item["position-y"], CultureInfo.InvariantCulture);
            t.trans.z = float.Parse(item["position-z"], CultureInfo.InvariantCulture);
            t.rot.q1 = float.Parse(item["robtargetorientation-u0"], CultureInfo.InvariantCulture);
            t.rot.q2 = float.Parse(item["robtargetorientation-u1"], CultureInfo.InvariantCulture);
            t.rot.q3 = float.Parse(item["robtargetorientation-u2"], CultureInfo.InvariantCulture);
            t.rot.q4 = float.Parse(item["robtargetorientation-u3"], CultureInfo.InvariantCulture);
            t.robconf.cf1 = int.Parse(item["quarter-rev-j1"], CultureInfo.InvariantCulture);
            t.robconf.cf4 = int.Parse(item["quarter-rev-j4"], CultureInfo.InvariantCulture);
            t.robconf.cf6 = int.Parse(item["quarter-rev-j6"], CultureInfo.InvariantCulture);
            t.robconf.cfx = int.Parse(item["quarter-rev-jx"], CultureInfo.InvariantCulture);
            t.extax.eax_a = float.Parse(item["extjoint1"], CultureInfo.InvariantCulture);
            t.extax.eax_b = float.Parse(item["extjoint2"], CultureInfo.InvariantCulture);
            t.extax.eax_c = float.Parse(item["extjoint3"], CultureInfo.InvariantCulture);
            t.extax.eax_d = float.Parse(item["extjoint4"], CultureInfo.InvariantCulture);
            t.extax.eax_e = float.Parse(item["extjoint5"], CultureInfo.InvariantCulture);
            t.extax.eax_f = float.Parse(item["extjoint6"], CultureInfo.InvariantCulture);
            return t;
		}
				
		/// <summary>
		/// Sets the mechanical unit to the given robot and external joint values. The task from
		/// PostAsync is returned unawaited, so any failure surfaces only when the caller awaits it.
		/// </summary>
		public Task SetMechUnitPosition(string mechUnit, RobJointTarget joints)
        {
            var args = new UrlArgumentBuilder()
                .Add("rob_joint", "[{0},{1},{2},{3},{4},{5}]", joints.robax.rax_1, joints.robax.rax_2, joints.robax.rax_3, joints.robax.rax_4, joints.robax.rax_5, joints.robax.rax_6)
                .Add("ext_joint", "[{0},{1},{2},{3},{4},{5}]", joints.extax.eax_a, joints.extax.eax_b, joints.extax.eax_c, joints.extax.eax_d, joints.extax.eax_e, joints.extax.eax_f)
                .ToString();

            return _conn.RwsClient.PostAsync($"/rw/motionsystem/mechunits/{mechUnit}/position", args, "2.0");
		}

		/// <summary>
		/// Overload for robot joints only: the external axes are sent as six zeros rather than
		/// omitted.
		/// </summary>
		public Task SetMechUnitPosition(string mechUnit, RobTypeJoint robJoints)
        {
            var args = new UrlArgumentBuilder()
                .Add("rob_joint", "[{0},{1},{2},{3},{4},{5}]", robJoints.rax_1, robJoints.rax_2, robJoints.rax_3, robJoints.rax_4, robJoints.rax_5, robJoints.rax_6)
                .Add("ext_joint", "[0,0,0,0,0,0]")
                .ToString();
            
            return _conn.RwsClient.PostAsync($"/rw/motionsystem/mechunits/{mechUnit}/position", args, "2.0");
		}
    }
}
