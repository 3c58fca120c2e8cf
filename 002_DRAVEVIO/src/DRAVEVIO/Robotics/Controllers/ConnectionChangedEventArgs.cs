namespace DRAVEVIO.Robotics.Controllers {
	/// <summary>Provides event data for events related to controller connection changes.</summary>
	public class ConnectionChangedEventArgs : ControllerEventArgs {
        /// <summary>holds connectivity state.</summary>
        private bool _connected;
		/// <summary>Initializes a new instance of this class.</summary>
		public ConnectionChangedEventArgs() {}
        /// <summary>Private internal constructor.</summary>
		internal ConnectionChangedEventArgs( bool connected ) { _connected = connected; }
        /// <summary>Returns the controller connectivity state.</summary>
        public bool Connected { get { return _connected; } }
    }
    /// <summary>
    /// Indicates the connection mode used when connecting to a controller.
    /// </summary>
    public class ConnectionType {
        /// <summary>
        /// Undefined connection type.
        /// </summary>
        internal static readonly ConnectionType Undefined = new ConnectionType( "Undefined" );
        /// <summary>
        /// RobotStudio connection type.
        /// </summary>
        public static readonly ConnectionType RobotStudio = new ConnectionType( "RobotStudio" );
        /// <summary>
        /// Standalone connection type.
        /// </summary>
        public static readonly ConnectionType Standalone = new ConnectionType( "Standalone" );

        /// <summary>Private constructor</summary>
        private ConnectionType( string name ) { }
    }
}
