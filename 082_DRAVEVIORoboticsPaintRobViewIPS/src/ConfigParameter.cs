using System;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// One line of a parameter file: a value for a parameter of a device, kept as the file holds
    /// it. Unit and limits come from the device's parameter while the IPS knows the device.
    /// </summary>
    internal class ConfigParameter : Parameter
    {
        private readonly int _macId;
        private readonly string _deviceName;
        private readonly string _keyword;

        public ConfigParameter(IPS ips, int macId, string deviceName, string keyword, string name, string value)
            : base(ips, name)
        {
            _macId = macId;
            _deviceName = deviceName;
            _keyword = keyword;
            _value = value;
        }

        private Parameter DeviceParameter
        {
            get
            {
                Device device = _deviceName != null ? _ips.FindDeviceByName(_deviceName) as Device : null;
                return device != null ? device.FindParameterByName(Name) as Parameter : null;
            }
        }

        public override object Min
        {
            get { Parameter p = DeviceParameter; return p != null ? p.Min : null; }
        }

        public override object Max
        {
            get { Parameter p = DeviceParameter; return p != null ? p.Max : null; }
        }

        public override string Unit
        {
            get { Parameter p = DeviceParameter; return p != null ? p.Unit : null; }
        }

        public override Type UnitType
        {
            get { Parameter p = DeviceParameter; return p != null ? p.UnitType : null; }
        }

        public override string DeviceName
        {
            get { return _deviceName; }
        }

        public override int MacID
        {
            get { return _macId; }
        }

        /// <summary>The line's keyword (wp, ws or cff) as the file holds it.</summary>
        internal string Keyword
        {
            get { return _keyword; }
        }
    }
}
