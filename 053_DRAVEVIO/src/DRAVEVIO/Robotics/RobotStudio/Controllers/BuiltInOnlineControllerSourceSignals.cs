namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Helper class for signals created by BuiltInOnlineDataRecorderSource.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Would just create a lot of copied documentation.")]
    public sealed class BuiltInOnlineControllerSourceSignals
    {
        /// <summary>
        /// All ids built and all signals looked up here belong to this one source, so every id
        /// starts with its Id.
        /// </summary>
        private DataRecorderSourceBase _source;

        internal BuiltInOnlineControllerSourceSignals(DataRecorderSourceBase controllerSource)
        {
            _source = controllerSource;
        }

        #region Tags

        /// <summary>
        /// The tag for IOSignals. See <see cref="GetIOSignal(string,string)"/> and <see cref="GetIOSignal(Guid,string)"/>.
        /// </summary>
        public static string IOSignalTag => "IOSignal";

        /// <summary>
        /// The tag for JointSignals. See <see cref="GetJointSignalByMechanicalUnit(Guid,string,Int32)"/>.
        /// </summary>
        public static string JointSignalTag => "JointSignal";

        /// <summary>
        /// The tag for EventLogSignal. See <see cref="GetEventLogSignal(Guid,Int32)"/>.
        /// </summary>
        public static string EventLogSignalTag => "EventLogSignal";

        /// <summary>
        /// The tag for all derived signals. Currently only RAPID variables and persistents are considered derived signals. See <see cref="BuiltInOnlineDataRecorderDerivedSignal"/>.
        /// </summary>
        public static string DerivedSignalTag => "Derived";

        /// <summary>
        /// The tag for motion signals. See <see cref="GetMotionSignal(Guid,string,BuiltInOnlineDataRecorderMotionSignal)"/> and <see cref="BuiltInOnlineDataRecorderMotionSignal"/>.
        /// </summary>
        public static string MotionSignalTag => "MotionSignal";

        #endregion

        #region General

        /// <summary>
        /// Checks whether the specified signal is a controller signal.
        /// </summary>
        /// <param name="signal"></param>
        /// <returns>true if the specified signal is a controller signal, false otherwise.</returns>
        public bool IsControllerSource(DataRecorderSignal signal)
        {
            // A null signal counts as not belonging to this source instead of throwing, so the
            // Is*Signal checks can pass any value through.
            if (signal == null)
                return false;
            // Only the source id is compared, so this is true for every signal this source
            // produced, whatever its tag.
            return signal.SourceId == _source.Id;
        }

        /// <summary>
        /// returns All signals of the datasource.
        /// </summary>
        /// <returns></returns>
        public ReadOnlyCollection<DataRecorderSignal> GetSignals()
        {
            // Every Get*Signal lookup runs a linear scan over this collection, so each lookup
            // costs time in proportion to the number of recorded signals.
            return _source.GetSignals();
        }

        #endregion

        #region IOSignals

        /// <summary>
        /// Gets an IOSignal from a systemId and ioName.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="ioName">The io name. See <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.GetIOSignals()"/>.Name</param>
        /// <returns>The signal or null if it did not exist in the datasource.</returns>
        public DataRecorderSignal GetIOSignal(Guid systemId, string ioName)
        {
            // The lookup rebuilds the id exactly as the recorder formats it, so the system id
            // casing and braces from SystemIdString must match or nothing is found.
            string signalId = this.GetIOSignalId(systemId, ioName);
            // Returns null rather than throwing when the recorder has no signal with this id.
            return this.GetSignals().FirstOrDefault(s => s.Id == signalId);
        }

        /// <summary>
        /// Gets an IOSignal from a systemId and ioName.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="ioName">The io name. See <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.GetIOSignals()"/>.Name</param>
        /// <returns>The signal or null if it did not exist in the datasource.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public DataRecorderSignal GetIOSignal(string systemId, string ioName)
        {
            // An unparsable system id throws ArgumentException from ParseGuid; any Guid text form
            // is accepted and then normalised to the braced upper-case form.
            return this.GetIOSignal(this.ParseGuid(systemId), ioName);
        }

        /// <summary>
        /// Checks whether the specified signal is an IOSignal.
        /// </summary>
        /// <param name="signal">The signal to check.</param>
        /// <returns>true if the specified signal is an IOSignal, false otherwise.</returns>
        public bool IsIOSignal(DataRecorderSignal signal)
        {
            if (signal == null)
                return false;
            // The tag alone is not enough, since signals from other sources may carry the same tag
            // text; the source check comes first.
            if (this.IsControllerSource(signal) == false)
                return false;
            return signal.Info.Tag == IOSignalTag;
        }

        /// <summary>
        /// Inverse of <see cref="GetIOSignal(Guid,string)"/>.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="ioName">The io name. See <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.GetIOSignals()"/>.Name</param>
        /// <returns>The signal id.</returns>
        public string GetIOSignalId(Guid systemId, string ioName)
        {
            // The id is the source id, braced upper-case system id, the tag, then the I/O name, in
            // that order; GetIOSignalName relies on the name being the last part.
            return DataRecorderSignal.GetPathFromParameters(_source.Id, SystemIdString(systemId), IOSignalTag, ioName);
        }

        /// <summary>
        /// Inverse of <see cref="GetIOSignal(string,string)"/>.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="ioName">The io name. See <see cref="DRAVEVIO.Robotics.Controllers.IOSystemDomain.GetIOSignals()"/>.Name</param>
        /// <returns>The signal id.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public string GetIOSignalId(string systemId, string ioName)
        {
            return this.GetIOSignalId(this.ParseGuid(systemId), ioName);
        }

        /// <summary>
        /// Gets the IO-signal name.
        /// </summary>
        /// <param name="signal">The IO-signal as provided by <see cref="GetIOSignal(Guid,string)"/></param>
        /// <returns>The signal name.</returns>
        public string GetIOSignalName(DataRecorderSignal signal)
        {
            // Any signal that is null, from another source or not tagged as I/O yields an empty
            // string rather than an exception.
            if (!this.IsIOSignal(signal))
                return string.Empty;

            string[] strings = DataRecorderSignal.GetParametersFromPath(signal.Id);

            // Takes the last path part, which GetIOSignalId always fills with the I/O name.
            return strings.Last();
        }

        #endregion

        #region JointSignals

        /// <summary>
        /// Gets an IOSignal from a systemId, mechanical unit name and joint number.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The mechanical unit name as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/></param>
        /// <param name="jointIndex">The index of the axis of the mechanical unit, starting at 1.</param>
        /// <returns></returns>
        public DataRecorderSignal GetJointSignalByMechanicalUnit(Guid systemId, string mechUnitName, int jointIndex)
        {
            // jointIndex is not range-checked; an index with no recorded signal just gives null.
            string signalId = this.GetJointIdByMechanicalUnit(systemId, mechUnitName, jointIndex);
            return this.GetSignals().FirstOrDefault(s => s.Id == signalId);
        }

        /// <summary>
        /// Gets an IOSignal from a systemId, mechanical unit name and joint number.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The mechanical unit name as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/></param>
        /// <param name="jointIndex">The index of the axis of the mechanical unit, starting at 1.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public DataRecorderSignal GetJointSignalByMechanicalUnit(string systemId, string mechUnitName, int jointIndex)
        {
            return this.GetJointSignalByMechanicalUnit(this.ParseGuid(systemId), mechUnitName, jointIndex);
        }

        /// <summary>
        /// Checks whether the specified signal is a JointSignal.
        /// </summary>
        /// <param name="signal">The signal to check.</param>
        /// <returns>true if the specified signal is a JointSignal, false otherwise.</returns>
        public bool IsJointSignal(DataRecorderSignal signal)
        {
            if (signal == null)
                return false;
            if (this.IsControllerSource(signal) == false)
                return false;
            return signal.Info.Tag == JointSignalTag;
        }

        /// <summary>
        /// Inverse of <see cref="GetJointSignalByMechanicalUnit(Guid,string,Int32)"/>.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="mechUnitName">The mechanical unit name as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/></param>
        /// <param name="jointIndex">The index of the axis of the mechanical unit, starting at 1.</param>
        /// <returns>The signal id.</returns>
        public string GetJointIdByMechanicalUnit(Guid systemId, string mechUnitName, int jointIndex)
        {
            // Joint ids put the mechanical unit before the tag, unlike I/O ids, and the joint part
            // is "J" plus the index, so index 3 gives "J3".
            return DataRecorderSignal.GetPathFromParameters(_source.Id, SystemIdString(systemId), mechUnitName, JointSignalTag, "J" + jointIndex);
        }

        /// <summary>
        /// Inverse of <see cref="GetJointSignalByMechanicalUnit(string,string,Int32)"/>.
        /// </summary>
        /// <param name="systemId">The corresponding systemId.</param>
        /// <param name="mechUnitName">The mechanical unit name as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/></param>
        /// <param name="jointIndex">The index of the axis of the mechanical unit, starting at 1.</param>
        /// <returns>The signal id.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public string GetJointIdByMechanicalUnit(string systemId, string mechUnitName, int jointIndex)
        {
            return this.GetJointIdByMechanicalUnit(this.ParseGuid(systemId), mechUnitName, jointIndex);
        }

        /// <summary>
        /// Gets the signal type.
        /// </summary>
        /// <param name="signal">A signal as provided by <see cref="GetJointSignalByMechanicalUnit(Guid,string,Int32)"/>.</param>
        /// <returns><see cref="BuiltInOnlineDataRecorderMotionSignal.JointStream"/> if the specified signal is a joint signal, otherwise returns <see cref="BuiltInOnlineDataRecorderMotionSignal.Unknown"/></returns>
        public BuiltInOnlineDataRecorderMotionSignal GetJointSignalType(DataRecorderSignal signal)
        {
            if (!IsJointSignal(signal))
                return BuiltInOnlineDataRecorderMotionSignal.Unknown;
            // Joint signals carry no subtype in their id, so every joint signal maps to
            // JointStream.
            return BuiltInOnlineDataRecorderMotionSignal.JointStream;
        }

        #endregion

        #region EventLogSignals

        /// <summary>
        /// Gets an <see cref="DataRecorderSignal"/> from a systemId and categoryId.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="categoryId">The category id as defined by <see cref="DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLog.GetNamedLogs()"/>.</param>
        /// <returns></returns>
        public DataRecorderSignal GetEventLogSignal(Guid systemId, int categoryId)
        {
            string signalId = this.GetEventLogId(systemId, categoryId);
            return this.GetSignals().FirstOrDefault(s => s.Id == signalId);
        }

        /// <summary>
        /// Gets an <see cref="DataRecorderSignal"/> from a systemId and categoryId.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="categoryId">The category id as defined by <see cref="DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLog.GetNamedLogs()"/>.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public DataRecorderSignal GetEventLogSignal(string systemId, int categoryId)
        {
            return this.GetEventLogSignal(this.ParseGuid(systemId), categoryId);
        }

        /// <summary>
        /// Checks whether the specified signal is an EventLogSignal.
        /// </summary>
        /// <param name="signal">The signal to check.</param>
        /// <returns>true if the specified signal is an EventLogSignal, false otherwise.</returns>
        public bool IsEventLogSignal(DataRecorderSignal signal)
        {
            if (signal == null)
                return false;
            if (this.IsControllerSource(signal) == false)
                return false;
            return signal.Info.Tag == EventLogSignalTag;
        }

        /// <summary>
        /// Inverse of <see cref="GetEventLogSignal(Guid,Int32)"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="categoryId">The category id as defined by <see cref="DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLog.GetNamedLogs()"/>.</param>
        /// <returns></returns>
        public string GetEventLogId(Guid systemId, int categoryId)
        {
            // The category is written with the invariant culture so the id text does not depend on
            // the machine's regional settings.
            return DataRecorderSignal.GetPathFromParameters(_source.Id, SystemIdString(systemId), EventLogSignalTag, categoryId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Inverse of <see cref="GetEventLogSignal(String,Int32)"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="categoryId">The category id as defined by <see cref="DRAVEVIO.Robotics.Controllers.EventLogDomain.EventLog.GetNamedLogs()"/>.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public string GetEventLogId(string systemId, int categoryId)
        {
            return this.GetEventLogId(this.ParseGuid(systemId), categoryId);
        }

        #endregion

        #region MotionSignals

        /// <summary>
        /// Gets a motion signal from a given system id and mechanical unit name. See <see cref="BuiltInOnlineDataRecorderMotionSignal"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The name of the mechanical unit as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/>.</param>
        /// <param name="motionSignal">The motion signal as defined by <see cref="BuiltInOnlineDataRecorderMotionSignal"/></param>
        /// <returns>The signal if it exists in the datasource, null otherwise.</returns>
        public DataRecorderSignal GetMotionSignal(Guid systemId, string mechUnitName, BuiltInOnlineDataRecorderMotionSignal motionSignal)
        {
            string signalId = this.GetMotionId(systemId, mechUnitName, motionSignal);
            return this.GetSignals().FirstOrDefault(s => s.Id == signalId);
        }

        /// <summary>
        /// Gets a motion signal from a given system id and mechanical unit name. See <see cref="BuiltInOnlineDataRecorderMotionSignal"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The name of the mechanical unit as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/>.</param>
        /// <param name="motionSignal">The motion signal as defined by <see cref="BuiltInOnlineDataRecorderMotionSignal"/></param>
        /// <returns>The signal if it exists in the datasource, null otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public DataRecorderSignal GetMotionSignal(string systemId, string mechUnitName, BuiltInOnlineDataRecorderMotionSignal motionSignal)
        {
            return this.GetMotionSignal(this.ParseGuid(systemId), mechUnitName, motionSignal);
        }

        /// <summary>
        /// Checks whether the specified signal is a MotionSignal.
        /// </summary>
        /// <param name="signal">The signal to check.</param>
        /// <returns>true if the specified signal is a MotionSignal, false otherwise.</returns>
        public bool IsMotionSignal(DataRecorderSignal signal)
        {
            if (signal == null)
                return false;
            if (this.IsControllerSource(signal) == false)
                return false;
            return signal.Info.Tag == MotionSignalTag;
        }

        /// <summary>
        /// Inverse of <see cref="GetMotionSignal(Guid,string,BuiltInOnlineDataRecorderMotionSignal)"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The name of the mechanical unit as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/>.</param>
        /// <param name="motionSignal">The motion signal as defined by <see cref="BuiltInOnlineDataRecorderMotionSignal"/></param>
        /// <returns>The signal id.</returns>
        public string GetMotionId(Guid systemId, string mechUnitName, BuiltInOnlineDataRecorderMotionSignal motionSignal)
        {
            // The enum is stored by its integer value, not its name, so renumbering
            // BuiltInOnlineDataRecorderMotionSignal would stop older ids from resolving to the
            // same signal.
            return DataRecorderSignal.GetPathFromParameters(_source.Id, SystemIdString(systemId), mechUnitName, MotionSignalTag, ((int)motionSignal).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Inverse of <see cref="GetMotionSignal(string,string,BuiltInOnlineDataRecorderMotionSignal)"/>.
        /// </summary>
        /// <param name="systemId">The systemId</param>
        /// <param name="mechUnitName">The name of the mechanical unit as defined by <see cref="DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnit.Name"/>.</param>
        /// <param name="motionSignal">The motion signal as defined by <see cref="BuiltInOnlineDataRecorderMotionSignal"/></param>
        /// <returns>The signal id.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "ParseGuid correctly validates input.")]
        public string GetMotionId(string systemId, string mechUnitName, BuiltInOnlineDataRecorderMotionSignal motionSignal)
        {
            return this.GetMotionId(this.ParseGuid(systemId), mechUnitName, motionSignal);
        }

        /// <summary>
        /// Gets the type of an motion signal.
        /// </summary>
        /// <param name="signal">A signal as provided by <see cref="GetMotionSignal(Guid,string,BuiltInOnlineDataRecorderMotionSignal)"/>.</param>
        /// <returns>the <see cref="BuiltInOnlineDataRecorderMotionSignal"/> or <see cref="BuiltInOnlineDataRecorderMotionSignal.Unknown"/>.</returns>
        public BuiltInOnlineDataRecorderMotionSignal GetMotionSignalType(DataRecorderSignal signal)
        {
            if (!this.IsMotionSignal(signal))
                return BuiltInOnlineDataRecorderMotionSignal.Unknown;

            string[] strings = DataRecorderSignal.GetParametersFromPath(signal.Id);
            // int.Parse throws if the last path part is not an integer; ids built by GetMotionId
            // always end in one.
            int result = int.Parse(strings.Last());
            // A stored number with no matching enum member maps to Unknown instead of an undefined
            // enum value.
            if (!Enum.IsDefined(typeof(BuiltInOnlineDataRecorderMotionSignal), result))
                return BuiltInOnlineDataRecorderMotionSignal.Unknown;
            return (BuiltInOnlineDataRecorderMotionSignal)result;
        }

        #endregion

        #region Private

        private Guid ParseGuid(string systemId)
        {
            // Guid.TryParse returns false on null, so a null systemId also ends in this
            // ArgumentException.
            if (!Guid.TryParse(systemId, out Guid guid))
                throw new ArgumentException("Invalid systemId");
            return guid;
        }

        private string SystemIdString(Guid systemId)
        {
            // The "B" format gives braces and hyphens, and upper-casing makes ids built from
            // differently cased Guid text identical.
            return systemId.ToString("B").ToUpperInvariant();
        }

        #endregion
    }
}
