/*
 * Reads service-information counters for one mechanical unit from the controller's device tree,
 * choosing the lookup keys by controller version. Each key array pairs a numeric ID at index 0,
 * used on 5.9 and lower, with a name prefix at index 1, used on 5.10 and later. The constructor
 * stores the unit id and, on newer controllers, a short postfix derived from it. Every getter then
 * either joins SisData[1] with the unit id and the property prefix with that postfix, or reads the
 * fixed IDs at index 0 directly.
 */
using System;
using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
using Type = System.Type;

namespace DRAVEVIO.Robotics.Controllers.Internal.DAL
{
    internal class MechUnitDevice : DevicesDataAccessObject
    {
        /// <summary>
        /// Instance key. Index 0 is read as it is on old controllers. On newer ones, index 1 gets
        /// the unit id appended: "SIS_DATA_" plus "ROB1" gives "SIS_DATA_ROB1".
        /// </summary>
        public static readonly string[] SisData = 
        { 
            "40",  
            "SIS_DATA_"
        };

        /// <summary>
        /// Property key pair. On newer controllers index 1 gets the postfix appended, so for ROB1
        /// the name read is PROPERTY_CALTIME_SERVICE_INT_R1.
        /// </summary>
        public static readonly string[] CalenderServiceInterval = 
        { 
            "10021", 
            "PROPERTY_CALTIME_SERVICE_INT_"
        };

        public static readonly string[] CalenderServiceWarningLevel =
        {
            "10023",
            "PROPERTY_CALTIME_W_LEVEL_"
        };
        public static readonly string[] ElapsedCalenderTimeSinceLastService =
        {
            "10026",
            "PROPERTY_ELAPSED_TIME_"
        };
        public static readonly string[] ElapsedProductionTime =
        {
            "10027",
            "PROPERTY_PRODTIME_"
        };

        public static readonly string[] ElapsedProductionTimeSinceLastService =
        {
            "10028",
            "PROPERTY_PRODTIME_COUNT_"
        };

        public static readonly string[] GearboxServiceWarningLevel =
        {
            "10024",
            "PROPERTY_GEAR_W_LEVEL_"
        };

        public static readonly string[] LastStart =
        {
            "10025",
            "PROPERTY_RESTART_TIME_"
        };

        public static readonly string[] ProductionServiceInterval =
        {
            "10022",
            "PROPERTY_PRODTIME_SERVICE_INT_"
        };

        public static readonly string[] ProductionWarningLevel =
        {
            "10031",
            "PROPERTY_PRODTIME_W_LEVEL_"
        };

        /// <summary>
        /// Kept so that every getter can repeat the version check on each call.
        /// </summary>
        ControllerInternal _controller;
        string _mechanicalUnit;
        /// <summary>
        /// Stays null when the constructor returns early for 5.0 to 5.9. In that case the getters
        /// take only the fixed-ID branch, so the null value is never appended.
        /// </summary>
        string _propPostFix;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controller">The controller from where info should be read.</param>
        public MechUnitDevice(ControllerInternal controller, string id) :
            base(controller, true, new[] { "/" + id })
        {
            _mechanicalUnit = id; _controller = controller;

            // The early return applies only to major version 5 with a minor version below 10. For
            // any other version the switch runs, and an id not listed there throws
            // ArgumentOutOfRangeException. This includes major versions below 5, whose getters
            // still use the fixed IDs.
            if (_controller.Info.Version.Major == 5 &&
                _controller.Info.Version.Minor < 10)
                return; // no postfix to property string for v 5.9 and lower 

            // Maps ROB1 to ROB4 onto R1 to R4, and SINGLE1 to SINGLE8 onto S1 to S8. The match is
            // exact and case-sensitive.
            switch (_mechanicalUnit)
            {
                case "ROB1": _propPostFix = "R1"; break;
                case "ROB2": _propPostFix = "R2"; break;
                case "ROB3": _propPostFix = "R3"; break;
                case "ROB4": _propPostFix = "R4"; break;
                case "SINGLE1": _propPostFix = "S1"; break;
                case "SINGLE2": _propPostFix = "S2"; break;
                case "SINGLE3": _propPostFix = "S3"; break;
                case "SINGLE4": _propPostFix = "S4"; break;
                case "SINGLE5": _propPostFix = "S5"; break;
                case "SINGLE6": _propPostFix = "S6"; break;
                case "SINGLE7": _propPostFix = "S7"; break;
                case "SINGLE8": _propPostFix = "S8"; break;
                default: throw new ArgumentOutOfRangeException(); 
            }//end switch
        }

