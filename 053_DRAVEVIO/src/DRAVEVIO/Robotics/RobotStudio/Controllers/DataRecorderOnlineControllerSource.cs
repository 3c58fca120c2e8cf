/*
 * Publishes live data from connected controllers as data-recorder signals: I/O values, joint
 * positions, event log messages and motion values, plus three values computed here (distance to
 * the nearest joint limit, total motor energy and per-segment maximum TCP acceleration).
 * GetSignals lists what each suitable controller offers and builds a display path for every
 * signal. SubscribeSignalsAsync and UnsubscribeSignalsAsync keep _signals as the current
 * subscription set and send the whole set to every controller's info stream through
 * SubscribeSignalsInternal, which also reports signals the controller refused. Incoming samples
 * enter through the internal Write methods, which convert each value to the signal's data type and
 * pass it to WriteData. Shared dictionaries hold the last written value of each signal, the
 * running acceleration maximum for each segment and a cache of joint limits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RobotStudio.API.Internal;
using RobotStudio.Resources;
using RobotStudio.Services.RobApi;
using Retained = RobotStudio.Services.RobApi.Retained;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    /// <summary>
    /// Represents a data recorder signal provider connected to an online controller.
    /// </summary>
    public sealed class DataRecorderOnlineControllerSource : DataRecorderSourceBaseAsync
    {
        /// <summary>
        /// Prefixed to the system id in every display path built here. RemoveSpecialCharacters
        /// strips it again before a path is shown in a log message.
        /// </summary>
        private const string uniqueChar = "#";
        
        // Dictionary for signal information 
        private Dictionary<string, DataRecorderSignal> _signals =
            new Dictionary<string, DataRecorderSignal>();

        // Dictionary for signals and their last recorded time and value
        private Dictionary<string, TimeValuePair> _lastValueDict = new Dictionary<string, TimeValuePair>();

        // Signal sample rate
        private const double MotionSampleRate = 0.024;

        // Dictionary to be able to have a time and segment based max acc to be recorded
        private Dictionary<string, SegmentsMaxAccPair> _maxAccDict = new Dictionary<string, SegmentsMaxAccPair>();

        // Dictionary storing mechanical unit upper and lower motion range limits.
        private Dictionary<string, MechUnitLimits> _mechUnitLimtsDict = new Dictionary<string, MechUnitLimits>();

        /// <summary>
        /// The display path is made of the source display name, "#" plus the system id, the
        /// controller name, the I/O category text, the I/O unit and the signal name, in that order.
        /// </summary>
        private string GetDisplayIOSignalUrl(RobControllerConnection conn, string unit, string ioName)
        {
            return DataRecorderSignal.GetPathFromParameters(DisplayName, uniqueChar + conn.ControllerInfo.SystemId,
                GetControllerUrlPart(conn), Strings.DataRecorderIOSignalDisplayName, unit, ioName);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sourceId">The identity of the source.</param>
        public DataRecorderOnlineControllerSource(string sourceId) : base(sourceId)
        {
            // Used as the first element of every display path this class builds.
            DisplayName = Strings.DataRecorderControllerSourceDisplayName;
        }

        /// <summary>
        /// The last element is "J" plus jointIndex. Callers pass the 1-based axis, so axis 0
        /// appears as "J1".
        /// </summary>
        private string GetDisplayJointUrl(RobControllerConnection conn, string mechUnit, string subCategory,
            int jointIndex)
        {
            return DataRecorderSignal.GetPathFromParameters(DisplayName,uniqueChar + conn.ControllerInfo.SystemId,
                GetControllerUrlPart(conn), Strings.DataRecorderMechanicalUnitDisplayName,
                GetMechanicalUnitDisplayName(mechUnit), subCategory, "J" + jointIndex);
        }

        /// <summary>
        /// Event log signals sit under the event-log category, with one entry per domain name.
        /// </summary>
        private string GetDisplayEventLogUrl(RobControllerConnection conn, string categoryName)
        {
            return DataRecorderSignal.GetPathFromParameters(DisplayName, uniqueChar + conn.ControllerInfo.SystemId,
                GetControllerUrlPart(conn), Strings.DataRecorderEventLogMessageDisplayName, categoryName);
        }

        /// <summary>
        /// Prefers ControllerName and falls back to SystemName. If the connection or its info is
        /// null, the result is an empty string.
        /// </summary>
        private static string GetControllerUrlPart(RobControllerConnection conn)
        {
            string res = conn?.ControllerInfo?.ControllerName;
            if (string.IsNullOrEmpty(res))
            {
                res = conn?.ControllerInfo?.SystemName ?? string.Empty;
            }
            // Backslashes become slashes, so a controller name cannot add extra segments when code
            // such as GetImageKey splits display paths on '\\'.
            return res.Replace('\\', '/');
        }

        /// <summary>
        /// Same layout as joint paths, but the last element is a named motion value instead of "J"
        /// plus an axis number.
        /// </summary>
        private string GetDisplayMotionSignalUrl(RobControllerConnection conn, string mechUnit, string subCategory, string name)
        {
            return DataRecorderSignal.GetPathFromParameters(DisplayName, uniqueChar + conn.ControllerInfo.SystemId,
                GetControllerUrlPart(conn), Strings.DataRecorderMechanicalUnitDisplayName,
                GetMechanicalUnitDisplayName(mechUnit), subCategory, name);
        }

        /// <summary>
        /// Determines which icon to show for a specified signal.
        /// </summary>
        /// <param name="displayPath">The display path to the signal.</param>
        /// <returns>The key to the image, can be either a system image or an image provided by the source.</returns>
        public override string GetImageKey(string displayPath)
        {
            // This is returned as-is for paths with fewer than three parts or with parts that
            // match no known category.
            string category = "Controller";

            var path = displayPath.Split('\\');
            // Each level refines the category only when the level before it matched. A path whose
            // part 2 is the mechanical-unit text and part 4 is the TCP text gives "Robot" at part
            // 3 and "Tool" at part 4. If part 5 is the first segment of the TCP X display name,
            // the result becomes "Position".
            for (int i = 2; i < path.Length; ++i)
            {
                var part = path[i];

                if (i == 2)
                {
                    if (part == Strings.DataRecorderIOSignalDisplayName)
                    {
                        category = "IOSystem";
                    }
                    else if (part == Strings.DataRecorderMechanicalUnitDisplayName)
                    {
                        category = "Mechanism";
                    }
                    else if (part == Strings.DataRecorderEventLogMessageDisplayName)
                    {
                        category = "EventRecorder";
                    }
                }

                if (i == 3)
                {
                    if (category == "IOSystem")
                    {
                        category = "IOUnit";
                    }
                    else if (category == "Mechanism")
                    {
                        category = "Robot";
                    }
                }

                if (i == 4 && category == "Robot")
                {
                    if (part == Strings.DataRecorderJointDisplayName)
                    {
                        category = "Joint";
                    }
                    else if (part == Strings.DataRecorderTCPDisplayName)
                    {
                        category = "Tool";
                    }
                    else if (part == Strings.DataRecorderTargetDisplayName)
                    {
                        category = "RsTarget";
                    }
                }

                if (i == 5 && category == "Tool")
                {
                    // The TCP display texts may themselves contain backslashes, so only their
                    // first segment is compared. These three checks are not chained with else, so
                    // a later match overrides an earlier one.
                    if (part == Strings.DataRecorderTCPXInCurrentWobjPosDisplayName.Split('\\').First())
                    {
                        category = "Position";
                    }

                    if (part == Strings.DataRecorderTCPQ1InCurrentWobjPosDisplayName.Split('\\').First())
                    {
                        category = "Orientation";
                    }

                    if (part == Strings.DataRecorderRobotConfigCf1DisplayName.Split('\\').First())
                    {
                        category = "RobotConfigurations";
                    }
                }
            }

            return category;
        }

        /// <summary>
        /// Returns the name unchanged. It is the one place where all joint and motion paths get the
        /// unit's display name.
        /// </summary>
        private string GetMechanicalUnitDisplayName(string mechUnit)
        {
            return mechUnit;
        }

        /// <summary>
        /// Write joints signal values to data recorder.
        /// </summary>
        internal void WriteJoints(double time, RobControllerConnection conn, string mechUnitName, int jointIndex, double value)
        {
            // No signals to write to
            if (_signals.Count == 0)
            {
                // Writing stops when nothing at all is subscribed. Otherwise, joint values are
                // written without checking whether this particular joint Id is in _signals.
                return;
            }

            // jointIndex is zero-based here, while joint signal ids are 1-based, hence the + 1.
            // The raw value is written without ConvertToDataType.
            string systemId = conn.ControllerInfo.SystemId;
            var jointSignalId = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetJointIdByMechanicalUnit
                (systemId, mechUnitName, jointIndex + 1);
            WriteData(time, jointSignalId, value);

            // Queries the unit type on every sample and blocks on the result. Only TcpRobot units
            // get the derived near-limit value, matching the units for which GetMotionSignals
            // offers it.
            bool isRob = conn.Motion.GetMechUnitType(mechUnitName).Result == RobMechUnitType.TcpRobot;
            if (isRob)
            {
                var limitId = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetMotionId
                    (systemId, mechUnitName, BuiltInOnlineDataRecorderMotionSignal.NearJointLimit);
                WriteData(time, limitId, CalcNearLimit(conn, mechUnitName, jointIndex, value));
            }
        }

        /// <summary>
        /// Returns the distance from value to the closer of the unit's two joint bounds for this
        /// joint, clamped to the range 0 to 20°. jointIndex must be below the number of limits that
        /// GetJointLimits found.
        /// </summary>
        private double CalcNearLimit(RobControllerConnection conn, string mechUnitName, int jointIndex, double value)
        {
            // 20° in radians, about 0.349. This is also the upper range GetMotionSignals gives the
            // near-limit signal.
            double nearLimit = 20.0 * Math.PI / 180;

            GetJointLimits(conn, mechUnitName, out var max, out var min);
            // Worked example with min −3.0, max 3.0 and value 2.9: the two distances are 5.9 and
            // 0.1, so the result is 0.1. With value 0.0, both distances are 3.0, so the cap of
            // 0.349 is returned. A value beyond either bound gives 0.
            double upperToLimit = Math.Max(0, value - min[jointIndex]);
            double lowerToLimit = Math.Max(0, max[jointIndex] - value);
            if (upperToLimit < nearLimit)
            {
                nearLimit = upperToLimit;
            }

            if (lowerToLimit < nearLimit)
            {
                nearLimit = lowerToLimit;
            }

            return nearLimit;
        }

        /// <summary>
        /// Writes one I/O sample. Ids that are not subscribed are ignored.
        /// </summary>
        internal void WriteIOSignal(double time, RobControllerConnection conn, string signalName, object value)
        {
            string systemId = conn.ControllerInfo.SystemId;
            var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetIOSignalId(systemId, signalName);
            if (!_signals.TryGetValue(id, out var signal))
            {
                return;
            }

            // The gap rule applies only to analog signals with linear interpolation. Digital and
            // group signals use step or constant interpolation and need no hold point.
            if (_lastValueDict.TryGetValue(id, out var timeValue))
            {
                if (signal.Info.DataType == SignalDataType.Analog && signal.Info.InterpolationType == SignalInterpolationType.Linear)
                {
                    if (timeValue.Time < time - MotionSampleRate * 2)
                    {
                        WriteData(time - MotionSampleRate, id, ConvertToDataType(id, timeValue.Value));
                    }
                }
            }

            // The converted value goes to the recorder. The raw value is kept, so a later hold
            // point is converted again from the same source value.
            WriteData(time, id, ConvertToDataType(id, value));
            _lastValueDict[id] = new TimeValuePair {Time = time, Value = value};
        }

        /// <summary>
        /// Each message is written to two signals: one for its category and one for the global
        /// event log id 0. Neither write checks _signals first.
        /// </summary>
        internal void WriteEventLog(double time, RobControllerConnection conn, int id, string message)
        {
            string systemId = conn.ControllerInfo.SystemId;
            if (message == null)
            {
                message = string.Empty;
            }

            // Integer division by 10000, so event id 10052 gives category 1. Any id below 10000
            // gives category 0, which is the same signal as the global write below, so that
            // message lands there twice.
            int categoryId = id / 10000;
            var idSignalId = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetEventLogId(systemId, categoryId);
            WriteData(time, idSignalId, message);

            var globalSignalId = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetEventLogId(systemId, 0);
            WriteData(time, globalSignalId, message);
        }

        /// <summary>
        /// Handles one streamed motion value. signalName is the numeric motion signal code, and it
        /// is cast to the built-in enum to find the signal Id.
        /// </summary>
        internal void WriteMotionSignal(double time, RobControllerConnection conn, string mechUnitName, int signalName, object value)
        {
            string systemId = conn.ControllerInfo.SystemId;
            var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetMotionId
                (systemId, mechUnitName, (BuiltInOnlineDataRecorderMotionSignal)signalName);

            // Feeds the maximum-acceleration accumulator only while some maximum-acceleration
            // signal is subscribed, and only for the two codes listed in GetNeededMocSignals for
            // it.
            if (_maxAccDict.Count > 0 && GetNeededMocSignals(BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld).Contains((uint)signalName))
            {
                UpdateMaxAcc(time, conn, mechUnitName, signalName, value);
            }

            // Total motor power, whether arriving as a float or as an invariant-culture string,
            // also drives the energy integration. Any other boxed type makes the string cast
            // throw. This runs before the subscription check, so energy is computed even when the
            // power signal itself is not subscribed.
            if (signalName == 8083 && GetNeededMocSignals(BuiltInOnlineDataRecorderMotionSignal.TotalMotorPowerConsumption).Contains((uint)signalName))
            {
                double val = value is float ? (float)value : double.Parse((string)value, CultureInfo.InvariantCulture);
                UpdatePowerConsumption(time, conn, mechUnitName, signalName, val);
            }

            // Everything after this point applies only to subscribed Ids, and it repeats the
            // hold-point and write logic of WriteIOSignal.
            if (!_signals.TryGetValue(id, out var signal))
            {
                return;
            }

            if (_lastValueDict.TryGetValue(id, out var timeValue))
            {
                if (signal.Info.DataType == SignalDataType.Analog && signal.Info.InterpolationType == SignalInterpolationType.Linear)
                {
                    if (timeValue.Time < time - MotionSampleRate * 2)
                    {
                        WriteData(time - MotionSampleRate, id, ConvertToDataType(id, timeValue.Value));
                    }
                }
            }

            WriteData(time, id, ConvertToDataType(id, value));
            _lastValueDict[id] = new TimeValuePair { Time = time, Value = value };
        }

        /// <summary>
        /// Variant for per-axis motion values. The Id is built directly as six parameters: source
        /// name, system id, unit, motion tag, axis and signal code. This matches the six-parameter
        /// Ids that SubscribeSignalsInternal parses back into a type and an axis.
        /// </summary>
        internal void WriteMotionSignal(double time, RobControllerConnection conn, string mechUnitName, int signalName, object value, int jointIndex)
        {
            string systemId = conn.ControllerInfo.SystemId;
            var id = DataRecorderSignal.GetPathFromParameters("RobotStudio.ControllerSource", systemId, mechUnitName,
                BuiltInOnlineControllerSourceSignals.MotionSignalTag, jointIndex.ToString(), signalName.ToString());

            if (!_signals.TryGetValue(id, out var signal))
            {
                return;
            }

            if (_lastValueDict.TryGetValue(id, out var timeValue))
            {
                if (signal.Info.DataType == SignalDataType.Analog && signal.Info.InterpolationType == SignalInterpolationType.Linear)
                {
                    if (timeValue.Time < time - MotionSampleRate * 2)
                    {
                        WriteData(time - MotionSampleRate, id, ConvertToDataType(id, timeValue.Value));
                    }
                }
            }

            WriteData(time, id, ConvertToDataType(id, value));
            _lastValueDict[id] = new TimeValuePair { Time = time, Value = value };
        }

        /// <summary>
        /// Signal Ids carry the controller system id as their second parameter.
        /// SubscribeSignalsInternal uses this to group signals by controller. An Id with fewer than
        /// two parameters gives an empty string and matches no controller.
        /// </summary>
        private static string GetControllerSystemId(string signalUrl)
        {
            var parameters = DataRecorderSignal.GetParametersFromPath(signalUrl);
            if (parameters.Length <= 1)
            {
                return string.Empty;
            }

            return parameters[1];
        }

        /// <summary>
        /// Returns the third parameter of the Id, or an empty string when the Id has three
        /// parameters or fewer. SubscribeSignalsInternal uses this as the grouping key for motion
        /// and joint signals.
        /// </summary>
        private static string GetMechanicalUnitName(string signalUrl)
        {
            var parameters = DataRecorderSignal.GetParametersFromPath(signalUrl);
            if (parameters.Length <= 3)
            {
                return string.Empty;
            }

            return parameters[2];
        }

        // Needed Moc signal for calculations of for example maximum acceleration
        private uint[] GetNeededMocSignals(BuiltInOnlineDataRecorderMotionSignal motionSignal)
        {
            // Any other signal type returns this empty array, so Contains is false for every code.
            var ret = new uint[] { };

            if (motionSignal == BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld)
            {
                ret = new uint[]
                {
                    9875, // TargetChanged
                    9880 // TCPLinearAccelerationInWorld
                };
            }

            if (motionSignal == BuiltInOnlineDataRecorderMotionSignal.TotalMotorPowerConsumption)
            {
                ret = new uint[]
                {
                    8083 // TotalMotorPower
                };
            }

            return ret;
        }

        /// <summary>
        /// Tracks the largest absolute TCP linear acceleration seen since the last target change.
        /// It writes that maximum as a flat step covering the whole segment.
        /// </summary>
        private void UpdateMaxAcc(double time, RobControllerConnection conn, string mechUnitName, int signalName,
           object value)
        {
            string systemId = conn.ControllerInfo.SystemId;
            var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetMotionId(systemId,
                mechUnitName, BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld);

            // Nothing happens unless the maximum-acceleration signal of this unit was set up in
            // SubscribeSignalsInternal.
            if (!_maxAccDict.TryGetValue(id, out var maxacc))
            {
                return;
            }

            if (signalName == 9880) // TCPLinearAccelerationInWorld
            {
                double absAcc = Math.Abs(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                // MaxAcc is stored as object and starts as an int 0, so it goes through Convert
                // before it is compared.
                if (absAcc > Convert.ToDouble(maxacc.MaxAcc, CultureInfo.InvariantCulture))
                {
                    maxacc.MaxAcc = absAcc;
                }
            }

            // When the segment value changes, the maximum is written both at the segment's start
            // time and now, giving a constant level across the segment. Example: segment "3"
            // starts at 1.0 and peaks at 2.5; TargetChanged "4" arrives at 1.8, so 2.5 is written
            // at 1.0 and at 1.8, and the accumulator restarts from 1.8 with 0. The first change
            // after subscribing writes 0 at time 0.0, because Segment starts as an empty string.
            if (signalName == 9875 && maxacc.Segment != value.ToString()) // SignalId "TargetChanged", current segment number
            {
                WriteData(maxacc.Time, id, ConvertToDataType(id, maxacc.MaxAcc));
                WriteData(time, id, ConvertToDataType(id, maxacc.MaxAcc));
                maxacc.Time = time;
                maxacc.Segment = value.ToString();
                maxacc.MaxAcc = 0;
            }

            // The struct was copied out of the dictionary, so the changes must be stored back or
            // they are lost.
            _maxAccDict[id] = maxacc;
        }

        /// <summary>
        /// Integrates total motor power into energy. Each interval uses the new power value, with
        /// negative power counted as 0. Example: a total of 10.0 at time 2.0 and power 500 arriving
        /// at 2.1 give 10 + 0.1 × 500 = 60.
        /// </summary>
        private void UpdatePowerConsumption(double time, RobControllerConnection conn, string mechUnitName,
           int signalName, double value)
        {
            string systemId = conn.ControllerInfo.SystemId;
            var consumption = 0.0;
            var consumptionId = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetMotionId(systemId,
                mechUnitName, BuiltInOnlineDataRecorderMotionSignal.TotalMotorPowerConsumption);

            // The running total continues only when time moves forward. The first sample, or a
            // sample whose time is not later than the previous one, writes 0.0 and restarts the
            // total from there.
            if (_lastValueDict.TryGetValue(consumptionId, out var timeValue))
            {
                if (time > timeValue.Time)
                {
                    if (timeValue.Time < time - MotionSampleRate * 2)
                    {
                        WriteData(time - MotionSampleRate, consumptionId, ConvertToDataType(consumptionId, timeValue.Value));
                    }

                    // The stored value is always a boxed double written by this method, so the
                    // direct cast matches it.
                    consumption = (double)timeValue.Value + (time - timeValue.Time) * Math.Max(0, value);
                }
            }

            WriteData(time, consumptionId, ConvertToDataType(consumptionId, consumption));
            _lastValueDict[consumptionId] = new TimeValuePair { Time = time, Value = consumption };
        }

        /// <summary>
        /// Lists the analog, digital and group I/O signals found in the controller's retained I/O
        /// configuration.
        /// </summary>
        private IEnumerable<DataRecorderSignal> GetIOSignals(RobControllerConnection conn)
        {
            var ret = new List<DataRecorderSignal>();

            // Controllers for which CheckVersion(5, 15, 1) is false offer no I/O signals.
            if (!conn.CheckVersion(5, 15, 1))
            {
                return ret;
            }
            Retained.RobRetainedIOConfiguration configuration;
            try
            {
              // If reading the retained configuration fails, the controller contributes no I/O
              // signals instead of stopping the whole listing.
              configuration = conn.GetRetained().IOConfiguration.PumpingResult();
            }
            catch
            {
                return Enumerable.Empty<DataRecorderSignal>();
            }
            
            foreach(Retained.RobRetainedIOSignal entry in configuration.GetAnalogDigitalSignals())
            {
                try
                {
                    // DI and DO are digital with step interpolation. Every other type is analog
                    // with linear interpolation. The range comes from the signal's configured Min
                    // and Max.
                    var type = (entry.Type == RobIOSignalType.DI || entry.Type == RobIOSignalType.DO)
                        ? SignalDataType.Digital
                        : SignalDataType.Analog;
                    var interpolationMode = type == SignalDataType.Analog
                        ? SignalInterpolationType.Linear
                        : SignalInterpolationType.Step;
                    var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetIOSignalId(conn.ControllerInfo.SystemId, entry.Name);
                    var path = GetDisplayIOSignalUrl(conn, entry.Unit, entry.Name);
                    var info = new DataRecorderSignalInfo(type, interpolationMode, BuiltInOnlineControllerSourceSignals.IOSignalTag, entry.Min, entry.Max);
                    ret.Add(CreateSignal(Id, id, info, path));
                }
                catch { }
            }
            // Group signals are analog but use constant interpolation. An exception in one entry
            // skips only that entry.
            foreach(Retained.RobRetainedIOSignal entry in configuration.GetGroupSignals())
            {
                try
                {
                    var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetIOSignalId(conn.ControllerInfo.SystemId, entry.Name);
                    var path = GetDisplayIOSignalUrl(conn, entry.Unit, entry.Name);
                    var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant, BuiltInOnlineControllerSourceSignals.IOSignalTag, entry.Min, entry.Max);
                    ret.Add(CreateSignal(Id, id, info, path));
                }
                catch { }
            }
            return ret;
        }

        /// <summary>
        /// Creates one joint signal per axis of each mechanical unit, using the joint limits and
        /// joint types from the MOC configuration.
        /// </summary>
        private IEnumerable<DataRecorderSignal> GetJointSignals(RobControllerConnection conn)
        {
            var ret = new List<DataRecorderSignal>();

            if (!conn.CheckVersion(5, 15, 1))
            {
                return ret;
            }

            foreach (var mechunitInfo in conn.GetChildren("/CONFIG/MOC/MECHANICAL_UNIT").Result)
            {
                try
                {
                    // The number of lower limits decides how many axes are listed. The rotating
                    // list is read at the same index, so it must have at least as many entries. If
                    // it does not, the exception is swallowed: axes already added for this unit
                    // are kept and the rest of the unit is skipped.
                    GetJointLimits(conn, mechunitInfo.Name, out var max, out var min);
                    GetJointTypes(conn, mechunitInfo.Name, out var rotating);
                    for (var axis = 0; axis < min.Count; ++axis)
                    {
                        var id =
                            ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                                GetJointIdByMechanicalUnit(conn.ControllerInfo.SystemId, mechunitInfo.Name, axis + 1);
                        var path = GetDisplayJointUrl(conn, mechunitInfo.Name, Strings.DataRecorderJointDisplayName,
                            axis + 1);
                        // A non-rotating joint is given the Length quantity and a rotating joint
                        // the Angle quantity.
                        var quantity = rotating[axis] == false ? BuiltinQuantity.Length : (rotating[axis] ? BuiltinQuantity.Angle : BuiltinQuantity.Scalar);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            BuiltInOnlineControllerSourceSignals.JointSignalTag, quantity, min[axis], max[axis]);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                }
                catch
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// A single event log domain: its numeric Id is parsed from the child name under
        /// /EVENTLOGS, and Name is the localized domain name. ToString returns Name.
        /// </summary>
        private class EventLogDomain
        {
            public string Name;
            public int Id;

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Creates one string signal per event log domain. Unlike the other listings, there is no
        /// CheckVersion gate.
        /// </summary>
        private IEnumerable<DataRecorderSignal> GetEventLogSignals(RobControllerConnection conn)
        {
            var ret = new List<DataRecorderSignal>();

            EventLogDomain[] domains = null;
            try
            {
                // Any failure here, such as a child name that is not an integer or a
                // localized-text lookup error, leaves domains null, so the controller offers no
                // event log signals at all.
                var children = conn.GetChildren("/EVENTLOGS").Result;
                var elogTexts = conn.GetRetained().LocalizedTexts.ElogTexts.PumpingResult();
                domains = children.Select(d => new EventLogDomain
                {
                    Id = int.Parse(d.Name),
                    Name = elogTexts.GetDomainName(int.Parse(d.Name))
                }).ToArray();
            }
            catch
            {
            }

            if (domains == null)
            {
                return ret;
            }

            foreach (var domain in domains)
            {
                try
                {
                    // The Id is keyed by the domain number, matching the category number
                    // WriteEventLog computes from an event id.
                    var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetEventLogId(conn.ControllerInfo.SystemId, domain.Id);
                    var path = GetDisplayEventLogUrl(conn, domain.Name);
                    var info = new DataRecorderSignalInfo(SignalDataType.String, SignalInterpolationType.Step, BuiltInOnlineControllerSourceSignals.EventLogSignalTag);
                    ret.Add(CreateSignal(Id, id, info, path));
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Lists motion signals. Two controller-level signals, total power and total energy, are
        /// added once; most of the rest are added only for TcpRobot units.
        /// </summary>
        private IEnumerable<DataRecorderSignal> GetMotionSignals(RobControllerConnection conn)
        {
            var ret = new List<DataRecorderSignal>();

            if (!conn.CheckVersion(5, 15, 1))
            {
                return ret;
            }

            // The two controller-level signals are created while handling the first mechanical
            // unit, so their Ids carry that unit's name.
            bool addedController = false;
            string description = BuiltInOnlineControllerSourceSignals.MotionSignalTag;
            foreach (var mechUnit in conn.GetChildren("/CONFIG/MOC/MECHANICAL_UNIT").Result)
            {
                try
                {
                    if (!addedController)
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TotalMotorPower);
                        var path = DataRecorderSignal.GetPathFromParameters(DisplayName, uniqueChar + conn.ControllerInfo.SystemId,
                            GetControllerUrlPart(conn), Strings.DataRecorderPowerTotalDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Power, 0.0, 100000.0);
                        ret.Add(CreateSignal(Id, id, info, path));

                        id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TotalMotorPowerConsumption);
                        path = DataRecorderSignal.GetPathFromParameters(DisplayName, uniqueChar + conn.ControllerInfo.SystemId,
                            GetControllerUrlPart(conn), Strings.DataRecorderTotalMotorEnergyName);
                        info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            BuiltInOnlineControllerSourceSignals.DerivedSignalTag, BuiltinQuantity.Energy, 0.0, 100000.0);
                        ret.Add(CreateSignal(Id, id, info, path));

                        addedController = true;
                    }

                    // Maximum acceleration is offered only for TcpRobot units. The type is queried
                    // again just below, so each unit blocks on two type queries.
                    if (conn.Motion.GetMechUnitType(mechUnit.Name).Result == RobMechUnitType.TcpRobot)
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name,
                            Strings.DataRecorderTCPDisplayName, Strings.DataRecorderMaxAccDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant,
                            description, BuiltinQuantity.Acceleration, -10000.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }

                    // Units that are not TcpRobot get no further motion signals.
                    if (conn.Motion.GetMechUnitType(mechUnit.Name).Result != RobMechUnitType.TcpRobot)
                    {
                        continue;
                    }

                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.NearJointLimit);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderJointDisplayName, Strings.DataRecorderNearLimitDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            BuiltInOnlineControllerSourceSignals.DerivedSignalTag, BuiltinQuantity.Angle, 0.0, 0.3490658503988659);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TargetChanged);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTargetDisplayName, Strings.DataRecorderTargetChangedDisplayName);
                        // Target change carries the segment value as a string. UpdateMaxAcc also
                        // watches it to detect segment boundaries.
                        var info = new DataRecorderSignalInfo(SignalDataType.String, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 0.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.FinePointReached);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTargetDisplayName, Strings.DataRecorderFinePointDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Digital, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 1.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.ToolChanged);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTargetDisplayName, Strings.DataRecorderToolChangedDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.String, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 1.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.WorkObjectChanged);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTargetDisplayName, Strings.DataRecorderWobjChangedDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.String, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 1.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.ZoneEntered);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderZoneEnteredDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Digital, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 1.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.ZoneLeft);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderZoneLeftDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Digital, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, 0.0, 1.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPSpeedInCurrentWorkObject);
                        // The TCP speed and orientation speed ranges start at 0, because they are
                        // magnitudes.
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPSpeedInCurrentWobjDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Velocity, 0.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.OrientationSpeedInCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPOrientationSpeedInCurrentWobjDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.AngularVelocity, 0.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPPositionXInCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPXInCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Length, -10000.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPPositionYInCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPYInCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Length, -10000.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPPositionZInCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPZInCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Length, -10000.0, 10000.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }

                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPOrientationQ1InCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPQ1InCurrentWobjPosDisplayName);
                        // The four orientation components share a range of −10 to 10 and are
                        // interpolated linearly.
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPOrientationQ2InCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPQ2InCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPOrientationQ3InCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPQ3InCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.TCPOrientationQ4InCurrentWorkObject);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderTCPQ4InCurrentWobjPosDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Linear,
                            description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }

                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.RobotConfigurationCf1);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderRobotConfigCf1DisplayName);
                        // Configuration values change in steps, so they use constant interpolation
                        // instead of linear.
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.RobotConfigurationCf4);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderRobotConfigCf4DisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, -10, 10);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.RobotConfigurationCf6);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderRobotConfigCf6DisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, -10.0, 10.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                    {
                        var id = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.
                            GetMotionId(conn.ControllerInfo.SystemId, mechUnit.Name, BuiltInOnlineDataRecorderMotionSignal.RobotConfigurationCfx);
                        var path = GetDisplayMotionSignalUrl(conn, mechUnit.Name, Strings.DataRecorderTCPDisplayName, Strings.DataRecorderRobotConfigCfxDisplayName);
                        var info = new DataRecorderSignalInfo(SignalDataType.Analog, SignalInterpolationType.Constant, description, BuiltinQuantity.Scalar, -10.0, 10.0);
                        ret.Add(CreateSignal(Id, id, info, path));
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// Method to collect signals from configured controllers.
        /// </summary>
        /// <returns>Array of DataRecorderSignals.</returns>
        public override ReadOnlyCollection<DataRecorderSignal> GetSignals()
        {
            var signalList = new List<DataRecorderSignal>();

            foreach (var controller in ControllerManager.ControllerReferences.Where(c => !c.IsStationController).Select(r => r.RobControllerConnection))
            {
                if (controller.IsConnected && !controller.LowBandwidthConnection)
                {
                    signalList.AddRange(GetIOSignals(controller));
                    signalList.AddRange(GetJointSignals(controller));
                    signalList.AddRange(GetEventLogSignals(controller));
                    signalList.AddRange(GetMotionSignals(controller));
                }
            }
            return new ReadOnlyCollection<DataRecorderSignal>(signalList);
        }

        /// <summary>
        /// Method to subscribe signals of interest.
        /// </summary>
        /// <param name="signals">Collection of signals.</param>
        protected override async Task<DataRecorderSubscribeSignalResult> SubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals)
        {
            foreach (var signal in signals)
            {
                _signals[signal.Id] = signal;
            }

            var ret = await SubscribeSignalsInternal(_signals.Values, signals);
            return new DataRecorderSubscribeSignalResult(ret);
        }

        /// <summary>
        /// Method to unsubscribe signals
        /// </summary>
        /// <param name="signals">Collection of signals</param>
        protected override async Task UnsubscribeSignalsAsync(IEnumerable<DataRecorderSignal> signals)
        {
            foreach (var signal in signals)
            {
                _signals.Remove(signal.Id);
            }

            await SubscribeSignalsInternal(_signals.Values, null);
            _mechUnitLimtsDict.Clear();
        }

        /// <summary>
        /// For every controller connection, sends the full I/O name list and the full MOC signal
        /// list for that controller. Each subscribe call therefore replaces the previous one rather
        /// than adding to it. Signals in newSignals that a controller refused are logged and
        /// returned.
        /// </summary>
        private async Task<IEnumerable<DataRecorderSignal>> SubscribeSignalsInternal(IEnumerable<DataRecorderSignal> allSignals, 
            IEnumerable<DataRecorderSignal> newSignals)
        {
            // Clearing the accumulators here means they are rebuilt only for the
            // maximum-acceleration signals that are still subscribed, each starting again from
            // zero.
            _maxAccDict.Clear();
            var notSubscribedSignals = new List<DataRecorderSignal>();
            foreach (var connection in ControllerManager.ControllerReferences.Select(r => r.RobControllerConnection))
            {
                // Matches a signal to a controller by the system id in its Id. Signals of
                // controllers that are no longer referenced are simply never sent.
                var controllerGroup = allSignals.Where(s => GetControllerSystemId(s.Id) == connection.ControllerInfo.SystemId);

                {
                    var ioSignals = controllerGroup.Where(s => ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsIOSignal(s));
                    var signalNames = ioSignals.Select(s => ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetIOSignalName(s));
                    var results = await connection.InfoStream.GetInfoStreamHelper().SubscribeIOSignals(Id, signalNames);

                    if (newSignals != null)
                    {
                        // Only new I/O signals are checked. A result with Item2 equal to 1 counts
                        // as subscribed, and any other result or a missing one counts as refused.
                        var allNewSignals = newSignals.Where(s => ioSignals.Contains(s));
                        foreach (var signal in allNewSignals) // Get initial signal values
                        {
                            var signalName = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetIOSignalName(signal);
                            var sresult = results.FirstOrDefault(r => r.Item1 == signalName);
                            if (sresult != null && sresult.Item2 == 1)
                            {
                                try
                                {
                                    var res = await connection.IO.GetIOSignalProperties(signalName);
                                    // Digital values are stored as float, so the initial value of
                                    // every I/O signal is numeric. Failure to read it leaves the
                                    // initial value unset, but the signal still counts as
                                    // subscribed.
                                    signal.InitialValue = res.LogicalValue.IsDigital ? (float)res.LogicalValue.DigitalValue : res.LogicalValue.AnalogValue;
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                SignalLogMessage(signal);
                                notSubscribedSignals.Add(signal);
                            }
                        }
                    }
                }

                var mocInfos = Enumerable.Empty<MocSignalInfo>();
                // The first derived-tag signal of this controller whose Id ends in "3" is bound to
                // the TotalMotorPower stream for each TCP robot, so that WriteMotionSignal
                // receives power samples for the energy integration.
                var derivedSignal = controllerGroup.FirstOrDefault(s => s.Info.Tag == BuiltInOnlineControllerSourceSignals.DerivedSignalTag &&
                    DataRecorderSignal.GetParametersFromPath(s.Id).Last() == "3");

                // Motion and joint signals are grouped by the mechanical-unit parameter of their
                // Id, to be matched against the configured units below.
                var motionGroup =
                    controllerGroup.Where(
                        s =>  ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsMotionSignal(s) ||
                            ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsJointSignal(s)).GroupBy(s => GetMechanicalUnitName(s.Id));
                
                var mechunits = connection.GetChildren("/CONFIG/MOC/MECHANICAL_UNIT").Result;
                for (int i = 0; i < mechunits.Length; ++i)
                {
                    var mechUnit = mechunits[i];

                    // Use mocInfos for all the signals that can be treated as motion signals
                    var mocGroup = motionGroup.FirstOrDefault(grp => grp.Key == mechUnit.Name);
                    if (mocGroup != null)
                    {
                        // Ids with five parameters are mapped to a built-in type through
                        // GetBuiltInSignal and to an axis through GetAxis. Those that give type 0
                        // are skipped.
                        var jointSignals = mocGroup.Where(s => DataRecorderSignal.GetParametersFromPath(s.Id).Count() == 5);
                        // Union relies on MocSignalInfo.Equals and GetHashCode, which compare only
                        // the MOC stream. A stream requested twice is kept once, and the first
                        // entry wins.
                        mocInfos = mocInfos.Union((from s in jointSignals select new MocSignalInfo(mechUnit.Name,
                            s, GetBuiltInSignal(s), GetAxis(s))).Where(s => s.Type != 0)); // Ignore signals without MOC signal type
                    }

                    if (derivedSignal != null && connection.Motion.GetMechUnitType(mechUnit.Name).Result ==
                        RobMechUnitType.TcpRobot)
                    {
                        mocInfos = mocInfos.Union(new[]
                        {
                            new MocSignalInfo(mechUnit.Name, derivedSignal,
                                BuiltInOnlineDataRecorderMotionSignal.TotalMotorPower)
                        });
                    }

                    // mocInfos collects entries across all units, so the search is limited to this
                    // unit's name.
                    var maxAccSignal = mocInfos.FirstOrDefault(mi => mi.Type == BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld
                        && GetMechanicalUnitName(mi.Signal.Id) == mechUnit.Name);
                    if (maxAccSignal != null)
                    {
                        _maxAccDict[maxAccSignal.Signal.Id] = new SegmentsMaxAccPair { Time = 0.0, Segment = "", MaxAcc = 0 };
                        // The maximum-acceleration value cannot be streamed directly. Instead,
                        // TargetChanged and the linear acceleration streams are requested, both
                        // bound to the maximum signal, so a refusal of either one reports that
                        // signal.
                        mocInfos =
                            mocInfos.Union(new[]
                            {
                                new MocSignalInfo(mechUnit.Name, maxAccSignal.Signal,
                                    BuiltInOnlineDataRecorderMotionSignal.TargetChanged),
                                new MocSignalInfo(mechUnit.Name, maxAccSignal.Signal,
                                    BuiltInOnlineDataRecorderMotionSignal.TCPLinearAccelerationInWorld)
                            });
                    }

                    if (mocGroup != null)
                    {
                        // Ids with six parameters come from the per-axis form of
                        // WriteMotionSignal. The last part is the signal code and the one before
                        // it is the axis. Passing an axis makes the entry hidden.
                        var jointSignal = mocGroup.Where(s =>
                            DataRecorderSignal.GetParametersFromPath(s.Id).Count() == 6);
                        mocInfos = mocInfos.Union((from s in jointSignal
                            let parts = DataRecorderSignal.GetParametersFromPath(s.Id)
                            select new MocSignalInfo(mechUnit.Name, s,
                                (BuiltInOnlineDataRecorderMotionSignal)uint.Parse(parts[parts.Length - 1]),
                                int.Parse(parts[parts.Length - 2]))));
                    }
                }

                // These three values are computed locally from other streams, so they are never
                // requested from the controller. The maximum signal is still covered by its feeder
                // entries added above.
                mocInfos = mocInfos.Where(s => s.Type != BuiltInOnlineDataRecorderMotionSignal.MaximumLinearAccelerationInWorld
                                               && s.Type != BuiltInOnlineDataRecorderMotionSignal.NearJointLimit
                                               && s.Type != BuiltInOnlineDataRecorderMotionSignal.TotalMotorPowerConsumption);

                // Requests every remaining stream of this controller in one call. Results are
                // matched by stream, and Item2 equal to 1 means success.
                var mocResults = await connection.InfoStream.GetInfoStreamHelper().SubscribeMocSignals(Id, mocInfos.Select(s => s.MocSignal));
                if (newSignals != null)
                {
                    foreach (var newSignal in newSignals)
                    {
                        // Finds the entry bound to this new signal. For the maximum-acceleration
                        // signal, this is one of its feeder streams.
                        var mocInfo = mocInfos.FirstOrDefault(mi => mi.Signal == newSignal);
                        if (mocInfo != null)
                        {
                            var mresult = mocResults.FirstOrDefault(r => r.Item1.Equals(mocInfo.MocSignal));
                            if (mresult == null || mresult.Item2 != 1)
                            {
                                // Hidden per-axis entries are not logged on failure, but they are
                                // still returned as not subscribed.
                                if (!mocInfo.Hidden)
                                {
                                    SignalLogMessage(mocInfo.Signal);
                                }
                                notSubscribedSignals.Add(mocInfo.Signal);
                            }
                        }
                    }
                }
            }

            return notSubscribedSignals;
        }

        /// <summary>
        /// Helper class to handle motion signals.
        /// </summary>
        private class MocSignalInfo
        {
            /// <summary>
            /// Links a recorder signal to the controller MOC stream that supplies it. Several
            /// entries may share one Signal when they feed a derived value.
            /// </summary>
            public DataRecorderSignal Signal;
            public RobInfoStreamMocSignal MocSignal;
            public bool Hidden;

            /// <summary>
            /// axis defaults to -1 for values that apply to the whole unit. Any other axis marks
            /// the entry as hidden, which suppresses its failure log message.
            /// </summary>
            public MocSignalInfo(string mechUnit, DataRecorderSignal signal, BuiltInOnlineDataRecorderMotionSignal type, int axis = -1)
            {
                Signal = signal;
                MocSignal = new RobInfoStreamMocSignal(mechUnit, type, axis);
                Hidden = axis != -1;
            }

            public BuiltInOnlineDataRecorderMotionSignal Type { get { return MocSignal.Type; } }

            /// <summary>
            /// Equality depends only on the MOC stream, with GetHashCode kept consistent, so that
            /// Union in SubscribeSignalsInternal removes duplicate stream requests.
            /// </summary>
            public override bool Equals(object obj)
            {
                return MocSignal.Equals(((MocSignalInfo)obj).MocSignal);
            }

            public override int GetHashCode()
            {
                return MocSignal.GetHashCode();
            }
        }

        /// <summary>
        /// Returns the built-in type for a motion or joint signal, and Unknown for any other
        /// signal.
        /// </summary>
        private BuiltInOnlineDataRecorderMotionSignal GetBuiltInSignal(DataRecorderSignal signal)
        {
            BuiltInOnlineDataRecorderMotionSignal type = BuiltInOnlineDataRecorderMotionSignal.Unknown;

            if (ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsMotionSignal(signal))
            {
                type = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetMotionSignalType(signal);
            }
            else if (ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsJointSignal(signal))
            {
                type = ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.GetJointSignalType(signal);
            }

            return type;
        }

        /// <summary>
        /// Only the last character of the Id is read. An Id ending in '3' gives axis 2, and a
        /// non-digit ending, or a signal that is not a joint signal, gives -1.
        /// </summary>
        private int GetAxis(DataRecorderSignal signal)
        {
            int axis = -1;

            if (ControllerManager.BuiltInDataRecorderSignals.OnlineControllerSignals.IsJointSignal(signal))
            {
                if (int.TryParse(signal.Id[signal.Id.Length - 1].ToString(), out var value))
                {
                    axis = value - 1;
                }
            }
            return axis;
        }

        /// <summary>
        /// Logs a warning that a signal could not be subscribed. Any exception is swallowed so that
        /// logging never interrupts subscription.
        /// </summary>
        private void SignalLogMessage(DataRecorderSignal signal)
        {
            try
            {
                var pp = DataRecorderSignal.GetParametersFromPath(RemoveSpecialCharacters(signal.DisplayPath));
                // With more than two path parameters, the first two are dropped. Otherwise only
                // the last parameter is shown.
                var s = pp.Length > 2 ? DataRecorderSignal.GetPathFromParameters(pp.Skip(2).ToArray()) : pp.Last();
                Logger.AddMessage(new LogMessage(string.Format(Strings.DataRecorderSubscriptionFailed, s), LogMessageSeverity.Warning));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Null or empty input gives an empty string. Otherwise every "#" is removed.
        /// </summary>
        private static string RemoveSpecialCharacters(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            return path.Replace(uniqueChar, string.Empty);
        }

        /// <summary>
        /// Converts a raw sample to the data type of its subscribed signal. An Id that is not in
        /// _signals gets the value back unchanged.
        /// </summary>
        private object ConvertToDataType(string signalId, object value)
        {
            {
                _signals.TryGetValue(signalId, out var signal);
                if (signal == null)
                {
                    return value;
                }
            }
            object ret = null;
            switch (_signals[signalId].Info.DataType)
            {
                case SignalDataType.Analog:
                    // Analog values are stored as float, read with the invariant culture so that
                    // decimal points parse the same on any locale.
                    ret = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    break;
                case SignalDataType.Digital:
                    // Digital strings are parsed as integers first, so "0" gives false and "1"
                    // gives true. A non-numeric string throws here.
                    ret = Convert.ToBoolean(value is string ? int.Parse((string) value) : value, CultureInfo.InvariantCulture);
                    break;
                case SignalDataType.String:
                    ret = Convert.ToString(value);
                    break;
                default:
                    ret = value;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns the lower and upper joint bounds of a mechanical unit. Robot joints come first,
        /// followed by single axes. GetJointTypes walks the same order, and GetJointSignals pairs
        /// both lists by index.
        /// </summary>
        private void GetJointLimits(RobControllerConnection conn, string mechUnitName, out List<double> max, out List<double> min)
        {
            var key = conn.ControllerInfo.SystemId + "/" + mechUnitName;
            // A cache hit returns the same list instances that are stored in the cache, not
            // copies.
            if (_mechUnitLimtsDict.TryGetValue(key, out var limits))
            {
                min = limits.minLimits;
                max = limits.maxLimits;
                return;
            }
            min = new List<double>();
            max = new List<double>();

            var useRob = conn.Configuration.GetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName, "use_robot").Result;
            if (!string.IsNullOrEmpty(useRob))
            {
                // Follows up to six robot joint slots through MECHANICAL_UNIT.use_robot,
                // ROBOT.use_joint_N, JOINT.use_arm and ARM bounds. A slot with any missing link
                // adds nothing.
                for (var index = 0; index < 6; ++index)
                {
                    var useJoint = conn.Configuration.GetAttributeValue("MOC", "ROBOT", useRob,
                        "use_joint_" + index).Result;
                    if (!string.IsNullOrEmpty(useJoint))
                    {
                        var useArm = conn.Configuration.GetAttributeValue("MOC", "JOINT", useJoint, "use_arm").Result;
                        if (!string.IsNullOrEmpty(useArm))
                        {
                            min.Add(Convert.ToDouble(conn.Configuration.GetAttributeValue("MOC", "ARM", useArm, "lower_joint_bound").Result, CultureInfo.InvariantCulture));
                            max.Add(Convert.ToDouble(conn.Configuration.GetAttributeValue("MOC", "ARM", useArm, "upper_joint_bound").Result, CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            // Then follows up to six single-axis slots through use_single_N, SINGLE.use_joint and
            // JOINT.use_arm, appending after the robot joints.
            for (var index = 0; index < 6; ++index)
            {
                var cfgSingle = conn.Configuration.GetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName,
                    "use_single_" + index).Result;
                if (!string.IsNullOrEmpty(cfgSingle))
                {
                    var useJoint = conn.Configuration.GetAttributeValue("MOC", "SINGLE", cfgSingle, "use_joint").Result;
                    if (!string.IsNullOrEmpty(useJoint))
                    {
                        var useArm = conn.Configuration.GetAttributeValue("MOC", "JOINT", useJoint, "use_arm").Result;
                        if (!string.IsNullOrEmpty(useArm))
                        {
                            min.Add(Convert.ToDouble(conn.Configuration.GetAttributeValue("MOC", "ARM", useArm, "lower_joint_bound").Result, CultureInfo.InvariantCulture));
                            max.Add(Convert.ToDouble(conn.Configuration.GetAttributeValue("MOC", "ARM", useArm, "upper_joint_bound").Result, CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            MechUnitLimits temp;
            temp.minLimits = min;
            temp.maxLimits = max;
            // Add cannot meet an existing key, because the lookup above has already returned for
            // cached keys.
            _mechUnitLimtsDict.Add(key, temp);
        }

        /// <summary>
        /// Returns one flag per joint, true only when TRANSMISSION.rotating_move is exactly "TRUE".
        /// The result is not cached, so every call reads the configuration again.
        /// </summary>
        private void GetJointTypes(RobControllerConnection conn, string mechUnitName, out List<bool> rotating)
        {
            rotating = new List<bool>();

            var useRob = conn.Configuration.GetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName, "use_robot").Result;
            if (!string.IsNullOrEmpty(useRob))
            {
                for (var index = 0; index < 6; ++index)
                {
                    var useJoint = conn.Configuration.GetAttributeValue("MOC", "ROBOT", useRob,
                        "use_joint_" + index).Result;
                    if (!string.IsNullOrEmpty(useJoint))
                    {
                        // The chain goes through JOINT.use_transmission instead of use_arm, but
                        // the slot order matches GetJointLimits.
                        var useTransmission = conn.Configuration.GetAttributeValue("MOC", "JOINT", useJoint, "use_transmission").Result;
                        if (!string.IsNullOrEmpty(useTransmission))
                        {
                            rotating.Add(conn.Configuration.GetAttributeValue("MOC", "TRANSMISSION", useTransmission, "rotating_move").Result == "TRUE");
                        }
                    }
                }
            }

            for (var index = 0; index < 6; ++index)
            {
                var cfgSingle = conn.Configuration.GetAttributeValue("MOC", "MECHANICAL_UNIT", mechUnitName,
                    "use_single_" + index).Result;
                if (!string.IsNullOrEmpty(cfgSingle))
                {
                    var useJoint = conn.Configuration.GetAttributeValue("MOC", "SINGLE", cfgSingle, "use_joint").Result;
                    if (!string.IsNullOrEmpty(useJoint))
                    {
                        var useTransmission = conn.Configuration.GetAttributeValue("MOC", "JOINT", useJoint, "use_transmission").Result;
                        if (!string.IsNullOrEmpty(useTransmission))
                        {
                            rotating.Add(conn.Configuration.GetAttributeValue("MOC", "TRANSMISSION", useTransmission, "rotating_move").Result == "TRUE");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cached bounds of one mechanical unit, with both lists in the same joint order.
        /// </summary>
        private struct MechUnitLimits
        {
            public List<double> minLimits;
            public List<double> maxLimits;
        }

        /// <summary>
        /// Segment accumulator for the maximum acceleration. Time is when the segment started,
        /// Segment is the last TargetChanged value as text, and MaxAcc is the largest absolute
        /// acceleration seen so far.
        /// </summary>
        private struct SegmentsMaxAccPair
        {
            public double Time;
            public string Segment;
            public object MaxAcc;
        }

        /// <summary>
        /// The last raw value written for a signal and its time, used for hold points and energy
        /// integration.
        /// </summary>
        private struct TimeValuePair
        {
            public double Time;
            public object Value;
        }
    }
}
