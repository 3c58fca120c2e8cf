/*
 * Represents one mechanical unit of the motion system and reaches the controller through a lazily
 * created adapter, whose URL is the mechanical-unit base plus the unit name. Most properties
 * forward to that adapter on every read, while type and axis count are cached after a first
 * non-default read, guarded by one lock. Model and serial number come from DAL lookups that turn
 * any failure into an empty string, and service information is assembled from a device record
 * found by its configuration id.
 */
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    // Actual implementation of MechanicalUnit
    internal class MechUnitInternal : NamedObject
    {
        private bool _active;
        private ConfigurationInternal _config;
        /// <summary>
        /// Controller URL extended with /MOTIONSYSTEM and /MECHUNITS; the adapter URL appends the
        /// unit name to it.
        /// </summary>
        private Url _mechBaseUrl;
        private MotionSystem _motion;
        /// <summary>
        /// Created lazily by MechUnitAdapter; volatile so that the unlocked null check sees a fully
        /// published reference.
        /// </summary>
        private volatile Adapters.MechUnitAdapter _mechUnit;
        /// <summary>
        /// Zero means not read yet; NumberOfAxes fills it from the adapter.
        /// </summary>
        private int _numberOfAxes = 0;
        /// <summary>
        /// The enum's default value marks "not read yet"; volatile for the unlocked first check in
        /// Type.
        /// </summary>
        private volatile MechanicalUnitType _type;
        /// <summary>
        /// When the shorter constructor is used, this stays -1: the controller gave no drive module.
        /// </summary>
        private int _driveModule = -1;

        private object _lock = new object();

        public MechUnitInternal(MotionSystem motion, string name, bool active) : base(name)
        {
            _active = active;
            _mechBaseUrl = Url.Append(motion.ControllerInternal.Url, "/MOTIONSYSTEM", "/MECHUNITS", false);
            _motion = motion;
            _config = motion.ControllerInternal.Config;
        }
        public MechUnitInternal(MotionSystem motion, string name, bool active, int drivemodule) : this(motion, name, active)
        {
            _driveModule = drivemodule;
        }

        public bool Active
        {
            get { return _active; }
        }

        /// <summary>
        /// Double-checked locking: the unlocked check avoids the lock once the adapter is set, and
        /// the second check inside the lock stops two threads that both saw null from creating two
        /// adapters.
        /// </summary>
        public Adapters.MechUnitAdapter MechUnitAdapter
        {
            get
            {
                if (_mechUnit == null)
                {
                    lock (_lock)
                    {
                        if (_mechUnit == null)
                            _mechUnit = new Adapters.MechUnitAdapter(_motion.ControllerInternal, Url.Append(_mechBaseUrl, Name, true));
                    }
                }

                return _mechUnit;
            }
        }

        public bool IsCalibrated
        {
            get { return MechUnitAdapter.IsCalibrated; }
        }

        public float[] Joints
        {
            get { return MechUnitAdapter.Joints; }
        }

        /// <summary>
        /// Two DAL lookups: first the robot type configured for this unit's name, then the model
        /// name for that type. Any exception, such as a failed lookup, is traced and turned into an
        /// empty string instead of propagating.
        /// </summary>
        public string Model
        {
            get
            {
                try
                {
                    ControllerInternal ctrl = _motion.ControllerInternal;
                    string robotType;
                    using( var robotDAL = new DAL.Robot(ctrl))
                        robotType = robotDAL.GetRobotType(Name);

                    string modelName;
                    using (var robotTypeDAL = new DAL.RobotType(ctrl))
                        modelName = robotTypeDAL.GetRobotType(robotType);

                    return modelName;
                }
                catch (Exception x)
                {
                    CapiDebug.TraceException(x, "[MechUnit.Model]");
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A count of zero from the adapter is stored as zero, so later reads query again until a
        /// nonzero count arrives.
        /// </summary>
        public int NumberOfAxes
        {
            get
            {
                if (_numberOfAxes == 0)
                    GetNumberOfAxes();

                return _numberOfAxes;
            }
        }

        /// <summary>
        /// Only the constructor that takes a drive module, or the internal setter, yields a value;
        /// otherwise reading throws NotImplementedException.
        /// </summary>
        public int DriveModule
        {
            get
            {
                if(_driveModule >= 0) return _driveModule;
                throw new NotImplementedException(DRAVEVIO.Robotics.Controllers.Properties.Resources.MethodNotImplementedOnController);
            }
            internal set
            {
                _driveModule = value;
            }
        }

        public string PayLoad
        {
            get { return MechUnitAdapter.PayLoad; }
        }

        /// <summary>
        /// Joins the high part and the low part with a hyphen: high AB and low 12 give AB-12.
        /// Exceptions are traced and give an empty string.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                try
                {
                    using (var serialNumberDAL = new DAL.RobotSerialNumber(_motion.ControllerInternal))
                    {
                        string name = Name;
                        string high = serialNumberDAL.GetHighPart(name);
                        int low = serialNumberDAL.GetLowPart(name);
                        return string.Format("{0}-{1}", high, low);
                    }
                }
                catch (Exception x)
                {
                    CapiDebug.TraceException(x, "[MechUnit.SerialNumber]");
                    return string.Empty;
                }
            }
        }

        public string Task
        {
            get { return MechUnitAdapter.Task; }
        }

        public string Tool
        {
            get { return MechUnitAdapter.Tool; }
        }

        /// <summary>
        /// Same double-checked pattern as MechUnitAdapter; if the adapter's type casts to the
        /// enum's default, nothing is cached and each read asks again.
        /// </summary>
        public MechanicalUnitType Type
        {
            get
            {
                if (_type == default(MechanicalUnitType))
                {
                    lock (_lock)
                    {
                        if (_type == default(MechanicalUnitType))
                            _type = (MechanicalUnitType)MechUnitAdapter.Type;
                    }
                }
                return _type;
            }
        }

        public string WorkObject
        {
            get { return MechUnitAdapter.WorkObject; }
        }

        /// <summary>
        /// The motion system is told first, and it updates jogging only when the name differs; then
        /// the local flag is set. When MotionSystem.UpdateActive calls this for the unit it has
        /// just made active, SetActiveMech finds an equal name and changes nothing.
        /// </summary>
        public void Activate()
        {
            _motion.SetActiveMech(this);
            _active = true;
        }

        public RobTarget GetCurrentTarget(CoordinateSystemType coordinateSystem)
        {
            // Format:
            // "trans.x, trans.y, trans.z",
            // "rot.q1, rot.q2, rot.q3, rot.q4",
            // "robconf.cf1, robconf.cf4, robconf.cf6, robconf.cfx"
            // Call returns positions as an array of floats in order:
            // {x, y, z, q1, q2, q3, q4, cf1, cf4, cf6, cfx}
            float[] joints = MechUnitAdapter.GetCartesianValues((int)coordinateSystem);

            // Compose array of floats into a RobTarget.
            // For clarity: Pos(x, y, z) is in mm while x, y and z are in meters in the array.
            RobTarget target = RobTarget.Empty;
            // Metres to millimetres: 0.512 in the array becomes 512 mm. The quaternion values
            // below are copied unchanged.
            target.Trans.X = joints[0] * 1000;
            target.Trans.Y = joints[1] * 1000;
            target.Trans.Z = joints[2] * 1000;
            target.Rot.Q1 = joints[3];
            target.Rot.Q2 = joints[4];
            target.Rot.Q3 = joints[5];
            target.Rot.Q4 = joints[6];
            // Configuration values arrive as floats, and the int cast truncates toward zero, so
            // -1.0 gives -1 and 0.9 would give 0.
            target.Robconf.Cf1 = (int)joints[7];
            target.Robconf.Cf4 = (int)joints[8];
            target.Robconf.Cf6 = (int)joints[9];
            target.Robconf.Cfx = (int)joints[10];
            return target;
        }

        public MechanicalUnitServiceInfo GetServiceInfo()
        {
            // The device id comes from configuration by unit name; the DAL object opened with it
            // supplies every field and stays open until all of them are read.
            string txMechID = _config.GetDeviceId(Name, false);
            using (DAL.MechUnitDevice mech = new DAL.MechUnitDevice(_motion.ControllerInternal, txMechID))
            {
                // The elapsed values are in hours: 1500 becomes a TimeSpan of 62 days and 12
                // hours.
                var serviceInfo = new MechanicalUnitServiceInfo()
                {
                    ServiceInterval = CreateServiceInterval(mech),
                    WarningLevel = CreateWarningLevel(mech),
                    LastStart = CreateLastStart(mech),
                    ElapsedCalenderTimeSinceLastService = new TimeSpan(mech.GetElapsedCalenderTimeSinceLastService(), 0, 0),
                    ElapsedProductionTime = new TimeSpan(mech.GetElapsedProductionTime(), 0, 0),
                    ElapsedProductionTimeSinceLastService = new TimeSpan(mech.GetElapsedProductionTimeSinceLastService(), 0, 0)
                };
                
                // Called only after the initializer has set every field.
                serviceInfo.SetReadOnly();
                return serviceInfo;
            }
        }

        internal void FineCalibrate(int axis)
        {
            MechUnitAdapter.FineCalibrate(axis);
        }

        internal void SetRevolutionCounter(int axis)
        {
            MechUnitAdapter.SetRevolutionCounter(axis);
        }

        internal MechanicalUnitStatus GetMechanicalUnitStatus()
        {
            return MechUnitAdapter.GetMechanicalUnitStatus();
        }

        internal MechanicalUnitStatus GetSingleAxisStatus(int axis)
        {
            return MechUnitAdapter.GetSingleAxisStatus(axis);
        }

        /// <summary>
        /// Runs under the lock and checks for zero again, so concurrent first reads query the
        /// adapter once.
        /// </summary>
        private void GetNumberOfAxes()
        {
            lock (_lock)
            {
                if (_numberOfAxes == 0)
                    _numberOfAxes = MechUnitAdapter.NoOfAxes;
            }
        }

        private DateTime CreateLastStart(DAL.MechUnitDevice mech)
        {
            // The last start is a count of days, possibly fractional, added to the Unix epoch: 2.5
            // gives the epoch plus 2 days and 12 hours. The resulting DateTime has Kind
            // Unspecified.
            TimeSpan date = TimeSpan.FromDays(mech.GetLastStart());
            // Start of epoch
            DateTime tmpDate = new DateTime(1970, 1, 1, 0, 0, 0);
            tmpDate = tmpDate + date;
            return tmpDate;
        }

        private MechanicalUnitServiceInterval CreateServiceInterval(DAL.MechUnitDevice mech)
        {
            MechanicalUnitServiceInterval mechanicalUnitServiceInterval = new MechanicalUnitServiceInterval();
            int serviceInterval = mech.GetCalenderServiceInterval();
            System.Globalization.Calendar calendar = CultureInfo.CurrentUICulture.Calendar;
            // The interval in years is multiplied by the number of days in the current year of the
            // current UI culture's calendar: 2 years give 730 days in a 365-day year and 732 in a
            // leap year. The production interval on the next lines is in hours.
            int temp = serviceInterval * calendar.GetDaysInYear(DateTime.Now.Year);
            mechanicalUnitServiceInterval.CalenderTime = new TimeSpan(temp, 0, 0, 0);
            mechanicalUnitServiceInterval.ProductionTime = new TimeSpan(mech.GetProductionServiceInterval(), 0, 0);
            return mechanicalUnitServiceInterval;
        }

        private MechanicalUnitWarningLevel CreateWarningLevel(DAL.MechUnitDevice mech)
        {
            MechanicalUnitWarningLevel mechanicalUnitWarningLevel = new MechanicalUnitWarningLevel();
            mechanicalUnitWarningLevel.CalenderService = mech.GetCalenderServiceWarningLevel();
            mechanicalUnitWarningLevel.GearboxService = mech.GetGearboxServiceWarningLevel();
            mechanicalUnitWarningLevel.ProductionService = mech.GetProductionServiceWarningLevel();
            return mechanicalUnitWarningLevel;
        }
    }
}
