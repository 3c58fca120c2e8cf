namespace DRAVEVIO.Robotics.Controllers
{
    using System;

    /// <summary>
    /// Defines an attribute or access level on the controller.
    /// This for instance may be grants for RAPID programs.
    /// </summary>
    public struct Grant
    {
        /// <summary>
        ///> UAS_SYSTEM_ADMINISTRATION - Grants access to modify the numbers of UAS users.
        /// </summary>
        public static Grant AdministrateSystem = new Grant("UAS_SYSTEM_ADMINISTRATION");
    
        /// <summary>
        /// Grants access to all UAS functionality.
        /// </summary>
        public static Grant AuthenticationSystemAdministration = new Grant("UAS_UAS_ADMINISTRATION");

        ///<summary>
        /// Grants access to create a backup.
        /// </summary>
        public static Grant BackupController = new Grant("UAS_BACKUP");
    
        ///<summary>
        /// Grants acces to calibrate a robot.
        /// </summary>
        public static Grant CalibrateRobot = new Grant("UAS_CALIBRATE");

        ///<summary>
        /// Grants access to clear the event log.
        /// </summary>
        public static Grant ClearEventLog = new Grant("UAS_EVENTLOG_CLEAR");

        ///<summary>
        /// Grants access to debug RAPID programs.
        /// </summary>
        public static Grant DebugRapid = new Grant("UAS_RAPID_DEBUG");

        ///<summary>
        /// Grants acces to decrease the production speed.
        /// </summary>
        public static Grant DecreaseProductionSpeed = new Grant("UAS_SPEED_DECREASE");

        ///<summary>
        /// Grants access to edit RAPID modules.
        /// </summary>
        public static Grant EditRapidModule = new Grant("UAS_RAPID_EDIT");

        ///<summary>
        /// Grants acces to execute RAPID programs.
        /// </summary>
        public static Grant ExecuteRapid = new Grant("UAS_RAPID_EXECUTE");

        ///<summary>
        /// Grants full access.
        /// </summary>
        public static Grant FullAccess = new Grant("UAS_FULL_ACCESS");
    
        /// <summary>
        /// Grants access to hot edit RAPID programs.
        /// </summary>
        [Obsolete("This grant is included in the ModifyRapidPosition grant", true)]
        public static Grant HotEditRapid = new Grant("UAS_RAPID_HOTEDIT");

        /// <summary>
        /// Grants access to modify Rapid positions.
        /// </summary>
        public static Grant ModifyRapidPosition = new Grant("UAS_RAPID_MODPOS");

        /// <summary>
        /// Grants access to change the value of RAPID data.
        /// </summary>
        public static Grant ModifyRapidDataValue = new Grant("UAS_RAPID_CURRVALUE");
        
        /// <summary>
        /// Grants access to modify RAPID programs.
        /// </summary>
        [Obsolete("This grant is renamed to LoadRapidProgram", true)]
        public static Grant ModifyRapidProgram = new Grant("UAS_RAPID_MODIFYPROGRAM");
        
        /// <summary>
        /// Grants access to change I/O signals.
        /// </summary>
        public static Grant WriteIO = new Grant("UAS_IO_WRITE");

        /// <summary>
        /// Grants access to read files from FTP.
        /// </summary>
        public static Grant ReadFtp = new Grant("UAS_FTP_READ");

        /// <summary>
        /// Grants access to make a remote warmstart.
        /// </summary>
        public static Grant RemoteWarmStart = new Grant("UAS_REMOTE_WARMSTART");

        /// <summary>
        /// Grants access to restore a backup to the controller.
        /// </summary>
        public static Grant RestoreController = new Grant("UAS_RESTORE");
    
        /// <summary>
        /// Grants access to write configurations.
        /// </summary>
        public static Grant WriteConfiguration = new Grant("UAS_CFG_WRITE");

        /// <summary>
        /// Grants access to change controller properties.
        /// </summary>
        public static Grant WriteControllerProperty = new Grant("UAS_CONTROLLER_PROPERTIES_WRITE");

        /// <summary>
        /// Grants access to write files to FTP.
        /// </summary>
        public static Grant WriteFtp = new Grant("UAS_FTP_WRITE");

        /// <summary>
        /// Grants access to load RAPID programs.
        /// </summary>
        public static Grant LoadRapidProgram = new Grant("UAS_RAPID_LOADPROGRAM");

		/// <summary>
        /// Grants write access to safety controller configuration.
        /// </summary>
        public static Grant SafetyControllerConfiguration = new Grant("UAS_SAFETY_CONFIG");

		/// <summary>
        /// Grants access to remote login
        /// </summary>
        public static Grant RemoteLogin = new Grant("UAS_REMOTE_LOGIN");

        private string _name;
        private string _value;

        /// <summary>
        /// Initializes an instance of the Grant struct with a specified grant and value.
        /// </summary>
        /// <param name="name">The name of the grant</param>
        /// <param name="value">The value of the grant</param>
        public Grant(string name, string value)
        {
            // Equality depends on both name and value. A Grant built with the name alone has an
            // empty value and does not equal one with the same name and a non-empty value.
            _name = name;
            _value = value;
        }

        /// <summary>
        /// Initializes an instance of the Grant struct with a specified grant.
        /// The value is an empty string.
        /// </summary>
        /// <param name="name">The name of the grant</param>
        public Grant(string name) : this(name, string.Empty) { }

        /// <summary>
        /// Gets the name of the grant.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Gets the grant value.
        /// </summary>
        public string Value { get { return _value; } }

        /// <summary>
        /// Compares the grant with another grant.
        /// </summary>
        /// <param name="g">The grant that is compared with this</param>
        /// <returns>A value indicate equallity</returns>
        public bool Equals(Grant g)
        {
            return (_name == g._name && _value == g._value);
        }

        /// <summary>
        /// Compares the grant with an object.
        /// </summary>
        /// <param name="obj">The grant object that is compared with this</param>
        /// <returns>A value indicate equality</returns>
        public override bool Equals(object obj)
        {
            // Non-Grant objects and null give false.
            return obj is Grant && Equals((Grant)obj);
        }

        /// <summary>
        /// Gets a hash code of the grant.
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            // The hash uses only the name, which stays consistent with Equals because equal grants
            // share it. Default(Grant) has a null name and throws here.
            return _name.GetHashCode();
        }

        /// <summary>
        /// Compares two grants.
        /// </summary>
        /// <param name="g1">The first grant to compare</param>
        /// <param name="g2">The second grant to compare</param>
        /// <returns>A value indicate equallity</returns>
        public static bool operator ==(Grant g1, Grant g2)
        {
            return g1.Equals(g2);
        }

        /// <summary>
        /// Compares two grants.
        /// </summary>
        /// <param name="g1">The first grant to compare</param>
        /// <param name="g2">The second grant to compare</param>
        /// <returns>A value indicate not equal</returns>
        public static bool operator !=(Grant g1, Grant g2)
        {
            return !g1.Equals(g2);
        }
    }
}
