/*
 * Represents one mechanical unit of a motion system. Live values such as joints, tool and payload
 * are read through a lazily created unit adapter, addressed by the unit name under the motion
 * system's unit URL. Model, serial number and service information come from data-access objects
 * instead, and Model and SerialNumber return an empty string when a lookup fails. Axis count and
 * unit type are cached once a non-default value is read, and activation is delegated to the owning
 * MotionSystem, which keeps jogging pointed at the active unit.
 */
using System;
using System.ComponentModel;

using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

using DRAVEVIO.Robotics.Controllers;

using Adapters = DRAVEVIO.Robotics.Controllers.Adapters;
using DAL = DRAVEVIO.Robotics.Controllers.Internal.DAL;
using Properties = DRAVEVIO.Robotics.Controllers.Properties;

namespace Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	class MechUnit : NamedObject
	{
		public MechUnit(MotionSystem motion, String name, Boolean active) : base(name)
		{
			_active = active;
			// The base URL stops at the mechanical unit collection; the unit's own name is
			// appended only when the adapter is created.
			_mechBaseUrl = Url.Append(motion.Controller.Url, "/MOTIONSYSTEM", "/MECHUNITS", false);
			_motion = motion;
			_config = motion.Controller.Config;
		}

		public MechUnit(MotionSystem motion, String name, Boolean active, Int32 drivemodule) : this(motion, name, active)
		{
			_driveModule = drivemodule;
		}

		public Boolean Active
		{
			get
			{
				return _active;
			}
		}

		/// <summary>
		/// Double-checked locking on the volatile field creates one adapter per instance even when
		/// several threads read this property at once.
		/// </summary>
		public Adapters.MechUnit MechUnitAdapter
		{
			get
			{
				if(_mechUnit == null)
				{
					lock(_lock)
					{
						if(_mechUnit == null)
						{
							_mechUnit = new Adapters.MechUnit(Url.Append(_mechBaseUrl, Name, true));
						}
					}
				}

				return _mechUnit;
			}
		}

		public Boolean IsCalibrated
		{
			get
			{
				return MechUnitAdapter.IsCalibrated;
			}
		}

		public Single[] Joints
		{
			get
			{ 
				return MechUnitAdapter.Joints;
			}
		}

		/// <summary>
		/// Makes two lookups: the unit name gives a robot type, and that robot type is looked up
		/// again to give the model string. An exception in either step is traced and becomes an
		/// empty string.
		/// </summary>
		public String Model
		{
			get
			{
				try
				{
					ControllerInternal controller = _motion.Controller;

					String robotType;

				using(DAL.Robot rbtd = new DAL.Robot(controller))
					{
						robotType = rbtd.GetRobotType(Name);
					}

					String model;

				using(DAL.RobotType rbttpd = new DAL.RobotType(controller))
					{
						model = rbttpd.GetRobotType(robotType);
					}

					return model;
				}
				catch(Exception exception)
				{
					CapiDebug.TraceException(exception, "[MechUnit.Model]");
					return String.Empty;
				}
			}
		}

		/// <summary>
		/// Zero means not yet read; if the adapter itself reports zero axes, every access asks it
		/// again.
		/// </summary>
		public Int32 NumberOfAxes
		{
			get
			{
				if(_numberOfAxes == 0)
				{
					GetNumberOfAxes();
				}
				else { }

				return _numberOfAxes;
			}
		}

		/// <summary>
		/// The field starts at -1, which means the unit was built without a drive module; reading
		/// it then throws NotImplementedException, while any value of zero or more is returned.
		/// </summary>
		public Int32 DriveModule
		{
			get
			{
				if(_driveModule >= 0)
				{
					return _driveModule;
				}
				else
				{
					String message = Properties.Resources.MethodNotImplementedOnController;
					throw new NotImplementedException(message);
				}
			}
			internal set
			{
				_driveModule = value;
			}
		}

		public String PayLoad
		{
			get
			{
				return MechUnitAdapter.PayLoad;
			}
		}

		/// <summary>
		/// Joins the two serial number parts as high-low, so high part "A" and low part 42 give
		/// "A-42"; failures are traced and give an empty string.
		/// </summary>
		public String SerialNumber
		{
			get
			{
				try
				{
					using(DAL.RobotSerialNumber snod = new DAL.RobotSerialNumber(_motion.Controller))
					{
						String name = Name;
						String high = snod.GetHighPart(name);
						Int32 low = snod.GetLowPart(name);

						return String.Format("{0}-{1}", high, low);
					}
				}
				catch(Exception exception)
				{
					CapiDebug.TraceException(exception, "[MechUnit.SerialNumber]");
					return String.Empty;
				}
			}
		}

		public String Task
		{
			get
			{
				return MechUnitAdapter.Task;
			}
		}

		public String Tool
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
				// The default enum value also marks not-yet-loaded, so a unit whose adapter
				// reports that value is queried again on each access.
				if(_type == default(MechanicalUnitType))
				{
					lock(_lock)
					{
						if(_type == default(MechanicalUnitType))
						{
							_type = (MechanicalUnitType)MechUnitAdapter.Type;
						}
					}
				}

				return _type;
			}
		}

		public String WorkObject
		{
			get
			{
				return MechUnitAdapter.WorkObject;
			}
		}

		/// <summary>
		/// Tells the motion system first, which switches jogging only if this unit's name differs
		/// from the current active one, then marks this instance active.
		/// </summary>
		public void Activate()
		{
			_motion.SetActiveMech(this);
			_active = true;
		}

		/// <summary>
		/// Expects at least 11 values. Indices 0 to 2 are translation scaled by 1000 (0.25 becomes
		/// 250), 3 to 6 the quaternion, and 7 to 10 the configuration, truncated toward zero by the
		/// Int32 cast.
		/// </summary>
		public RobTarget GetCurrentTarget(CoordinateSystemType coordinateSystem)
		{
			Single[] values = MechUnitAdapter.GetCartesianValues((Int32)coordinateSystem);

			RobTarget target = RobTarget.Empty;

			target.Trans.X = values[0] * 1000;
			target.Trans.Y = values[1] * 1000;
			target.Trans.Z = values[2] * 1000;

			target.Rot.Q1 = values[3];
			target.Rot.Q2 = values[4];
			target.Rot.Q3 = values[5];
			target.Rot.Q4 = values[6];

			target.Robconf.Cf1 = (Int32)values[7];
			target.Robconf.Cf4 = (Int32)values[8];
			target.Robconf.Cf6 = (Int32)values[9];
			target.Robconf.Cfx = (Int32)values[10];

			return target;
		}

		/// <summary>
		/// The device id comes from the configuration by unit name. Hour counts from the device
		/// become TimeSpans, and SetReadOnly freezes the result before it is returned.
		/// </summary>
		public MechanicalUnitServiceInfo GetServiceInfo()
		{
			String id = _config.GetDeviceId(Name, false);

			using(DRAVEVIO.Robotics.Controllers.Internal.DAL.MechUnitDevice mechanism = new DRAVEVIO.Robotics.Controllers.Internal.DAL.MechUnitDevice(_motion.Controller, id))
			{
				MechanicalUnitServiceInfo info = new MechanicalUnitServiceInfo();

				info.ServiceInterval = CreateServiceInterval(mechanism);
				info.WarningLevel = CreateWarningLevel(mechanism);
				info.LastStart = CreateLastStart(mechanism);
				info.ElapsedCalenderTimeSinceLastService = new TimeSpan(mechanism.GetElapsedCalenderTimeSinceLastService(), 0, 0);
				info.ElapsedProductionTime = new TimeSpan(mechanism.GetElapsedProductionTime(), 0, 0);
				info.ElapsedProductionTimeSinceLastService = new TimeSpan(mechanism.GetElapsedProductionTimeSinceLastService(), 0, 0);
				info.SetReadOnly();

				return info;
			}
		}

		internal void FineCalibrate(Int32 axis)
		{
			MechUnitAdapter.FineCalibrate(axis);
		}

		internal void SetRevolutionCounter(Int32 axis)
		{
			MechUnitAdapter.SetRevolutionCounter(axis);
		}

		internal MechanicalUnitStatus GetMechanicalUnitStatus()
		{
			return MechUnitAdapter.GetMechanicalUnitStatus();
		}

		internal MechanicalUnitStatus GetSingleAxisStatus(Int32 axis)
		{
			return MechUnitAdapter.GetSingleAxisStatus(axis);
		}

		private void GetNumberOfAxes()
		{
			lock(_lock)
			{
				if(_numberOfAxes == 0)
				{
					_numberOfAxes = MechUnitAdapter.NoOfAxes;
				}
				else { }
			}
		}

		private DateTime CreateLastStart(DAL.MechUnitDevice mech)
		{
			// Last start is stored as hours since 1970-01-01, so 48 hours gives 1970-01-03 00:00.
			TimeSpan hoursSince70 = new TimeSpan(mech.GetLastStart(), 0, 0);
			DateTime baseDate = new DateTime(1970, 1, 1, 0, 0, 0);

			return baseDate + hoursSince70;
		}

		private MechanicalUnitServiceInterval CreateServiceInterval(DAL.MechUnitDevice mech)
		{
			MechanicalUnitServiceInterval interval = new MechanicalUnitServiceInterval();

			Int32 years = mech.GetCalenderServiceInterval();

			System.Globalization.Calendar calendar	= System.Globalization.CultureInfo.CurrentUICulture.Calendar;
			// Years become days using the length of the current year in the UI culture's calendar,
			// so 2 years in a 366-day year give 732 days.
			Int32 calenderDays = years * calendar.GetDaysInYear(System.DateTime.Now.Year);

			interval.CalenderTime = new TimeSpan(calenderDays, 0, 0, 0);
			interval.ProductionTime = new TimeSpan(mech.GetProductionServiceInterval(), 0, 0);

			return interval;
		}

		private MechanicalUnitWarningLevel CreateWarningLevel(DAL.MechUnitDevice mech)
		{
			MechanicalUnitWarningLevel level = new MechanicalUnitWarningLevel();

			level.CalenderService = mech.GetCalenderServiceWarningLevel();
			level.GearboxService = mech.GetGearboxServiceWarningLevel();
			level.ProductionService = mech.GetProductionServiceWarningLevel();

			return level;
		}

		private Boolean _active;
		private Configuration _config;
		private Url _mechBaseUrl;
		private MotionSystem _motion;
		private volatile Adapters.MechUnit _mechUnit;
		private Int32 _numberOfAxes = 0;
		private volatile MechanicalUnitType _type;
		private readonly Object _lock = new Object();
		private Int32 _driveModule = -1;
	}
}