        public int GetCalenderServiceInterval()
        {
            // && binds tighter than ||, so this is true for 5.10 and above within major 5, and for
            // any major version above 5. Versions such as 5.9 or 4.x fall to the else branch.
            // Example for ROB2 on 6.0: instance SIS_DATA_ROB2, property
            // PROPERTY_CALTIME_SERVICE_INT_R2. On 5.9: instance "40", property "10021".
            if (_controller.Info.Version.Major == 5 &&
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    CalenderServiceInterval[1] + _propPostFix);
            else
                return GetInt32Value(SisData[0], 
                    CalenderServiceInterval[0]);
        }

        public int GetCalenderServiceWarningLevel()
        {
            if (_controller.Info.Version.Major == 5 &&
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    CalenderServiceWarningLevel[1] + _propPostFix);
            else
                return GetInt32Value(SisData[0], 
                    CalenderServiceWarningLevel[0]);
        }

        public int GetGearboxServiceWarningLevel()
        {
            // Uses the same version choice and key joining as GetCalenderServiceInterval, with the
            // gearbox warning-level pair.
            if (_controller.Info.Version.Major == 5 && 
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    GearboxServiceWarningLevel[1] + _propPostFix);
            else 
                return GetInt32Value(SisData[0], 
                    GearboxServiceWarningLevel[0]);
        }

        public int GetElapsedCalenderTimeSinceLastService()
        {
            if (_controller.Info.Version.Major == 5 && 
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    ElapsedCalenderTimeSinceLastService[1] + _propPostFix);
            else 
                return GetInt32Value(SisData[0], 
                    ElapsedCalenderTimeSinceLastService[0]);
        }

        public int GetElapsedProductionTime()
        {
            // Uses the same pattern as the other getters. For ROB1 on a newer controller, the
            // property is PROPERTY_PRODTIME_R1.
            if (_controller.Info.Version.Major == 5 &&
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    ElapsedProductionTime[1] + _propPostFix);
            else
                return GetInt32Value(SisData[0], 
                    ElapsedProductionTime[0]);
        }

        public int GetElapsedProductionTimeSinceLastService()
        {
            if (_controller.Info.Version.Major == 5 && 
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    ElapsedProductionTimeSinceLastService[1] + _propPostFix);
            else
                return GetInt32Value(SisData[0], 
                    ElapsedProductionTimeSinceLastService[0]);
        }

        public int GetLastStart()
        {
            if (_controller.Info.Version.Major == 5 && 
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    LastStart[1] + _propPostFix);
            else
                return GetInt32Value(SisData[0], 
                    LastStart[0]);
        }

        public int GetProductionServiceInterval()
        {
            if (_controller.Info.Version.Major == 5 && 
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    ProductionServiceInterval[1] + _propPostFix);
            else 
                return GetInt32Value(SisData[0], 
                    ProductionServiceInterval[0]);
        }

        public int GetProductionServiceWarningLevel()
        {
            // Reads the ProductionWarningLevel key pair, with the same version choice as the other
            // getters.
            if (_controller.Info.Version.Major == 5 &&
                _controller.Info.Version.Minor > 9 ||
                _controller.Info.Version.Major > 5)
                return GetInt32Value(SisData[1] + _mechanicalUnit, 
                    ProductionWarningLevel[1] + _propPostFix);
            else 
                return GetInt32Value(SisData[0], 
                    ProductionWarningLevel[0]);
        }
    }//endclass
}//end namespace
