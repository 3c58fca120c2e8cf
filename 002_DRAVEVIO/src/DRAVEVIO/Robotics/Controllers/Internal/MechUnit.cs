/*
 * Represents one mechanical unit of the motion system and reads its state, configuration data and
 * service figures from the controller. Most properties forward to a per-unit adapter, created
 * lazily from the motion-system URL plus the unit name. Model, SerialNumber and GetServiceInfo
 * instead open short-lived configuration or device objects and dispose them after each read. Type
 * and NumberOfAxes are cached after the first non-zero read. Activate makes the owning
 * MotionSystem treat this unit as active before setting its own flag.
 */
using System;
using DRAVEVIO.Robotics.Controllers.Internal;
using DRAVEVIO.Robotics.Controllers.Internal.DAL.Devices;
using DRAVEVIO.Robotics.Controllers.Internal.DAL.Motion;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.Properties;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using Robot = DRAVEVIO.Robotics.Controllers.Internal.DAL.Motion.Robot;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	internal class MechUnit : NamedObject
	{
		#region Fields
		private bool _active;
		private Configuration _config;
		private Url _mechBaseUrl;
		private MotionSystem _motion;
		private volatile Adapters.MechUnit _mechUnit;
		private int _numberOfAxes;
		private volatile MechanicalUnitType _type;
		/// <summary>
		/// -1 marks an unknown drive module; it is replaced only by the four-argument constructor
		/// or the internal setter.
		/// </summary>
		private int _driveModule = -1;
		#endregion

		#region Construction

		public MechUnit(MotionSystem motion, string name, bool active)
			: base(name)
		{
			_active = active;
			// Base URL ending in /MOTIONSYSTEM/MECHUNITS; the unit name is appended when the
			// adapter is created.
			_mechBaseUrl = Url.Append(motion.Controller.Url, "/MOTIONSYSTEM", "/MECHUNITS", false);
			_motion = motion;
			_config = motion.Controller.Config;
		}

		public MechUnit(MotionSystem motion, string name, bool active, int drivemodule)
			: this(motion, name, active)
		{
			_driveModule = drivemodule;
		}
		#endregion

		#region Properties

		public bool Active
		{
			get
			{
				return _active;
			}
		}

		public Adapters.MechUnit MechUnitAdapter
		{
			get
			{
				// Double-checked creation: the volatile field lets the unlocked check see a fully
				// created adapter, and the lock ensures only one adapter is built per unit.
				if (_mechUnit == null)
				{
					lock (this)
					{
						if (_mechUnit == null)
						{
							_mechUnit = new Adapters.MechUnit(Url.Append(_mechBaseUrl, this.Name, true));
						}
					}
				}
				return _mechUnit;
			}
		}

		public bool IsCalibrated
		{
			get
			{
				return MechUnitAdapter.IsCalibrated;
			}
		}

		public float[] Joints
		{
			get
			{
				return MechUnitAdapter.Joints;
			}
		}

		public string Model
		{
			get
			{
				try
				{
					// Two lookups: the robot configuration maps the unit name to a robot type, and
					// the robot type configuration maps that type to a model name. Any failure is
					// traced and yields an empty string.
					Controller conf = _motion.Controller;
					string type;
					using (Robot robConf = new Robot(conf))
					{
						type = robConf.GetRobotType(Name);
					}
					string model;
					using (RobotType robtypeConf = new RobotType(conf))
					{
						model = robtypeConf.GetRobotType(type);
					}
					return model;
				}
				catch (Exception e)
				{
					CapiDebug.TraceException(e, "[MechUnit.Model]");
					return String.Empty;
				}
			}
		}

		public int NumberOfAxes
		{
			get
			{
				// Zero means not loaded yet, so a unit that reports zero axes is asked again on
				// every read.
				if (_numberOfAxes == 0)
				{
					GetNumberOfAxes();
				}
				return _numberOfAxes;
			}
		}

		/// <summary>
		/// Gets the drive module number which this mechanical unit is connected to
		/// </summary>
		public int DriveModule
		{
			get
			{
				// Units built with the three-argument constructor keep -1 and throw
				// NotImplementedException here.
				if (_driveModule >= 0)
				{
					return _driveModule;
				}
				else
				{
					string msg = Resources.MethodNotImplementedOnController;
					throw new NotImplementedException(msg);
				}
			}

			internal set { _driveModule = value; }
		}

		public string PayLoad
		{
			get
			{
				return MechUnitAdapter.PayLoad;
			}
		}

		public string SerialNumber
		{
			get
			{
				try
				{
					using (RobotSerialNumber robotSerialNumberConfig = new RobotSerialNumber(_motion.Controller))
					{
						string name = Name;
						string high = robotSerialNumberConfig.GetHighPart(name);
						int low = robotSerialNumberConfig.GetLowPart(name);
						// Joins the two parts with a hyphen: a high part "A" and a low part 7 give
						// "A-7". Any exception is traced and an empty string is returned.
						return String.Format("{0}-{1}", high, low);
					}
				}
				catch (Exception e)
				{
					CapiDebug.TraceException(e, "[MechUnit.SerialNumber]");
					return String.Empty;
				}
			}
		}

		public string Task
		{
			get
			{
				return MechUnitAdapter.Task;
			}
		}

		public string Tool
		{
			get
			{
				return MechUnitAdapter.Tool;
			}
		}

		public MechanicalUnitType Type
		{
			get
			{
				// Zero is the not-loaded marker, as for NumberOfAxes; the adapter's raw value is
				// cast to MechanicalUnitType.
				if (_type == 0)
				{
					lock (this)
					{
						if (_type == 0)
						{
							_type = (MechanicalUnitType)MechUnitAdapter.Type;
						}
					}
				}
				return _type;
			}
		}

		public string WorkObject
		{
			get
			{
				return MechUnitAdapter.WorkObject;
			}
		}

		#endregion

		#region Actions

		public void Activate()
		{
			// When called from MotionSystem.UpdateActive, the system's active unit is already this
			// one, so SetActiveMech sees an equal name and leaves the jogging adapter alone.
			_motion.SetActiveMech(this);
			_active = true;
		}

		public RobTarget GetCurrentTarget(CoordinateSystemType coordinateSystem)
		{
			// Expects at least 11 values: three translations, four quaternion parts and four
			// configuration values.
			float[] pos = MechUnitAdapter.GetCartesianValues((int)coordinateSystem);
			RobTarget target = RobTarget.Empty;
			// Translations are scaled by 1000, so 0.25 becomes 250.
			target.Trans.X = pos[0] * 1000;
			target.Trans.Y = pos[1] * 1000;
			target.Trans.Z = pos[2] * 1000;
			target.Rot.Q1 = pos[3];
			target.Rot.Q2 = pos[4];
			target.Rot.Q3 = pos[5];
			target.Rot.Q4 = pos[6];
			// Configuration values are cast to int, which truncates toward zero: 1.9 becomes 1.
			target.Robconf.Cf1 = (int)pos[7];
			target.Robconf.Cf4 = (int)pos[8];
			target.Robconf.Cf6 = (int)pos[9];
			target.Robconf.Cfx = (int)pos[10];
			return target;
		}

		public MechanicalUnitServiceInfo GetServiceInfo()
		{
			// The configuration maps the unit name to a device ID, which selects the device
			// queried for all service figures; the device is disposed after the read.
			string deviceId = _config.GetDeviceId(this.Name, false);
			using (MechUnitDevice mech = new MechUnitDevice(_motion.Controller, deviceId))
			{
				MechanicalUnitServiceInfo serviceInfo = new MechanicalUnitServiceInfo();
				serviceInfo.ServiceInterval = CreateServiceInterval(mech);
				serviceInfo.WarningLevel = CreateWarningLevel(mech);
				serviceInfo.LastStart = CreateLastStart(mech);
				// Elapsed times arrive as whole hours and become TimeSpans of that many hours.
				serviceInfo.ElapsedCalenderTimeSinceLastService = new TimeSpan(mech.GetElapsedCalenderTimeSinceLastService(), 0, 0);
				serviceInfo.ElapsedProductionTime = new TimeSpan(mech.GetElapsedProductionTime(), 0, 0);
				serviceInfo.ElapsedProductionTimeSinceLastService = new TimeSpan(mech.GetElapsedProductionTimeSinceLastService(), 0, 0);
				// Locked after filling, so callers receive a read-only result.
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

		#endregion

		#region Utility
		private void GetNumberOfAxes()
		{
			lock (this)
			{
				if (_numberOfAxes == 0)
				{
					_numberOfAxes = MechUnitAdapter.NoOfAxes;
				}
			}
		}

		private DateTime CreateLastStart(MechUnitDevice mech)
		{
			// Hours counted from 1970-01-01 00:00, so 48 hours gives 1970-01-03; the resulting
			// DateTime has an unspecified kind.
			TimeSpan ts = new TimeSpan(mech.GetLastStart(), 0, 0);
			DateTime start = new DateTime(1970, 01, 01, 0, 0, 0);
			return start + ts;
		}

		private MechanicalUnitServiceInterval CreateServiceInterval(MechUnitDevice mech)
		{
			MechanicalUnitServiceInterval mechSI = new MechanicalUnitServiceInterval();
			{
				// The calendar interval is taken as years and turned into days using the current
				// UI culture's calendar for this year: 2 gives 730 days in a 365-day year and 732
				// in a 366-day year.
				int timeInterval = mech.GetCalenderServiceInterval();
				System.Globalization.Calendar calendar = System.Globalization.CultureInfo.CurrentUICulture.Calendar;
				int days = timeInterval * calendar.GetDaysInYear(DateTime.Now.Year);
				mechSI.CalenderTime = new TimeSpan(days, 0, 0, 0);
				// Production interval is in hours.
				mechSI.ProductionTime = new TimeSpan(mech.GetProductionServiceInterval(), 0, 0);
			}
			return mechSI;
		}

		private MechanicalUnitWarningLevel CreateWarningLevel(MechUnitDevice mech)
		{
			MechanicalUnitWarningLevel mechWL = new MechanicalUnitWarningLevel();
			{
				mechWL.CalenderService = mech.GetCalenderServiceWarningLevel();
				mechWL.GearboxService = mech.GetGearboxServiceWarningLevel();
				mechWL.ProductionService = mech.GetProductionServiceWarningLevel();
			}
			return mechWL;
		}
		#endregion

	}
}
