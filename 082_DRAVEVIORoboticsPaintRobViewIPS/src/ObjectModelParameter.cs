using System;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// Exposes a parameter of the IPS object model (IPS.Base) as a parameter of the IPS.
    /// </summary>
    internal class ObjectModelParameter : Parameter
    {
        private readonly DRAVEVIO.Robotics.Paint.IPS.Base.Parameter _parameter;
        private readonly string _deviceName;

        public ObjectModelParameter(IPS ips, DRAVEVIO.Robotics.Paint.IPS.Base.Parameter parameter, string deviceName)
            : base(ips, parameter.Name)
        {
            _parameter = parameter;
            _deviceName = deviceName;
        }

        public override object Min
        {
            get { return _parameter.Minimum; }
        }

        public override object Max
        {
            get { return _parameter.Maximum; }
        }

        public override string DeviceName
        {
            get { return _deviceName; }
        }

        public override int MacID
        {
            get
            {
                ObjectModelDevice device = _ips.FindDeviceByName(_deviceName) as ObjectModelDevice;
                return device != null ? device.MacId : -1;
            }
        }

        public override string Unit
        {
            get { return _parameter.Unit; }
        }

        public override Type UnitType
        {
            get { return _parameter.GetUnitType(); }
        }

        public override object Value
        {
            get { return _parameter.Value; }
            set { _parameter.Value = value; }
        }

        private void _parameter_ValueChanged(DRAVEVIO.Robotics.Paint.IPS.Base.Parameter sender)
        {
            _value = sender.Value;
            FireValueChanged();
        }

        protected override void Subscribe()
        {
            _parameter.ValueChanged += _parameter_ValueChanged;
        }

        protected override void UnSubscribe()
        {
            _parameter.ValueChanged -= _parameter_ValueChanged;
        }
    }
}
