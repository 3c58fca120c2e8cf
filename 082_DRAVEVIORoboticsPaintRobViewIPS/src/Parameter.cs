using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// A parameter of a device: a signal with limits, known by its device name and MAC id.
    /// </summary>
    public abstract class Parameter : IPSSignal, IParameter
    {
        protected Parameter(IPS ips, string name)
            : base(ips, null, name)
        {
        }

        public abstract object Min { get; }

        public abstract object Max { get; }

        public abstract string DeviceName { get; }

        public abstract int MacID { get; }
    }
}
