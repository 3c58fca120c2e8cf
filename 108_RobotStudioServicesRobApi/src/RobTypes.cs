using System;
using System.Collections.Generic;
using RobotStudio.Services.RobApi.Internal;

namespace RobotStudio.Services.RobApi
{
    /// <summary>
    /// A child object of a controller url (name and type), as the Childs property lists it.
    /// </summary>
    public class RobObjectInfo
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public override string ToString() => Name + " (" + Type + ")";
    }

    /// <summary>
    /// Who holds a resource or is logged in: read from a RobApi1 property string
    /// (-uid -name -app -loc -alias -locale) or an RWS item (uid, username, application,
    /// location, alias, ulocale).
    /// </summary>
    public class RobLoginInfo
    {
        public uint Uid { get; set; }
        public string UserName { get; set; }
        public string Application { get; set; }
        public string Location { get; set; }
        public string Alias { get; set; }
        public string Locale { get; set; }

        internal static RobLoginInfo Create(string properties)
        {
            var p = Unpack.UnpackProperties(properties);
            return Create(key => p.TryGetValue(key, out var v) ? v : null);
        }

        internal static RobLoginInfo Create(IRwsResponseItem item)
        {
            return Create(key => item != null && item.Data.ContainsKey(key) ? item[key] : null);
        }

        private static RobLoginInfo Create(Func<string, string> get)
        {
            uint.TryParse(get("uid"), out uint uid);
            return new RobLoginInfo
            {
                Uid = uid,
                UserName = get("name") ?? get("username") ?? string.Empty,
                Application = get("app") ?? get("application") ?? string.Empty,
                Location = get("loc") ?? get("location") ?? string.Empty,
                Alias = get("alias") ?? string.Empty,
                Locale = get("locale") ?? get("ulocale") ?? string.Empty
            };
        }
    }

    /// <summary>
    /// A storage device (disk) of the controller.
    /// </summary>
    public class RobStorageDevice
    {
        public string DeviceName { get; set; }
        public RobStorageDeviceType DeviceType { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; } = true;
        public bool ShowDevice { get; set; } = true;

        /// <summary>
        /// A /fileservice entry: its title is the device name ("$HOME", "/hd0a" ...).
        /// </summary>
        internal static RobStorageDevice FromRws(IRwsResponseItem item, bool isVirtual, bool virtualRoot)
        {
            string type = item.Data.ContainsKey("fs-device-type") ? item["fs-device-type"] : null;
            return new RobStorageDevice
            {
                DeviceName = item.Title,
                DeviceType = isVirtual ? RobStorageDeviceType.Fixed
                    : string.Equals(type, "removable", StringComparison.OrdinalIgnoreCase) ? RobStorageDeviceType.Removable
                    : string.Equals(type, "ramdisk", StringComparison.OrdinalIgnoreCase) ? RobStorageDeviceType.Ramdisk
                    : string.Equals(type, "remote", StringComparison.OrdinalIgnoreCase) ? RobStorageDeviceType.Remote
                    : RobStorageDeviceType.Fixed,
                ReadOnly = item.Data.ContainsKey("fs-readonly") && RwsHelper.IsTrue(item["fs-readonly"]),
                Enabled = true,
                ShowDevice = !virtualRoot || item.Title.StartsWith("$", StringComparison.Ordinal)
            };
        }
    }

    public class RobLANAdaptorInfo
    {
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public string MACAddress { get; set; }
        public RobIPMethod IPMethod { get; set; }
    }

    public class RobLANAdaptorIPConfigInfo
    {
        public RobIPMethod IPMethod { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGateway { get; set; }
        public RobNetworkPortSpeed PortSpeed { get; set; }
    }

    public class RobIONetworkIPConfigInfo
    {
        public RobIPMethod IPMethod { get; set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        public RobNetworkPortSpeed PortSpeed { get; set; }
    }

    /// <summary>
    /// One network port of the controller.
    /// </summary>
    public class RobNetworkInterface : RobLANAdaptorInfo
    {
        public string Port { get; set; }
        public string LogicalName { get; set; }
        public string Network { get; set; }
        public bool Enabled { get; set; }
        public string DnsPrimary { get; set; }
        public string DnsSecondary { get; set; }
        public bool PluggedIn { get; set; }
        public string PortSpeedString { get; set; }
        public RobNetworkInterfacePortSpeed PortSpeed { get; set; }
    }

    public class RobIOBusAutoConfigurationResult
    {
        public string Network { get; set; }
        public RobIOBusAutoConfigurationClientAction Action { get; set; }
        public bool Success { get; set; }
    }

    /// <summary>
    /// The kind of a RAPID data type.
    /// </summary>
    public enum RobDataType
    {
        Atomic = 1,
        Record = 2,
        Alias = 4
    }
}
