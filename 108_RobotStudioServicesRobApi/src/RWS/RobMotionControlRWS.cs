/*
 * Implements the motion-control interface over a controller connection in two ways. Most members
 * build a path under /rw/motionsystem or /rw/rapid/tasks, send it through the connection's
 * RwsClient, and turn the returned response items into typed values. The collision, kinematic,
 * SMB, absolute-accuracy and joint-axis members pass their arguments unchanged to the connection's
 * RobApi1Connection.Motion object. The only state is the connection given to the constructor,
 * which every call shares. Lengths are divided by 1000 when parsed from responses and multiplied
 * by 1000 when posted, while quaternions and joint values pass through unscaled.
 */
using System;
using System.Linq;
using Google.Protobuf;
using System.Threading.Tasks;
using System.Globalization;

namespace RobotStudio.Services.RobApi.RWS
{
    /// <summary>
    /// Stateless adapter apart from the connection; the pose, joint and mode helpers below are
    /// shared by several getters, so a change to a helper affects each of them.
    /// </summary>
    class RobMotionControlRWS : IRobMotionControl
    {
        /// <summary>
        /// Used for both transports: RwsClient for the path-based requests and RobApi1Connection
        /// for the delegated calls.
        /// </summary>
        RobControllerConnectionRWS _conn;

        public RobMotionControlRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        #region IRobMotionControl Members
        /// <summary>
        /// Returns the post task directly without awaiting, so any failure surfaces only when the
        /// caller awaits it; the body is a fixed form value.
        /// </summary>
        public Task ActivateLeadThrough(string mechUnit)
        {
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "/lead-through", "status=active");
        }

        public Task CollisionAvoidanceLoadModels()
        {
            // Pure delegation; this class adds no checks or conversion.
            return _conn.RobApi1Connection.Motion.CollisionAvoidanceLoadModels();
        }

        public Task CollisionTakeSnapshot(string fileName, int instance, int flags)
        {
            return _conn.RobApi1Connection.Motion.CollisionTakeSnapshot(fileName, instance, flags);
        }

