using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// A named connection from a device to a child device, through one of the child's signals.
    /// </summary>
    public class DeviceConnection : IDeviceConnection
    {
        private readonly string _name;
        private readonly Device _device;
        private readonly IPSSignal _signal;

        public DeviceConnection(string name, Device device, IPSSignal signal)
        {
            _name = name;
            _device = device;
            _signal = signal;
        }

        public string Name
        {
            get { return _name; }
        }

        public ISignal Signal
        {
            get { return _signal; }
        }

        public IDevice Device
        {
            get { return _device; }
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
