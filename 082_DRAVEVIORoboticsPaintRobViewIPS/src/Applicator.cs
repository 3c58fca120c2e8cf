using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// An applicator device of the IPS, read and enabled through its signals Enable, Needle,
    /// Error, Connect and HighVoltage. A signal the device lacks reads as false.
    /// </summary>
    internal class Applicator : IApplicator
    {
        private readonly Device _device;

        public Applicator(Device device)
        {
            _device = device;
        }

        public string Name
        {
            get { return _device.Name; }
        }

        public bool Enable
        {
            get { return Flag("Enable"); }
            set
            {
                ISignal signal = _device.FindSignalByName("Enable");
                if (signal != null)
                    signal.Value = value;
            }
        }

        public bool Needle
        {
            get { return Flag("Needle"); }
        }

        public bool Error
        {
            get { return Flag("Error"); }
        }

        public bool Connected
        {
            get { return Flag("Connect"); }
        }

        public bool HighVoltage
        {
            get { return Flag("HighVoltage"); }
        }

        private bool Flag(string name)
        {
            ISignal signal = _device.FindSignalByName(name);
            object value = signal != null ? signal.Value : null;
            return value != null && Convert.ToBoolean(value);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