        public async Task<RobCollisionModelInfo> GetCollisionModelInfo(string mechUnit)
        {
            //  Only RW 7.10 and later versions supported.
            _conn.VerifyVersionThrow(7, 10, 0);

            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "/coll-pred-model").ConfigureAwait(false);
            // The indexer result is used with ??, so when the first key yields null the second
            // spelling is tried; if both are null, val stays null and Initialized becomes false.
            string  val = item["initialized-flag"] ?? item["intialized-flag"];
            // Initialized is true only when the flag equals "true" ignoring case, so "TRUE" gives
            // true and "1" or a missing flag gives false.
            return new RobCollisionModelInfo
            {
                ModelName = item["model-name"],
                Initialized = String.Equals(val, "true", StringComparison.OrdinalIgnoreCase)
            };
        }

        // Note! This method uses an undocumented parameter "axis" 
        public Task FineCalibrate(string mechUnit, int axis)
        {
            // The axis number is written as a plain integer into the form body, e.g. axis 3 gives
            // "axis=3".
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "/fine-calibrate", string.Format("axis={0}", axis));
        }

        public async Task<RobTypePose> GetAxisPose(string mechUnit, int axisNo)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "/axes/" + axisNo + "/pose").ConfigureAwait(false);
            // Passing true scales x, y and z by 0.001 so the pose matches the units SetAxisPose
            // multiplies back by 1000.
            return ParsePose(item, true);
        }

        public async Task<RobTypePose> GetBaseFrame(string mechUnit)
        {
            IRwsResponse resp = await _conn.RwsClient.GetAsync("/rw/motionsystem/mechunits/" + mechUnit + "/baseframe").ConfigureAwait(false);
            // Single throws InvalidOperationException if the response has no item titled
            // "baseframe" or more than one, so a changed response shape fails here rather than
            // returning a default pose.
            return ParsePose(resp.Items.Single(i => i.Title == "baseframe"), true);
        }

        /// <summary>
        /// Shared by GetAxisPose and GetBaseFrame, both of which pass true; with the default false
        /// no scaling is applied.
        /// </summary>
        static private RobTypePose ParsePose(IRwsResponseItem item, bool convertLength=false)
        {
            RobTypePose pos = default(RobTypePose);
            // With convertLength true a response value of "1500" becomes 1500 * 0.001 = 1.5.
            float dimFactor = convertLength ? 0.001f : 1.0f;
            // Invariant culture makes "1234.5" parse the same on every machine locale; a missing
            // key passes null to float.Parse, which throws.
            pos.trans.x = float.Parse(item["x"], CultureInfo.InvariantCulture) * dimFactor;
            pos.trans.y = float.Parse(item["y"], CultureInfo.InvariantCulture) * dimFactor;
            pos.trans.z = float.Parse(item["z"], CultureInfo.InvariantCulture) * dimFactor;
            // Quaternion components are never scaled, only the translation.
            pos.rot.q1 = float.Parse(item["q1"], CultureInfo.InvariantCulture);
            pos.rot.q2 = float.Parse(item["q2"], CultureInfo.InvariantCulture);
            pos.rot.q3 = float.Parse(item["q3"], CultureInfo.InvariantCulture);
            pos.rot.q4 = float.Parse(item["q4"], CultureInfo.InvariantCulture);
            return pos;
        }

        public async Task<RobBaseFrameType> GetBaseFrameType(string mechUnit)
        {
            IRwsResponse resp = await _conn.RwsClient.GetAsync("/rw/motionsystem/mechunits/" + mechUnit + "/baseframe").ConfigureAwait(false);
            // SingleOrDefault gives null when no "baseframetype" item exists, which falls through
            // to the default case below and ends in ArgumentException; more than one such item
            // still throws from SingleOrDefault.
            IRwsResponseItem baseframe = resp.Items.SingleOrDefault(i => i.Title == "baseframetype"); 
            // Matching is exact and case-sensitive, so "orbit" is not recognised and ends in the
            // exception after the switch.
            switch (baseframe?["type"])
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
                default: break;
            }
            // Reached both for an unknown type string and for a missing baseframetype item.
            throw new ArgumentException();
        }


        public async Task<RobTarget> GetCartesianPosition(string mechUnit, string tool, string wobj, RobCoordSystem coord, bool elogAtError)
        {
            string tmp;

            // Only Base, World and Wobj are mapped; any other enum value throws before a request
            // is sent.
            switch (coord)
            {
                case RobCoordSystem.Base:
                    tmp = "base"; break;
                case RobCoordSystem.World:
                    tmp = "world"; break;
                case RobCoordSystem.Wobj:
                    tmp = "wobj"; break;
                default:
                    throw new ArgumentException("coord");
            }

            // The boolean is sent as "1" or "0" in the query string.
            string e = elogAtError ? "1" : "0"; 


            // tool and wobj are placed into the query as given, next to the mapped coordinate
            // word, e.g. Wobj with tool0 and wobj0 gives
            // tool=tool0&wobj=wobj0&coordinate=wobj&elog-at-err=0.
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "/robtarget?tool=" + tool + "&wobj=" + wobj +
                                             "&coordinate=" + tmp + "&elog-at-err=" + e).ConfigureAwait(false);
            // Parsing is left to the shared RAPID helper so both classes read robtarget items the
            // same way.
            return RobRapidRWS.ParseRobTarget(item);
        }

        public async Task<RobCollisionPredictionMode> GetCollisionPredictionMode()
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/collisionprediction").ConfigureAwait(false);

            // Only a case-insensitive "true" yields On; a missing field or any other text yields
            // Off rather than an error.
            return string.Equals(item["collision-prediction-mode-enabled"], "true", StringComparison.OrdinalIgnoreCase)
                    ? RobCollisionPredictionMode.On : RobCollisionPredictionMode.Off;
        }

        public async Task<RobJointTarget> GetJointValues(string mechUnit)
        {
            // Reads the unit's current joint values from the mechanical unit resource, whereas
            // GetJointValuesForTask reads them through the RAPID task; both share
            // ParseJointTarget.
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "/jointtarget?ignore=1").ConfigureAwait(false);
            return ParseJointTarget(item);
        }

        public async Task<RobJointTarget> GetJointValuesForTask(string taskName)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/rapid/tasks/" + taskName + "/motion/jointtarget").ConfigureAwait(false);
            return ParseJointTarget(item);
        }

        /// <summary>
        /// Every one of the twelve fields must be present and parse as a float with invariant
        /// culture, or the whole call throws; no field is optional even when a unit lacks external
        /// axes.
        /// </summary>
        static private RobJointTarget ParseJointTarget(IRwsResponseItem item)
        {
            RobJointTarget jointTarget = new RobJointTarget();
            jointTarget.robax.rax_1 = float.Parse(item["rax_1"], CultureInfo.InvariantCulture);
            jointTarget.robax.rax_2 = float.Parse(item["rax_2"], CultureInfo.InvariantCulture);
            jointTarget.robax.rax_3 = float.Parse(item["rax_3"], CultureInfo.InvariantCulture);
            jointTarget.robax.rax_4 = float.Parse(item["rax_4"], CultureInfo.InvariantCulture);
            jointTarget.robax.rax_5 = float.Parse(item["rax_5"], CultureInfo.InvariantCulture);
            jointTarget.robax.rax_6 = float.Parse(item["rax_6"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_a = float.Parse(item["eax_a"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_b = float.Parse(item["eax_b"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_c = float.Parse(item["eax_c"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_d = float.Parse(item["eax_d"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_e = float.Parse(item["eax_e"], CultureInfo.InvariantCulture);
            jointTarget.extax.eax_f = float.Parse(item["eax_f"], CultureInfo.InvariantCulture);
            return jointTarget;
        }

        public async Task<RobMechUnitData[]> GetMechanicalUnitsData()
        {
            IRwsResponse resp = await _conn.RwsClient.GetAsync("/rw/motionsystem/mechunits").ConfigureAwait(false);
            // Builds one entry per response item using the item title as the name; an unknown mode
            // or a non-numeric drive module aborts the whole array.
            return resp.Items.Select(i => new RobMechUnitData
                {
                    name = i.Title,
                    mode = ParseMode(i["mode"]),
                    driveModule = int.Parse(i["drive-module"])
                }).ToArray();
        }

        /// <summary>
        /// Not async, so the exception is thrown at call time instead of being returned inside a
        /// faulted task.
        /// </summary>
        public Task<RobMechUnitNameAndMode[]> GetMechanicalUnitsModeListOld()
        { 
            // This function is mostly replaced by the more versatile GetMechanicalUnitsData, hence NotSupported
            throw new InvalidOperationException("Only valid for RobotWare 5.09 or lower");
        }

        public Task<RobAxisNodeInfo> GetJointAxisInfo(string jointName)
        {
           return _conn.RobApi1Connection.Motion.GetJointAxisInfo(jointName);
        }

        public async Task<RobMechUnitMode> GetMechUnitMode(string mechUnit)
        {
            // Same dynamic resource as GetMechUnitStatus, GetPayLoad, GetTool and GetWorkObject;
            // each call issues its own request.
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=dynamic").ConfigureAwait(false);
            return ParseMode(item["mode"]);
        }

        /// <summary>
        /// Exact, case-sensitive match; anything else, including null, throws ArgumentException
        /// naming the value.
        /// </summary>
        static private RobMechUnitMode ParseMode(string mode)
        {
            switch (mode) 
            {
                case "Activated":
                    return RobMechUnitMode.Activated;
                case "Deactivated":
                    return RobMechUnitMode.Deactivated;
                default:
                    throw new ArgumentException("Unknown mechunit mode " + mode);
            }
        }

        public async Task<string[]> GetMechUnits(string taskName)
        {
            var rsp = await _conn.RwsClient.GetAsync("/rw/rapid/tasks/" + taskName +"/motion/mechunits").ConfigureAwait(false);

            // Takes the "name" field of each item in response order; an item without that field
            // contributes a null entry.
            return rsp.Items.Select(i => i["name"]).ToArray();
        }

        public async Task<RobMechUnitStatus> GetMechUnitStatus(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=dynamic").ConfigureAwait(false);
            return ParseMechUnitStatus(item["status"]);
        }

        /// <summary>
        /// Shared by GetMechUnitStatus and GetSingleAxisStatus; case-sensitive, with unknown
        /// strings throwing ArgumentException.
        /// </summary>
        RobMechUnitStatus ParseMechUnitStatus(string s)
        {
            switch (s)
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
                case "Locked":
                    return RobMechUnitStatus.Locked;
                case "LockedShow":
                    return RobMechUnitStatus.LockedShow;
                case "Undefined":
                    return RobMechUnitStatus.Undefined;
                default:
                    throw new ArgumentException("Unknown mechunit status: " + s);
            }
        }

        public async Task<RobMechUnitType> GetMechUnitType(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=static").ConfigureAwait(false);
            string tp = item["type"];

            // Lowercasing makes the match case-insensitive, so "TcpRobot" and "tcprobot" both map
            // to TcpRobot; a missing type value makes ToLowerInvariant throw
            // NullReferenceException before the switch.
            switch (tp.ToLowerInvariant())
            {
            case "tcprobot":
                return RobMechUnitType.TcpRobot;
            case "single":
                return RobMechUnitType.SingleAxis;
            case "robot":
                return RobMechUnitType.MultiAxis;
            case "none":
                return RobMechUnitType.None;
            default:
                throw new ArgumentException("Unknown mechunit type " + item["type"]);
            }
        }

        public async Task<int> GetNoOfAxes(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=static").ConfigureAwait(false);
            // Parsed with the current culture; a non-integer value throws FormatException.
            return int.Parse(item["axes"]);
        }

        public async Task<string> GetPayLoad(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=dynamic").ConfigureAwait(false);
            return item["payload-name"];
        }

        public async Task<RobMechUnitStatus> GetSingleAxisStatus(string mechUnit, int axis)
        {
            // Note! rw/motionsystem/mechunits/{mechUnit}?resource=dynamic doesn't provide individual axis status.
            // Use instead the axis resource.
            try
            {
                IRwsResponse resp = await _conn.RwsClient.GetAsync("/rw/motionsystem/mechunits/" + mechUnit + "/axes/" + axis).ConfigureAwait(false);
                IRwsResponseItem item = resp.Items.Single(i => i.Title == "axisstatus");

                return ParseMechUnitStatus(item["axis-status"]);
            }
            catch (RobApiException x) when (x.RobHResult == RobHResult.SYS_CTRL_E_INVALIDARG)
            {
                // Note! axis = 0 on a single-axis positioner means all axes. So the mechunit is locked if there's one axis in that state.
                if (axis == 0)
                {
                    // Per the comment above, axis 0 addresses all axes, so an invalid-argument
                    // reply for it is reported as Locked.
                    return RobMechUnitStatus.Locked;
                }

                // Any other axis number rejected with the invalid-argument result maps to
                // Undefined instead of throwing.
                return RobMechUnitStatus.Undefined; //  No axis with that number
            }
        }

        public async Task<string> GetTask(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=task").ConfigureAwait(false);

            return item["task-name"];
        }

        public async Task<string> GetTool(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=dynamic").ConfigureAwait(false);
            return item["tool-name"];
        }

        public async Task<string> GetWorkObject(string mechUnit)
        {
            IRwsResponseItem item = await _conn.RwsClient.GetSingleAsync("/rw/motionsystem/mechunits/" + mechUnit + "?resource=dynamic").ConfigureAwait(false);
            return item["wobj-name"];
        }

        public Task SaveSISData(string mechUnit, string path)
        {
            // Thrown synchronously because the method is not async, so callers see it before any
            // await.
            throw new NotSupportedException("Saving SIS data file is not supported in RWS");
        }

        public Task SetAxisPose(string mechUnit, int axisNo, RobTypePose axisPose)
        {
            // Inverse of ParsePose with scaling: a translation of 0.25 is sent as 250, and
            // invariant culture keeps the decimal separator a dot, e.g. 0.5 in q1 stays "0.5" on
            // any locale.
            string p = string.Format(CultureInfo.InvariantCulture, "x={0}&y={1}&z={2}&q1={3}&q2={4}&q3={5}&q4={6}", 
                axisPose.trans.x * 1000.0f, axisPose.trans.y * 1000.0f, axisPose.trans.z * 1000.0f,
                axisPose.rot.q1, axisPose.rot.q2, axisPose.rot.q3, axisPose.rot.q4);
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "/axes/" + axisNo + "/pose", p);
        }

        public Task SetBaseFrame(string mechUnit, RobTypePose baseFrame)
        {
            // Same body format and 1000 scaling as SetAxisPose, so a pose read by GetBaseFrame can
            // be posted back unchanged.
            string p = string.Format(CultureInfo.InvariantCulture, "x={0}&y={1}&z={2}&q1={3}&q2={4}&q3={5}&q4={6}",
                baseFrame.trans.x * 1000.0f, baseFrame.trans.y * 1000.0f, baseFrame.trans.z * 1000.0f,
                baseFrame.rot.q1, baseFrame.rot.q2, baseFrame.rot.q3, baseFrame.rot.q4);
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "/baseframe", p);
        }

        public Task SetCollisionPredictionMode(RobCollisionPredictionMode mode)
        {
            // Any mode other than On is sent as "false".
            string data = "mode=" + (mode == RobCollisionPredictionMode.On ? "true" : "false");
            return _conn.RwsClient.PostAsync("/rw/motionsystem/collisionprediction", data);
        }

        public Task SetMechUnitMode(string mechUnit, RobMechUnitMode mode)
        {
            // Any mode other than Activated is sent as "Deactivated"; the string matches the
            // values ParseMode accepts.
            string data = mode == RobMechUnitMode.Activated ? "Activated" : "Deactivated";
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "?action=set", "mode=" + data);
        }

        public Task SetRevCounter(string mechUnit, int axis)
        {
            // The body is a fixed form value; only the unit and axis vary per call.
            return _conn.RwsClient.PostAsync("/rw/motionsystem/mechunits/" + mechUnit + "/axes/" + axis + "/syncrevcounter", "syncType=1");
        }

        public Task<uint> SubscribeOnCollisionPrediction(Action<RobCollisionInfo> callback)
        {
            return _conn.RobApi1Connection.Motion.SubscribeOnCollisionPrediction(callback);
        }

        public Task<uint> SubscribeOnMechUnitsModeChanged(Action callback)
        {
            // The response item is discarded, so the callback learns only that the mode change
            // count changed, not which unit or new mode; the returned value is whatever the
            // connection's Subscribe produces.
            return _conn.Subscribe("/rw/motionsystem/mechunits;mechunitmodechangecount",
                delegate (IRwsResponseItem item)
                {
                    callback();
                });
        }
        #endregion


        #region IRobMotionControl calls that are tunneled into old gpb
        public Task<RobTypePose[]> CalculateKinematicChain(string mechUnit, RobJointTarget robJoints)
        {
            // Every member in this region forwards its arguments and task unchanged to the older
            // connection's Motion object, with no unit scaling applied here.
            return _conn.RobApi1Connection.Motion.CalculateKinematicChain(mechUnit, robJoints);
        }

        public Task<RobSMBData> GetSMBData(string mechUnit)
        {
            return _conn.RobApi1Connection.Motion.GetSMBData(mechUnit);
        }

        public Task UpdateSMBData(string mechUnit, RobSMBControllerSelector type)
        {
            return _conn.RobApi1Connection.Motion.UpdateSMBData(mechUnit, type);
        }

        public Task ClearSMBData(string mechUnit, RobSMBControllerSelector type)
        {
            return _conn.RobApi1Connection.Motion.ClearSMBData(mechUnit, type);
        }

        // Note! sourceDir/resultDir should be of the form \\ROBOT\DATA\...
        public Task AbsAccCalibrate(string sourceFile, string resultFile, RobCalibAbsAccMethod method, int? timeout)
        {
            // The timeout is passed on as a nullable value; this method adds no default or range
            // check.
            return _conn.RobApi1Connection.Motion.AbsAccCalibrate(sourceFile, resultFile, method, timeout);
        }

        #endregion

 

    }
}
