using System;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// One controller as netscan reports it.
    /// </summary>
    public interface IRobNetscanController
    {
        uint NetscanId { get; }
        string CtrlId { get; }
        string SystemId { get; }
        string SystemName { get; }
        string ControllerName { get; }
        string HostName { get; }
        string IPAddress { get; }
        string MacAddress { get; }
        RobCtrlType Type { get; }
        RobCtrlLocation LocationType { get; }
        RobCtrlLevel Level { get; }
        RobCtrlAvailability Availability { get; }
        string VCSystemPath { get; }
        Version RobotWareVersion { get; }
        string VersionName { get; }
        uint CompatibilityRevision { get; }
        int RobApi1PortNumber { get; }
        int RobApi2PortNumber { get; }
    }

    /// <summary>
    /// The record a netscan provider fills for each controller it finds.
    /// </summary>
    public class RobNetscanController : IRobNetscanController
    {
        public uint NetscanId { get; set; }
        public string CtrlId { get; set; }
        public string SystemId { get; set; }
        public string SystemName { get; set; }
        public string ControllerName { get; set; }
        public string HostName { get; set; }
        public string IPAddress { get; set; }
        public string MacAddress { get; set; }
        public RobCtrlType Type { get; set; }
        public RobCtrlLocation LocationType { get; set; }
        public RobCtrlLevel Level { get; set; }
        public RobCtrlAvailability Availability { get; set; }
        public string VCSystemPath { get; set; }
        public Version RobotWareVersion { get; set; }
        public string VersionName { get; set; }
        public uint CompatibilityRevision { get; set; }
        public int RobApi1PortNumber { get; set; }
        public int RobApi2PortNumber { get; set; }

        public override string ToString()
        {
            return $"{SystemName} ({SystemId}) {IPAddress} RW {RobotWareVersion}";
        }
    }

    /// <summary>
    /// What a connection and the netscan facade report about a controller; Update copies a
    /// netscan record into it.
    /// </summary>
    public class RobControllerInfo : IRobNetscanController
    {
        public uint NetscanId { get; private set; }
        public string CtrlId { get; private set; }
        public string SystemId { get; private set; } = string.Empty;
        public string SystemName { get; private set; }
        public string ControllerName { get; private set; }
        public string HostName { get; private set; }
        public string IPAddress { get; private set; }
        public string MacAddress { get; private set; }
        public RobCtrlType Type { get; private set; }
        public RobCtrlLocation LocationType { get; private set; }
        public RobCtrlLevel Level { get; private set; }
        public RobCtrlAvailability Availability { get; private set; }
        public string VCSystemPath { get; private set; }
        public Version RobotWareVersion { get; private set; }
        public string VersionName { get; private set; }
        public uint CompatibilityRevision { get; private set; }
        public int RobApi1PortNumber { get; private set; }
        public int RobApi2PortNumber { get; private set; }

        /// <summary>
        /// The name shown for the controller: its system name.
        /// </summary>
        public string Name => SystemName;

        /// <summary>
        /// The port of the controller's RWS server (RobApi2PortNumber).
        /// </summary>
        public int RwsPort => RobApi2PortNumber;

        public void Update(IRobNetscanController info)
        {
            NetscanId = info.NetscanId;
            CtrlId = info.CtrlId;
            SystemId = info.SystemId;
            SystemName = info.SystemName;
            ControllerName = info.ControllerName;
            HostName = info.HostName;
            IPAddress = info.IPAddress;
            MacAddress = info.MacAddress;
            Type = info.Type;
            LocationType = info.LocationType;
            Level = info.Level;
            Availability = info.Availability;
            VCSystemPath = info.VCSystemPath;
            RobotWareVersion = info.RobotWareVersion;
            VersionName = info.VersionName;
            CompatibilityRevision = info.CompatibilityRevision;
            RobApi1PortNumber = info.RobApi1PortNumber;
            RobApi2PortNumber = info.RobApi2PortNumber;
        }

        public override string ToString()
        {
            return $"{SystemName} ({SystemId}) {IPAddress} RW {RobotWareVersion}";
        }
    }
}
