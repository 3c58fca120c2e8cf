namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Net;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Holds informaton about network settings.
    /// </summary>
    [Serializable]
    public class NetworkSettingsInfo : ReadOnlyObject
    {
        static NetworkSettingsInfo _empty;

        IPAddress _address;
        IPAddress _gateway;
        String _mac;
        String _subnetMask;

        bool _isDhcp;

        /// <summary>
        /// Creates an instance of the NetworkSettingsInfo class.
        /// </summary>
        public NetworkSettingsInfo()
            : this(IPAddress.None, false, String.Empty, IPAddress.None, String.Empty)
        {
        }

        /// <summary>
        /// Creates an instance of the NetworkSettingsInfo class.
        /// </summary>
        /// <param name="address">Address to be used.</param>
        /// <param name="dhcp">A boolean indicating whether Dynamic Host Configuration Protocol is enabled or not.</param>
        /// <param name="subnetMask">The subnet mask to be used.</param>
        /// <param name="gateway">The gateway to be used.</param>
        /// <param name="mac">The MAC address of the controller.</param>
        public NetworkSettingsInfo(
            IPAddress address,
            Boolean dhcp,
            String subnetMask,
            IPAddress gateway,
            String mac)
        {
            _address = address;
            _subnetMask = subnetMask;
            _gateway = gateway;
            _mac = mac;
            _isDhcp = dhcp;
        }

        /// <summary>
        /// The list must hold at least four entries in the order address, subnet mask, gateway,
        /// MAC. The address and gateway must parse as IP addresses, or IPAddress.Parse throws.
        /// </summary>
        internal NetworkSettingsInfo(List<string> settings, Boolean dhcp)
            : this(
            IPAddress.Parse(settings[0]), // Address
            dhcp, // Dhcp
            settings[1], // SubnetMask
            IPAddress.Parse(settings[2]), // Gateway
            settings[3] // MacAddress
            )
        { }

        /// <summary>
        /// Gets or sets the address to be used.
        /// </summary>
        public IPAddress Address 
        {
            get { return _address; }
            set { DemandWriteAccess(); _address = value; }
        }

        /// <summary>
        /// Gets an empty NetworkSettingsInfo instance.
        /// </summary>
        /// <remarks>This instance gets read only</remarks>
        public static NetworkSettingsInfo Empty
        {
            get
            {
                // This is a lazy singleton published with CompareExchange, so every caller sees
                // the same read-only instance.
                if (_empty == null)
                {
                    NetworkSettingsInfo empty = new NetworkSettingsInfo();
                    empty.SetReadOnly();

                    Interlocked.CompareExchange(ref _empty, empty, null);
                }

                return _empty;
            }
        }

        /// <summary>
        /// Gets or sets the gateway to be used.
        /// </summary>
        public IPAddress Gateway 
        {
            get { return _gateway; }
            set { DemandWriteAccess(); _gateway = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether Dynamic Host Configuration Protocol is enabled or not. 
        /// </summary>
        public Boolean IsDhcp
        {
            get { return _isDhcp; }
            set { DemandWriteAccess(); _isDhcp = value; }
        }

        /// <summary>
        /// Gets or sets MAC address of the controller.
        /// </summary>
        public String MacAddress 
        {
            get { return _mac; }
            set { DemandWriteAccess(); _mac = value; }
        }

        /// <summary>
        /// Gets or sets the subnet mask to be used.
        /// </summary>
        public String SubnetMask 
        {
            get { return _subnetMask; }
            set { DemandWriteAccess(); _subnetMask = value; }
        }

        /// <summary>
        /// Defines equalty compare of two NetworkSettingsInfo instances.
        /// </summary>
        /// <param name="obj">Object or NetworkSettingsInfo reference.</param>
        /// <returns>Result of compare.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as NetworkSettingsInfo);
        }

        /// <summary>
        /// Defines equalty compare of two NetworkSettingsInfo instances.
        /// </summary>
        /// <param name="obj">NetworkSettingsInfo reference.</param>
        /// <returns>Result of compare.</returns>
        public bool Equals(NetworkSettingsInfo obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The reference check is a shortcut; otherwise all five fields must match.
            bool ret = object.ReferenceEquals(this, obj);

            if (!ret)
            {
                ret = object.Equals(this.Address, obj.Address) &&
                    this.SubnetMask == obj.SubnetMask &&
                    object.Equals(this.Gateway, obj.Gateway) &&
                    this.MacAddress == obj.MacAddress &&
                    this.IsDhcp == obj.IsDhcp;
            }

            return ret;
        }

        /// <summary>
        /// Returns hash codee of the instance
        /// </summary>
        /// <returns>Hash code of the instance</returns>
        public override int GetHashCode()
        {
            // The hash uses only the MAC, which equal instances share. A null MAC set through the
            // setter makes this throw.
            return _mac.GetHashCode();
        }
    }
}
