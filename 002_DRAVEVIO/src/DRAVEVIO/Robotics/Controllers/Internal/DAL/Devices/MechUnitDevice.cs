/*
 * Reads service-information counters of one mechanical unit from the controller devices domain as
 * 32-bit integers. Each public static array pairs two keys for one counter: element 0 is the
 * numeric key used on controllers older than 5.10, and element 1 is a name prefix used from 5.10
 * on. The constructor maps the unit id to a short suffix. Every getter repeats the same version
 * test to choose between the numeric instance and attribute keys and the prefix-plus-unit and
 * prefix-plus-suffix names. The chosen pair goes to the inherited GetInt32Value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL.Devices
{
    class MechUnitDevice : DevicesDataAccessObject
    {
        /// <summary>
        /// SisData supplies the instance: "40" for older controllers, or "SIS_DATA_" joined with
        /// the unit id, such as "SIS_DATA_ROB1", from 5.10 on.
        /// </summary>
        public static readonly string[] SisData =
                    new string[]  {"40",
                                   "SIS_DATA_" };

        public static readonly string[] CalenderServiceInterval =
                    new string[]  {"10021",
                                   "PROPERTY_CALTIME_SERVICE_INT_" };

        public static readonly string[] CalenderServiceWarningLevel =
                    new string[]  {"10023",
                                   "PROPERTY_CALTIME_W_LEVEL_" };

        public static readonly string[] ElapsedCalenderTimeSinceLastService =
                    new string[]  {"10026",
                                   "PROPERTY_ELAPSED_TIME_" };

        public static readonly string[] ElapsedProductionTime =
                    new string[]  {"10027",
                                   "PROPERTY_PRODTIME_" };

        public static readonly string[] ElapsedProductionTimeSinceLastService =
                    new string[]  {"10028",
                                   "PROPERTY_PRODTIME_COUNT_" };

        public static readonly string[] GearboxServiceWarningLevel =
                    new string[]   {"10024",
                                    "PROPERTY_GEAR_W_LEVEL_" };

        public static readonly string[] LastStart =
                    new string[]  {"10025",
                                   "PROPERTY_RESTART_TIME_" };

        public static readonly string[] ProductionServiceInterval =
                    new string[]  {"10022",
                                   "PROPERTY_PRODTIME_SERVICE_INT_" };

        public static readonly string[] ProductionWarningLevel =
                    new string[]  {"10031",
                                   "PROPERTY_PRODTIME_W_LEVEL_" };
        Controller _controller;
        string _mechanicalUnit;
        /// <summary>
        /// Set only by the constructor's switch; it stays null when the constructor returns early
        /// for a 5.x controller below 5.10, and in that case the getters never read it.
        /// </summary>
        string _propPostFix;

        /// <summary>
        /// The base call builds the device url with the mechanical-unit path and then "/" plus the
        /// id, so the id is part of the url for every version.
        /// </summary>
        public MechUnitDevice(Controller controller, string id)
            : base( controller, true, "/" + id )
        {
           _mechanicalUnit = id;
           _controller = controller;

           // Only 5.0 to 5.9 skip the suffix mapping; any other version, including majors below 5,
           // goes through the switch and so must use a known id.
           if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor < 10) return;
           // Ids are matched case-sensitively: ROB1 to ROB4 become R1 to R4, and SINGLE1 to
           // SINGLE8 become S1 to S8.
           switch (_mechanicalUnit)
            {
                case "ROB1":
                    _propPostFix = "R1";
                    break;
                case "ROB2":
                    _propPostFix = "R2";
                    break;
                case "ROB3":
                    _propPostFix = "R3";
                    break;
                case "ROB4":
                    _propPostFix = "R4";
                    break;
                case "SINGLE1":
                    _propPostFix = "S1";
                    break;
                case "SINGLE2":
                    _propPostFix = "S2";
                    break;
                case "SINGLE3":
                    _propPostFix = "S3";
                    break;
                case "SINGLE4":
                    _propPostFix = "S4";
                    break;
                case "SINGLE5":
                    _propPostFix = "S5";
                    break;
                case "SINGLE6":
                    _propPostFix = "S6";
                    break;
                case "SINGLE7":
                    _propPostFix = "S7";
                    break;
                case "SINGLE8":
                    _propPostFix = "S8";
                    break;
                default:
                    // Any other id, including null, ends construction here, so an unsupported unit
                    // never yields an instance.
                    throw new ArgumentOutOfRangeException();
            }
           
        }

        /// <summary>
        /// Example for unit ROB2 on a 6.x controller: the instance is "SIS_DATA_ROB2" and the
        /// attribute is "PROPERTY_CALTIME_SERVICE_INT_R2". On a 5.9 controller both unit and suffix
        /// are ignored and the pair is "40", "10021".
        /// </summary>
        public int GetCalenderServiceInterval()
        {
            // && binds tighter than ||, so the test reads (major 5 and minor at least 10) or major
            // above 5.
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, CalenderServiceInterval[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], CalenderServiceInterval[0]);
            }
        }

        public int GetCalenderServiceWarningLevel()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return  GetInt32Value(SisData[1] + _mechanicalUnit, CalenderServiceWarningLevel[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], CalenderServiceWarningLevel[0]);
            }
        }

        /// <summary>
        /// Same shape as GetCalenderServiceInterval but with the GearboxServiceWarningLevel keys;
        /// only the key pair differs between these getters.
        /// </summary>
        public int GetGearboxServiceWarningLevel()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, GearboxServiceWarningLevel[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], GearboxServiceWarningLevel[0]);
            }
        }

        public int GetElapsedCalenderTimeSinceLastService()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, ElapsedCalenderTimeSinceLastService[1] + _propPostFix);
            }
            else
            {
                return  GetInt32Value(SisData[0], ElapsedCalenderTimeSinceLastService[0]);
            }
           
        }

        public int GetElapsedProductionTime()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
               return  GetInt32Value(SisData[1] + _mechanicalUnit, ElapsedProductionTime[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], ElapsedProductionTime[0]);
            }
        }

        /// <summary>
        /// Uses the PROPERTY_PRODTIME_COUNT_ prefix, which differs from GetElapsedProductionTime's
        /// PROPERTY_PRODTIME_ only by its ending, so swapping the arrays would read the other
        /// counter.
        /// </summary>
        public int GetElapsedProductionTimeSinceLastService()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, ElapsedProductionTimeSinceLastService[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], ElapsedProductionTimeSinceLastService[0]);
            }
        }

        public int GetLastStart()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, LastStart[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], LastStart[0]);
            }
        }

        public int GetProductionServiceInterval()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, ProductionServiceInterval[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], ProductionServiceInterval[0]);
            }
        }

        /// <summary>
        /// Reads the ProductionWarningLevel pair; the method name and the array name differ but
        /// address the same counter.
        /// </summary>
        public int GetProductionServiceWarningLevel()
        {
            if (_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9 || _controller.Info.Version.Major > 5)
            {
                return GetInt32Value(SisData[1] + _mechanicalUnit, ProductionWarningLevel[1] + _propPostFix);
            }
            else
            {
                return GetInt32Value(SisData[0], ProductionWarningLevel[0]);
            }
        }
    }
}
