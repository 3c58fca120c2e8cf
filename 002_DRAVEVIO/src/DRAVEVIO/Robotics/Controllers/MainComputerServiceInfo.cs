namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Threading;

    /// <summary>
    /// Holds data about the service entries on a controller about the main computer slot.
    /// </summary>
    [System.Serializable]
    public class MainComputerServiceInfo : ServiceInfo
    {
        static MainComputerServiceInfo _empty;

        /// <summary>
        /// Every setter calls DemandWriteAccess, so after SetReadOnly any assignment is rejected.
        /// </summary>
        string _boardType;
        string _cpuInfo;
        int _ram;
        float _temp;

        /// <summary>
        /// Creates an instance of MainComputerServiceInfo.
        /// </summary>
        public MainComputerServiceInfo() { }

        /// <summary>
        /// Gets or sets type of board with information about the main computer.
        /// </summary>
        public string BoardType
        {
            get { return _boardType; }
            set { DemandWriteAccess(); _boardType = value; }
        }

        /// <summary>
        /// Gets or sets type of CPU with information about the main computer.
        /// </summary>
        public string CpuInfo
        {
            get { return _cpuInfo; }
            set { DemandWriteAccess(); _cpuInfo = value; }
        }

        /// <summary>
        /// Gets an empty MainComputerServiceInfo instance.
        /// </summary>
        /// <remarks>This instance gets read only</remarks>
        public static MainComputerServiceInfo Empty
        {
            get
            {
                // This is a lazy singleton without a lock. Racing threads may each build an
                // instance, but CompareExchange publishes only the first, so every caller gets the
                // same object.
                if (_empty == null)
                {
                    MainComputerServiceInfo empty = new MainComputerServiceInfo();

                    empty.BoardType = string.Empty;
                    empty.CpuInfo = string.Empty;
                    // The fields are set before SetReadOnly, because the setters are refused
                    // afterwards.
                    empty.SetReadOnly();

                    Interlocked.CompareExchange(ref _empty, empty, null);
                }

                return _empty;
            }
        }

        /// <summary>
        /// Gets or sets size of RAM memory with information about the main computer.
        /// </summary>
        public int RamSize
        {
            get { return _ram; }
            set { DemandWriteAccess(); _ram = value; }
        }

        /// <summary>
        /// Gets or sets main computer temperature.
        /// </summary>
        public float Temperature
        {
            get { return _temp; }
            set { DemandWriteAccess(); _temp = value; }
        }
    }

	    /// <summary>
    /// Represents an event capable of holding information about mastership changes.
    /// </summary>
    public class MastershipChangedEventArgs : ControllerEventArgs
    {
        /// <summary>
        /// This stays null when the public parameterless constructor is used, so Status and
        /// CurrentUserIsMaster then throw.
        /// </summary>
        private RobotStudio.Services.RobApi.RobMastershipInfo _info;

        private MastershipResource _resource;

        /// <summary>
        /// Creates an instance of the MastershipChangedEventArgs class.
        /// </summary>
        public MastershipChangedEventArgs() { }

        internal MastershipChangedEventArgs(
            RobotStudio.Services.RobApi.RobMastershipResource resource,
            RobotStudio.Services.RobApi.RobMastershipInfo robMastershipInfo)
        {
            _resource = (MastershipResource)resource;
            _info = robMastershipInfo;
        }

        /// <summary>
        /// Gets or sets the resource, the event instance concern.
        /// </summary>
        public MastershipResource Resource 
        {
            get { return _resource; }
            set { _resource = value; }
        }

        /// <summary>
        /// Gets the status of the mastership held.
        /// </summary>
        public MastershipStatus Status
        {
            get{ return (MastershipStatus)_info.Status; }
        }

        /// <summary>
        /// Gets a value indicating whether the current user holds the mastership of the resource.
        /// </summary>
        public Boolean CurrentUserIsMaster
        {
            get { return _info.HeldByMe; }
        }

    }
}
