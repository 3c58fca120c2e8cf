/*
 * Holds IO data as plain settable properties with no logic of their own: alarm details,
 * identification and maintenance revision 0 record fields, CIP switch port and unit topology,
 * switch network statistics, and IO unit address settings. Nothing here validates or converts
 * values. Two of the types are structs and are copied on assignment; the rest are classes shared
 * by reference.
 */
using System.Collections.Generic;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// IO Alarm data.
    /// </summary>
    public class RobIOAlarmData
    {
        /// <summary>
        /// Every numeric property defaults to 0 on a new instance, so a zero can mean a reported
        /// zero or a value never set; ManufacturerData starts as null.
        /// </summary>
        public uint AlarmType
        {
            get; set;
        }
        public uint ModuleId
        {
            get; set;
        }
        public uint SubModuleId
        {
            get; set;
        }
        public uint SlotNumber
        {
            get; set;
        }
        public uint SubSlotNumber
        {
            get; set;
        }
        public uint AlarmSpecifier
        {
            get; set;
        }
        public uint UserStructureIdentifier
        {
            get; set;
        }
        public uint MaintenanceStatus
        {
            get; set;
        }
        public uint ChannelNumber
        {
            get; set;
        }
        public uint ChannelProperties
        {
            get; set;
        }
        public uint ChannelErrorType
        {
            get; set;
        }
        public uint ExtChannelErrorType
        {
            get; set;
        }
        public uint ExtChannelAddValue
        {
            get; set;
        }
        public uint QualifiedChannelQualifier
        {
            get; set;
        }
        public string ManufacturerData
        {
            get; set;
        }
        public uint LengthOfAlarmPayload
        {
            get; set;
        }
        /// <summary>
        /// The time is kept as two separate counts that nothing here combines or normalises.
        /// </summary>
        public long TimeSeconds
        {
            get; set;
        }
        public long TimeMicroseconds
        {
            get; set;
        }
        public long NumberOfAlarms
        {
            get; set;
        }
    }

    /// <summary>
    /// Identification maintenance revision 0 read record data.
    /// </summary>
    public struct RobIOReadRecordDataIM0
    {
        /// <summary>
        /// As a struct, default(RobIOReadRecordDataIM0) has all fifteen properties null, and
        /// assigning an instance copies the whole record.
        /// </summary>
        public string VendorIDHigh
        {
            get; set;
        }
        public string VendorIDLow
        {
            get; set;
        }
        public string OrderID
        {
            get; set;
        }
        public string SerialNumber
        {
            get; set;
        }
        public string HardwareRevision
        {
            get; set;
        }
        public string SWRevisionPrefix
        {
            get; set;
        }
        public string SWRevisionFunctionalEnhancement
        {
            get; set;
        }
        public string SWRevisionBugfix
        {
            get; set;
        }
        public string SWRevisionInternalChange
        {
            get; set;
        }
        public string RevisionCounter
        {
            get; set;
        }
        public string ProfileID
        {
            get; set;
        }
        public string ProfileSpecificType
        {
            get; set;
        }
        public string IMVersionMajor
        {
            get; set;
        }
        public string IMVersionMinor
        {
            get; set;
        }
        public string IMSupported
        {
            get; set;
        }
    }


    /// <summary>
    /// Topology data for CIP switch.
    /// </summary>
    public struct RobIOPortTopologyData
    {
        /// <summary>
        /// Because this is a struct, an element read from LocalPortData or RemotePortData is a
        /// copy; to change a port, modify the copy and store it back, since setting a property
        /// through the list indexer does not compile.
        /// </summary>
        public int PortNumber
        {
            get; set;
        }
        public uint MauType
        {
            get; set;
        }
        public string PortName
        {
            get; set;
        }
        public string PortDescription
        {
            get; set;
        }
        public string PortID
        {
            get; set;
        }
    }

    /// <summary>
    /// Topology data for CIP switch.
    /// </summary>
    public class RobIOUnitTopologyData
    {
        public string IpAddress
        {
            get; set;
        }
        /// <summary>
        /// This is an int rather than a bool, so any integer value can be stored.
        /// </summary>
        public int IsSnmpDevice
        {
            get; set;
        }
        public string ChassisId
        {
            get; set;
        }
        /// <summary>
        /// NumLocalPorts and NumRemotePorts are set independently; nothing in this class keeps them
        /// equal to LocalPortData.Count or RemotePortData.Count.
        /// </summary>
        public int NumLocalPorts
        {
            get; set;
        }
        public int NumRemotePorts
        {
            get; set;
        }
        /// <summary>
        /// Both lists start empty rather than null, but as public fields any caller can replace
        /// them or set them to null.
        /// </summary>
        public List<RobIOPortTopologyData> LocalPortData = new List<RobIOPortTopologyData>();
        public List<RobIOPortTopologyData> RemotePortData = new List<RobIOPortTopologyData>();
}
 
 /// <summary>
 /// NetStat data for CIP switch.
 /// </summary>
 public class RobIOUnitNetStatData
 {
   /// <summary>
   /// Ip address of the switch.
   /// </summary>
   public string IpAddress
   {
     get; set;
   }
   /// <summary>
   /// Number of interfaces.
   /// </summary>
   public int NumberOfInterfaces
   {
     // Like the port counts above, this number is not tied to InterfaceData.Count.
     get; set;
   }
   /// <summary>
   /// Is unit an SNMP device.
   /// </summary>
   public int IsSnmpDevice
   {
     get; set;
   }
   /// <summary>
   /// Inferface data list.
   /// </summary>
   public List<RobIOInterfaceNetStatData> InterfaceData = new List<RobIOInterfaceNetStatData>();
 }

 /// <summary>
 /// IO Unit
 /// </summary>
 public class RobIOUnit
 {
   public string Name
   {
     get; set;
   }
   public string MACAddress
   {
     get; set;
   }
   /// <summary>
   /// VendorID and DeviceID are stored as int, while the address properties are plain strings with
   /// no format checking.
   /// </summary>
   public int VendorID
   {
     get; set;
   }
   public int DeviceID
   {
     get; set;
   }
   public string IPAddress
   {
     get; set;
   }
   public string SubnetMask
   {
     get; set;
   }
   public string GatewayAddress
   {
     get; set;
   }
 }
}
