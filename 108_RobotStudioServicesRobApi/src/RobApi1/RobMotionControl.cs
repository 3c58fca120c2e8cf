/*
 * Sends motion-system requests to a robot controller over a shared connection and turns the text
 * replies into typed values. Each public method builds a resource path, a command name and an
 * argument string, then calls SendCommand or Subscribe on the connection. The lambda or private
 * parser passed with the call converts the reply text. Per-unit calls append the mechanical unit
 * name to "/MOTIONSYSTEM/MECHUNITS/", system-wide calls use "/MOTIONSYSTEM", and task calls use
 * "/RAPID/" plus the task name. The class holds no state of its own beyond the connection given to
 * its constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi.RobApi1
{
    public class RobMotionControl : IRobMotionControl
    {
        /// <summary>
        /// Every request and subscription in this class goes through this one connection.
        /// </summary>
        private RobControllerConnectionRobApi1 _conn; 
		/// <summary>
		/// The unit name is appended with no separator, so the unit "M1" gives
		/// "/MOTIONSYSTEM/MECHUNITS/M1".
		/// </summary>
		private const string _baseUrl = "/MOTIONSYSTEM/MECHUNITS/";

        /// <summary>
        /// The connection is stored without a null check, so a null connection only fails at the
        /// first request.
        /// </summary>
        internal RobMotionControl(RobControllerConnectionRobApi1 conn)
        {
	        _conn = conn; 
        }

        public Task<RobMechUnitData[]> GetMechanicalUnitsData()
        {
            return _conn.SendCommand<RobMechUnitData[]>("Get", "/MOTIONSYSTEM",
                "MechUnitsInfo", string.Empty,
                (s) =>
                {
                    // Tab-separated records with empty entries dropped; the loop starts at index
                    // 1, so the first field is never treated as a unit.
                    var scanner = s.Split(new char[]{'\t'}, StringSplitOptions.RemoveEmptyEntries);
                    var result = new List<RobMechUnitData>();
                    for (var i = 1; i < scanner.Length; ++i)
                    {
                        RobMechUnitData current = new RobMechUnitData();
                        // Splitting on single spaces keeps empty tokens, and the tokens are read
                        // as key/value pairs, so "name M1 mode Activated dm 1" sets name M1, mode
                        // Activated and driveModule 1.
                        var split = scanner[i].Split(new char[]{' '});
                        int j = 0;
                        // Stopping at Length - 1 means a trailing key with no value is ignored
                        // rather than indexing past the end.
                        while (j < split.Length - 1)
                        {
                            var value = split[j + 1];
                            // Keys other than name, mode and dm are skipped, leaving those fields
                            // at their defaults.
                            switch (split[j])
                            {
                                case "name":
                                    current.name = value;
                                    break;
                                case "mode":
                                    // Enum.Parse is case-sensitive here and throws on a mode name
                                    // the enum does not define, which fails the whole reply.
                                    current.mode = (RobMechUnitMode)Enum.Parse(typeof (RobMechUnitMode), value);
                                    break;
                                case "dm":
                                    current.driveModule = int.Parse(value);
                                    break;
                            }
                            j += 2;
                        }
                        result.Add(current);
                    }
                    return result.ToArray();
                });
        }
		public Task<string[]> GetMechUnits(string taskName)
		{
            return _conn.SendCommand<string[]>("Get", "/RAPID/" + taskName,
                    "MechUnits", "0 -1", UnpackGetMechUnits);
			
		}
        /// <summary>
        /// The reply is ';'-separated: a count first, then three fields per unit with the name
        /// first, so "2;A;x;y;B;x;y" gives A (index 1) and B (index 4).
        /// </summary>
        private string[] UnpackGetMechUnits(string s)
        {
            string[] scanner = s.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries);
            //remove count from first element
            var count = int.Parse(scanner[0]);
            var result = new string[count];
            // If the count is larger than the fields actually present, reading scanner[1 + k * 3]
            // throws IndexOutOfRangeException.
            for (int k = 0; k < count; ++k)
            {
                result[k] = scanner[1 + k * 3];
            }
            return result;
        }

        public Task<RobTarget> GetCartesianPosition(string mechUnit, string tool, string wobj, RobCoordSystem coord, bool elogAtError)
        {
            //Fix parameters
            string str;
            switch (coord)
            {
                case RobCoordSystem.World:
                    str = "World";
                    break;
                case RobCoordSystem.Base:
                    str = "Base";
                    break;
                case RobCoordSystem.Wobj:
                    str = "Wobj";
                    break;
                default:
                    // The exception is handed to TaskUtils.Fail and returned rather than thrown,
                    // so no request is sent for an unsupported coordinate system.
                    return TaskUtils.Fail<RobTarget>(new ArgumentException("GetCartesianPosition. Invalid coord system: " +coord.ToString(), "coord"));
            }
            str += " ";
            str += (string.IsNullOrEmpty(tool)) ? "<none>" : tool;
            str += " ";
            str += (string.IsNullOrEmpty(wobj)) ? "<none>" : wobj;
            str += " ";
            str += (elogAtError) ? "true" : "false";

            return _conn.SendCommand<RobTarget>("Get", (_baseUrl+mechUnit), "RobotTarget",
                    str, s => Unpack.ParseTarget(s, true));
        }

        public Task<int> GetNoOfAxes(string mechUnitName)
        {
            // int.Parse throws if the reply is not a plain integer.
            return _conn.SendCommand<int>("Get", _baseUrl+mechUnitName, "NoOfAxes",
                string.Empty,  s => int.Parse(s));
        }

		public Task<string> GetTool(string mechUnit)
		{
			string url = _baseUrl+mechUnit;

			// The reply text is returned unchanged; GetWorkObject, GetTask and GetPayLoad follow
			// the same pattern.
			return _conn.SendCommand<string>("Get", url, "Tool", "", s => s);
		}

        public Task<string> GetWorkObject(string mechUnit)
        {
			string url = _baseUrl+mechUnit;

            return _conn.SendCommand<string>("Get", url, "WObj", "", s => s);
        }

        public Task<string> GetTask(string mechUnit)
        {
            string url = _baseUrl + mechUnit;

			return _conn.SendCommand<string>("Get", url, "Task", "", s => s);
        }

        public Task<RobMechUnitType> GetMechUnitType(string mechUnit)
        {
			string url = _baseUrl + mechUnit;

         	return _conn.SendCommand<RobMechUnitType>("Get", url, "Type", "", UnpackMechUnitType);
        }

		/// <summary>
		/// Matching is exact and case-sensitive; "Robot" maps to MultiAxis, and any other text
		/// throws a plain Exception.
		/// </summary>
		private RobMechUnitType UnpackMechUnitType(string s)
		{
			switch(s)
			{
				case "TCPRobot":
					return RobMechUnitType.TcpRobot;
				case "Robot":
					return RobMechUnitType.MultiAxis;
				case "Single":
					return RobMechUnitType.SingleAxis;
				case "None":
					return RobMechUnitType.None;
				default:
					throw new Exception("GetMechUnitType(): Invalid response");
			}
		}

        public Task SetMechUnitMode(string mechUnit, RobMechUnitMode mode)
        {
            string url = _baseUrl + mechUnit;
            // Every mode other than Activated is sent as "Deactivated".
            string modeString = mode == RobMechUnitMode.Activated?"Activated":"Deactivated";

            return _conn.SendCommand("Set", url, "Mode", modeString);
        }

        public Task<RobMechUnitMode> GetMechUnitMode(string mechUnit)
        {
            string url = _baseUrl + mechUnit;

            // Only the exact reply "Activated" maps to Activated; any other text, including a
            // different casing, becomes Deactivated.
            return _conn.SendCommand<RobMechUnitMode>("Get", url, "Mode", "",
                mode => mode=="Activated"?RobMechUnitMode.Activated:RobMechUnitMode.Deactivated);
        }

        public Task<RobBaseFrameType> GetBaseFrameType(string mechUnit)
        {
			string url = _baseUrl+mechUnit;

			return _conn.SendCommand<RobBaseFrameType>("Get", url, "BaseFrameType", "",
				s => {
					// Exact, case-sensitive matching; unknown text throws an ArgumentException
					// with no message.
					switch(s)
					{
						case "IRBRobot":
							return RobBaseFrameType.IRBRobot;
						case "Orbit":
							return RobBaseFrameType.Orbit;
						case "LinTrack":
							return RobBaseFrameType.LinTrack;
						case "LinConveyor":
							return RobBaseFrameType.LinConveyor;
						case "FreeRotAxis":
							return RobBaseFrameType.FreeRotAxis;
						case "RotConveyor":
							return RobBaseFrameType.RotConveyor;
						case "Undefined":
							return RobBaseFrameType.Undefined;
						default:
							throw new ArgumentException();
					}
				}
				);
        }

        public Task<RobJointTarget> GetJointValues(string mechUnit)
        {	
            return _conn.SendCommand<RobJointTarget>(
			 		"Get", _baseUrl+mechUnit, "JointTargetAllways", string.Empty,
					 s => {
					 	// The reply is split on brackets and commas, and empty entries are
					 	// dropped. Values are read from the even indices 0 to 22, skipping the
					 	// token between each pair. A reply with fewer than 23 tokens throws
					 	// IndexOutOfRangeException.
					 	var parts = s.Split(new char[]{'[',']', ','}, StringSplitOptions.RemoveEmptyEntries);
					 	RobJointTarget result = new RobJointTarget();
						// The invariant culture keeps '.' as the decimal separator whatever the
						// local settings are.
						result.robax.rax_1 = float.Parse(parts[0],System.Globalization.CultureInfo.InvariantCulture);
						result.robax.rax_2 = float.Parse(parts[2],System.Globalization.CultureInfo.InvariantCulture);
						result.robax.rax_3 = float.Parse(parts[4],System.Globalization.CultureInfo.InvariantCulture);
						result.robax.rax_4 = float.Parse(parts[6],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_5 = float.Parse(parts[8],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_6 = float.Parse(parts[10],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_a = float.Parse(parts[12],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_b = float.Parse(parts[14],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_c = float.Parse(parts[16],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_d = float.Parse(parts[18],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_e = float.Parse(parts[20],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_f = float.Parse(parts[22],System.Globalization.CultureInfo.InvariantCulture);
						return result;

					 });

        }

        public Task<RobJointTarget> GetJointValuesForTask(string taskName)
        {
            return _conn.SendCommand<RobJointTarget>(
                    "Get", "/RAPID/"+taskName, "JointTarget", string.Empty,
                     s => {
                        // Unlike GetJointValues, this skips parts[0] and reads twelve consecutive
                        // tokens from index 1 to 12.
                        var parts = s.Split(new char[]{'[',']', ','}, StringSplitOptions.RemoveEmptyEntries);
                        RobJointTarget result = new RobJointTarget();
                        result.robax.rax_1 = float.Parse(parts[1],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_2 = float.Parse(parts[2],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_3 = float.Parse(parts[3],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_4 = float.Parse(parts[4],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_5 = float.Parse(parts[5],System.Globalization.CultureInfo.InvariantCulture);
                        result.robax.rax_6 = float.Parse(parts[6],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_a = float.Parse(parts[7],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_b = float.Parse(parts[8],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_c = float.Parse(parts[9],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_d = float.Parse(parts[10],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_e = float.Parse(parts[11],System.Globalization.CultureInfo.InvariantCulture);
                        result.extax.eax_f = float.Parse(parts[12],System.Globalization.CultureInfo.InvariantCulture);
                        return result;

                     });

        }

		public Task SetBaseFrame(string mechUnit, RobTypePose baseFrame)
		{
			// Translation is multiplied by 1000 before sending while the quaternion goes as is, so
			// x = 0.25 is sent as 250. The invariant culture keeps '.' in the numbers.
			string poseargs = String.Format(System.Globalization.CultureInfo.InvariantCulture, 
					"-Pose {0},{1},{2},{3},{4},{5},{6}",
					baseFrame.trans.x * 1000.0f, baseFrame.trans.y * 1000.0f, baseFrame.trans.z * 1000.0f,
					baseFrame.rot.q1,baseFrame.rot.q2,baseFrame.rot.q3,baseFrame.rot.q4
				);
			return _conn.SendCommand("Set", _baseUrl+mechUnit, "BaseFrame", poseargs);
		}
		
		public Task<RobTypePose> GetBaseFrame(string mechUnit)
		{
			// The reply is parsed by Unpack.ParsePose with its second argument set to true, as in
			// GetCartesianPosition's target parsing.
			return _conn.SendCommand<RobTypePose>("Get", _baseUrl+mechUnit, "BaseFrame", "",
					s => Unpack.ParsePose(s, true));
		}

		public Task SetAxisPose(string mechUnit, int axisNo, RobTypePose axisPose)
		{
			// The same pose format as SetBaseFrame with an axis prefix; axis 2 gives "-Axis 2
			// -Pose x,y,z,q1,q2,q3,q4".
			string poseargs = String.Format(System.Globalization.CultureInfo.InvariantCulture,
					"-Axis {0} -Pose {1},{2},{3},{4},{5},{6},{7}",
					axisNo, axisPose.trans.x * 1000.0f, axisPose.trans.y * 1000.0f, axisPose.trans.z * 1000.0f,
					axisPose.rot.q1,axisPose.rot.q2,axisPose.rot.q3,axisPose.rot.q4
				);
			return _conn.SendCommand("Set", _baseUrl+mechUnit, "AxisPose", poseargs);
		}
		
		public Task<RobTypePose> GetAxisPose(string mechUnit, int axisNo)
		{
			return _conn.SendCommand<RobTypePose>("Get", _baseUrl+mechUnit, "AxisPose", "-Axis "+axisNo.ToString(),
					s => Unpack.ParsePose(s, true));
		}

        public Task<string> GetPayLoad(string mechUnit)
        {
			string url = _baseUrl+mechUnit;

			return _conn.SendCommand<string>("Get", url, "Payload", "", s => s);
        }

        public Task<uint> SubscribeOnMechUnitsModeChanged(Action callback)
        {
			// The event payload is discarded and the callback takes no arguments, so a caller must
			// query again, for example with GetMechUnitMode, to learn the new state.
			return _conn.Subscribe(
					"/MOTIONSYSTEM",
					0u,
					0, 
					"MecModeChCo", 
					string.Empty,
					ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT,
					RobContainData.Data,
					(data) =>
					{
                        callback();
					}
					);
        }

        public Task<RobMechUnitStatus> GetMechUnitStatus(string mechUnit)
        {
			string url = _baseUrl+mechUnit;

			return _conn.SendCommand<RobMechUnitStatus>("Get", url, "Status", "", UnpackStatus);
        }

        public Task<RobMechUnitStatus> GetSingleAxisStatus(string mechUnit, int axis)
        {
			string url = _baseUrl+mechUnit;

			// Shares UnpackStatus with GetMechUnitStatus and only adds "-Axis n" to the request.
			return _conn.SendCommand<RobMechUnitStatus>("Get", url, "Status",
					string.Format("-Axis {0}",axis), UnpackStatus);
        }

		private RobMechUnitStatus UnpackStatus(string s)
		{
			// Exact, case-sensitive mapping; any other reply throws an ArgumentException with no
			// message.
			switch(s)
			{
				case "Initiated":
					return RobMechUnitStatus.Initiated;
				case "NotCommutated":
					return RobMechUnitStatus.NotCommutated;
				case "NotCalibrated":
					return RobMechUnitStatus.NotCalibrated;
				case "NotAMSSynchronized":
					return RobMechUnitStatus.NotAMSSynchronized;
				case "NotSMSSynchronized":
					return RobMechUnitStatus.NotSMSSynchronized;
				case "Synchronized":
					return RobMechUnitStatus.Synchronized;
				case "Undefined":
					return RobMechUnitStatus.Undefined;
                case "Locked":
                    return RobMechUnitStatus.Locked;
                case "LockedShow":
                    return RobMechUnitStatus.LockedShow;
				default:
					throw new ArgumentException();
			}
		}

        public Task FineCalibrate(string mechUnit, int axis)
        {
			// Sent with the Set verb and no reply parser, so the task only reports completion or
			// failure.
			return _conn.SendCommand("Set", _baseUrl+mechUnit, "FineCalibrate", 
					string.Format("-Axis {0}",axis));
        }

        public Task SetRevCounter(string mechUnit, int axis)
        {
			return _conn.SendCommand("Set", _baseUrl+mechUnit, "Syncronize",
					string.Format("-Axis {0}",axis));
        }

		public Task<RobMechUnitNameAndMode[]> GetMechanicalUnitsModeListOld()
		{
			return _conn.SendCommand<RobMechUnitNameAndMode[]>("Get", "/MOTIONSYSTEM",
					"MecunitsMode", "",
					s => {
								// Unlike GetMechanicalUnitsData, this keeps the first
								// tab-separated field. It splits each field on spaces with empty
								// entries dropped and reads the token after "name" and after
								// "mode".
								return s.Split(new char[]{'\t'}, StringSplitOptions.RemoveEmptyEntries)
										.Select(p => {
												var sp = p.Split(new char[]{' '},
												    StringSplitOptions.RemoveEmptyEntries).ToList();
												return new RobMechUnitNameAndMode()
												{
												    Name = sp[sp.IndexOf("name") + 1],
                                                    Mode = (sp[sp.IndexOf("mode") + 1] == "1") ? RobMechUnitMode.Activated : RobMechUnitMode.Deactivated
												};
											})
										.ToArray();
								}); 
		}

		public Task<RobAxisNodeInfo> GetJointAxisInfo(string jointName)
		{
			return _conn.SendCommand<RobAxisNodeInfo>(
					"Get", "/MOTIONSYSTEM",
					"AxisNodeInfo", jointName,
					s => {
						RobAxisNodeInfo result = new RobAxisNodeInfo();
						// The reply is read as flag/value pairs such as "-safetyid 3 -nodenr 0
						// -type X", and unknown flags are skipped.
						var split = s.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
						// The i + 1 bound stops before a trailing flag that has no value.
						for (int i = 0; i+1 < split.Length; i+= 2)
						{
						    var value = split[i + 1];
						    switch (split[i])
						    {
						        case "-safetyid":
						            result.SafetyId = int.Parse(value);
						            break;
						        case "-nodenr":
						            // A reply of "-nodenr 0" therefore yields NodeNr 1.
						            result.NodeNr = int.Parse(value) + 1; //account for apl api off-by-1 error
						            break;
						        case "-type":
						            // Enum.Parse throws if the type name is not defined in
						            // RobPduType.
						            result.Type = (RobPduType)Enum.Parse(typeof(RobPduType), value);
						            break;
						    }
						}
						return result;
					});
		}

		public Task SaveSISData(string mechUnit, string path)
		{
			// Strips the five-character "ctrl:" prefix, so "ctrl:data/sis" becomes "data/sis"; a
			// null path throws at StartsWith.
			if (path.StartsWith("ctrl:")) path = path.Substring(5);
			// The path is wrapped in double quotes so that spaces in it stay in a single argument.
			string args = string.Format("-Path \"{0}\"", path);

			// This is sent with the Get verb even though it writes data, and no reply parser is
			// given.
			return _conn.SendCommand("Get", _baseUrl + mechUnit, "SaveSISData", args);
		}

        public Task SetCollisionPredictionMode(RobCollisionPredictionMode mode)
        {
            string url = "/MOTIONSYSTEM";
            string modeString = mode == RobCollisionPredictionMode.On ? "On" : "Off";

            return _conn.SendCommand("Set", url, "CollisionPrediction", modeString);
        }

        public Task<RobCollisionPredictionMode> GetCollisionPredictionMode()
        {
            string url = "/MOTIONSYSTEM";

            return _conn.SendCommand(
                "Get", url, "CollisionPrediction", "",
                s => String.Equals(s, "on", StringComparison.OrdinalIgnoreCase)
                        ? RobCollisionPredictionMode.On
                        : RobCollisionPredictionMode.Off);
        }

        public Task CollisionAvoidanceLoadModels()
        {
            return _conn.SendCommand<object>(
                "Set", "/MOTIONSYSTEM", "CollpredLoadModels", "",
                s => {
                    // Only "ok" or "-status ok" count as success; any other reply throws with the
                    // reply text in the message.
                    if(s != "ok" && s != "-status ok")
                        throw new Exception("CollpredLoadModels returned " + s);
                    // The typed result is never used, since the method exposes a plain Task.
                    return null;
                });
        }

        public Task CollisionTakeSnapshot(string fileName, int instance, int flags)
        {
            // The file name is quoted; instance and flags are written as plain integers.
            var args = String.Format("-filename \"{0}\" -instance {1} -flags {2}",
                fileName, instance, flags);
            
            return _conn.SendCommand("Set", "/MOTIONSYSTEM", "CollpredTakeSnapshot", args);
        }

        public Task<uint> SubscribeOnCollisionPrediction(Action<RobCollisionInfo> callback)
        {
            return _conn.Subscribe(
                "/MOTIONSYSTEM", 2u, 0, "CollpredSubscribe",
                string.Empty, ROBCTRL_EVENT_FILTER.REF_EVENT_ON_EVENT,
                RobContainData.Data,
                (data) => 
                {
                    // The event data is unpacked into named properties before the fields are read.
                    var unpacked = Unpack.UnpackProperties(data.Data);
                    string planner;
                    RobCollisionInfo result = new RobCollisionInfo();
                    // The callback fires only when "planner" parses as an integer and both "obj1"
                    // and "obj2" are present; otherwise the event is dropped without notice.
                    if(unpacked.TryGetValue("planner", out planner) &&
                       Int32.TryParse(planner, out result.MotionPlanner) &&
                       unpacked.TryGetValue("obj1", out result.Object1) &&
                       unpacked.TryGetValue("obj2", out result.Object2))
                    {
                        callback(result);
                    }
                });
        }

        public Task ActivateLeadThrough(string mechUnit)
        {
            var url = _baseUrl+mechUnit;
            // The argument string is fixed, so the mechanical unit is the only thing the caller
            // chooses.
            var data = "-activate 1 -cartesian 0 -softness 1,1,1,1,1,1,1";

            return _conn.SendCommand("Set", url, "ComplianceLeadThrough", data);
        }

        public Task<RobTypePose[]> CalculateKinematicChain(string mechUnit, RobJointTarget robJoints)
        {
            // Writes the six robot and six external joint values, in invariant culture, as
            // "-RobJoints<a,...,f>-ExtJoints<a,...,f>".
            var data = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                "-RobJoints<{0},{1},{2},{3},{4},{5}>-ExtJoints<{6},{7},{8},{9},{10},{11}>",
                robJoints.robax.rax_1, robJoints.robax.rax_2, robJoints.robax.rax_3, robJoints.robax.rax_4,
                robJoints.robax.rax_5, robJoints.robax.rax_6, robJoints.extax.eax_a, robJoints.extax.eax_b,
                robJoints.extax.eax_c, robJoints.extax.eax_d, robJoints.extax.eax_e, robJoints.extax.eax_f);

            return _conn.SendCommand<RobTypePose[]>(
                "Get", _baseUrl+mechUnit, "CalcKinematicChain", data,
                s => s.Split(new char[]{'[',']'}, StringSplitOptions.RemoveEmptyEntries).Skip(1).Where(i => i != ",").Select(i => RobotStudio.Services.RobApi.Internal.Unpack.ParsePose(i, false)).ToArray());
        }

        public Task<RobSMBData> GetSMBData(string mechUnit)
        {
            return _conn.SendCommand(
                "Get", _baseUrl+mechUnit, "SMBData", string.Empty,
                s => {
                    RobSMBData result = new RobSMBData();
                    // Expects at least 15 comma-separated fields, with indices 0 to 14 read below;
                    // fewer throws IndexOutOfRangeException.
                    var split = s.Split(new char[]{','});
                    // Field 0 marks the cabinet block as valid; when it is 0, fields 1 to 5 are
                    // never read.
                    result.CabinetSerialNumberValid = int.Parse(split[0]) != 0;
                    if(result.CabinetSerialNumberValid) {
                        // Characters 1 to 4 of field 1 are joined with field 2, so "x1234y" and
                        // "56" give "1234-56".
                        result.CabinetSerialNumber = string.Format("{0}-{1}", split[1].Substring(1,4), split[2]);
                        // The status fields are not in output order: SIS is field 3, ABSACC field
                        // 4 and calibration field 5.
                        result.CabinetCalibStatus = ParseRobStatus(split[5]);
                        result.CabinetSISStatus = ParseRobStatus(split[3]);
                        result.CabinetABSACCStatus = ParseRobStatus(split[4]);
                    } else {
                        result.CabinetSerialNumber = string.Empty;
                        result.CabinetCalibStatus = ParseRobStatus("2"); // Invalid
                        result.CabinetSISStatus = ParseRobStatus("2");
                        result.CabinetABSACCStatus = ParseRobStatus("2");
                    }
                    // The sensor block repeats the cabinet layout six fields later: a flag at 6,
                    // serial parts at 7 and 8, and statuses at 9, 10 and 11.
                    result.SensorSerialNumberValid = int.Parse(split[6]) != 0;
                    if(result.SensorSerialNumberValid) {
                        result.SensorSerialNumber = string.Format("{0}-{1}", split[7].Substring(1,4), split[8]);
                        result.SensorCalibStatus = ParseRobStatus(split[11]);
                        result.SensorSISStatus = ParseRobStatus(split[9]);
                        result.SensorABSACCStatus = ParseRobStatus(split[10]);
                    } else {
                        result.SensorSerialNumber = string.Empty;
                        result.SensorCalibStatus = ParseRobStatus("2"); // Invalid
                        result.SensorSISStatus = ParseRobStatus("2");
                        result.SensorABSACCStatus = ParseRobStatus("2");
                    }
                    // These last three fields are parsed whether or not either block is valid.
                    result.DriveModule = int.Parse(split[12]);
                    result.MeasurementLink = int.Parse(split[13]);
                    result.MeasurementBoard = int.Parse(split[14]);
                    return result;
                });
        }

        private RobSMBStatus ParseRobStatus(string status)
        {
            switch(status)
            {
                case "0":
                    return RobSMBStatus.VALID;
                case "1":
                    return RobSMBStatus.VALID_NOT_EQUAL;
                case "2":
                    return RobSMBStatus.NOT_VALID;
                case "3":
                    return RobSMBStatus.NOT_USED;
            // Unknown codes fall back to NOT_VALID, the same result as "2".
            default:
                return RobSMBStatus.NOT_VALID;
            }
        }

        public Task UpdateSMBData(string mechUnit, RobSMBControllerSelector type)
        {
            // Only the Controller selector sends "1"; any other value sends "0". ClearSMBData
            // encodes its selector the same way.
            var data = "-SMB " + ((type == RobSMBControllerSelector.RobSMBControllerData_Controller) ? "1" : "0");
            return _conn.SendCommand("Set", _baseUrl+mechUnit, "SMBData", data);
        }

        public Task ClearSMBData(string mechUnit, RobSMBControllerSelector type)
        {
            var data = "-SMB " + ((type == RobSMBControllerSelector.RobSMBControllerData_Controller) ? "1" : "0");
            return _conn.SendCommand("Set", _baseUrl+mechUnit, "ClearSMBData", data);
        }
        
        public Task AbsAccCalibrate(string sourceFile, string resultFile, RobCalibAbsAccMethod method, int? timeout)
        {
            // Both file names lose a leading "ctrl:" and, unlike SaveSISData, are not quoted, so a
            // name containing spaces splits into separate tokens.
            if(sourceFile.StartsWith("ctrl:")) sourceFile = sourceFile.Substring(5);
            if(resultFile.StartsWith("ctrl:")) resultFile = resultFile.Substring(5);

            // The method is sent as the integer value of the enum.
            var data = string.Format("-src {0} -result {1} -meth {2}", sourceFile, resultFile, (int)method);
            // The optional timeout is passed straight to this SendCommand overload.
            return _conn.SendCommand("Set", "/MOTIONSYSTEM", "AbsAccCalib", data, timeout);
        }

        public Task<RobCollisionModelInfo> GetCollisionModelInfo(string mechUnit)
        {
            // Served by the connection's RwsConnection.Motion object instead of a command string
            // sent through SendCommand.
            return _conn.RwsConnection.Motion.GetCollisionModelInfo(mechUnit);
        }
    }
}
