using System;


namespace Internal.DAL
{
    /// <summary>
    /// Service and running-time data for one mechanical unit, read from the layout that matches the
    /// controller version.
    /// </summary>
    internal class MechUnitDevice : DevicesDataAccessObject
    {
        private string _mechanicalUnit;
        private ControllerInternal _controller;
        private string _propPostFix;

        /// <summary>
        /// Each array holds the older-version key at index 0 and the newer-version key prefix at
        /// index 1.
        /// </summary>
        public static readonly string[] SisData = new string[] { "40", "SIS_DATA_" };

        public static readonly string[] CalenderServiceInterval = new string[] { "10021", "PROPERTY_CALTIME_SERVICE_INT_" };
        public static readonly string[] CalenderServiceWarningLevel = new string[] { "10023", "PROPERTY_CALTIME_W_LEVEL_" };
        public static readonly string[] ElapsedCalenderTimeSinceLastService = new string[] { "10026", "PROPERTY_ELAPSED_TIME_" };
        public static readonly string[] ElapsedProductionTime = new string[] { "10027", "PROPERTY_PRODTIME_" };
        public static readonly string[] ElapsedProductionTimeSinceLastService = new string[] { "10028", "PROPERTY_PRODTIME_COUNT_" };
        public static readonly string[] GearboxServiceWarningLevel = new string[] { "10024", "PROPERTY_GEAR_W_LEVEL_" };
        public static readonly string[] LastStart = new string[] { "10025", "PROPERTY_RESTART_TIME_" };
        public static readonly string[] ProductionServiceInterval = new string[] { "10022", "PROPERTY_PRODTIME_SERVICE_INT_" };
        public static readonly string[] ProductionWarningLevel = new string[] { "10031", "PROPERTY_PRODTIME_W_LEVEL_" };

        /// <summary>
        /// The unit id is passed as the last URL part, so the device URL ends in the unit name.
        /// </summary>
        public MechUnitDevice(ControllerInternal controller, string id) : base(controller,true, "/"+id)
        {
            _mechanicalUnit = id;
            _controller = controller;

            // controller version earlier than (major == 5 && minor < 10) only support one
            // mechinical unit per controller. 
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor < 10))
            {
                return;
            }

            // The postfix is appended to each newer-version property name, for example
            // PROPERTY_CALTIME_SERVICE_INT_ plus R1 for ROB1.
            switch (_mechanicalUnit)
            {
                case("ROB1"):
                    _propPostFix = "R1";
                    break;
                case ("ROB2"):
                    _propPostFix = "R2";
                    break;
                case ("ROB3"):
                    _propPostFix = "R3";
                    break;
                case ("ROB4"):
                    _propPostFix = "R4";
                    break;
                case ("SINGLE1"):
                    _propPostFix = "S1";
                    break;
                case ("SINGLE2"):
                    _propPostFix = "S2";
                    break;
                case ("SINGLE3"):
                    _propPostFix = "S3";
                    break;
                case ("SINGLE4"):
                    _propPostFix = "S4";
                    break;
                case ("SINGLE5"):
                    _propPostFix = "S5";
                    break;
                case ("SINGLE6"):
                    _propPostFix = "S6";
                    break;
                case ("SINGLE7"):
                    _propPostFix = "S7";
                    break;
                case ("SINGLE8"):
                    _propPostFix = "S8";
                    break;
                default:
                    // Any other unit name is rejected on newer controllers, so only ROB1 to ROB4
                    // and SINGLE1 to SINGLE8 can be constructed there.
                    throw new ArgumentOutOfRangeException();
            }
            
        }

        /// <summary>
        /// Every getter below follows one pattern: on 5.10 or later it reads instance SIS_DATA_
        /// plus unit name and the key with unit postfix; otherwise the fixed numeric instance and
        /// key.
        /// </summary>
        public int GetCalenderServiceInterval()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.

            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // For ROB1 this reads instance SIS_DATA_ROB1, attribute
                // PROPERTY_CALTIME_SERVICE_INT_R1.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.CalenderServiceInterval[1] + _propPostFix);
            }

            // Older controllers keep one set of values, so the numeric keys carry no unit part.
            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.CalenderServiceInterval[0]);
        }

        public int GetCalenderServiceWarningLevel()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split as the calendar interval; a non-integer value makes
                // GetInt32Value throw.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.CalenderServiceWarningLevel[1] + _propPostFix);
            }

            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.CalenderServiceWarningLevel[0]);
        }

        public int GetGearboxServiceWarningLevel()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.GearboxServiceWarningLevel[1] + _propPostFix);
            }

            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.GearboxServiceWarningLevel[0]);
        }

        public int GetElapsedCalenderTimeSinceLastService()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.ElapsedCalenderTimeSinceLastService[1] + _propPostFix);
            }

            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.ElapsedCalenderTimeSinceLastService[0]);
        }

        public int GetElapsedProductionTime()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.ElapsedProductionTime[1] + _propPostFix);
            }

            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.ElapsedProductionTime[0]);
        }

        public int GetElapsedProductionTimeSinceLastService()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(MechUnitDevice.SisData[1] + _mechanicalUnit, MechUnitDevice.ElapsedProductionTimeSinceLastService[1] + _propPostFix);
            }

            return GetInt32Value(MechUnitDevice.SisData[0], MechUnitDevice.ElapsedProductionTimeSinceLastService[0]);
        }

        public int GetLastStart()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(SisData[1] + _mechanicalUnit, LastStart[1] + _propPostFix);
            }

            return GetInt32Value(SisData[0], LastStart[0]);
        }

        public int GetProductionServiceInterval()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // Same version split; the newer key gets the unit postfix.
                return GetInt32Value(SisData[1] + _mechanicalUnit, ProductionServiceInterval[1] + _propPostFix);
            }

            return GetInt32Value(SisData[0], ProductionServiceInterval[0]);
        }

        public int GetProductionServiceWarningLevel()
        {
            /// (major == 5 && minor > 9) has controllers with true multimove support. 
            /// So it requires to read the properties for the mechanical unit.
            /// Controllers earlier than (major == 5 && minor > 9) does not have booth SIS_DATA_ and proper naming with unit 
            /// postfixfix.
            if ((_controller.Info.Version.Major == 5 && _controller.Info.Version.Minor > 9) || (_controller.Info.Version.Major > 5))
            {
                // The constant is named ProductionWarningLevel, but this method is
                // GetProductionServiceWarningLevel.
                return GetInt32Value(SisData[1] + _mechanicalUnit, ProductionWarningLevel[1] + _propPostFix);
            }

            return GetInt32Value(SisData[0], ProductionWarningLevel[0]);
        }
    }
}
