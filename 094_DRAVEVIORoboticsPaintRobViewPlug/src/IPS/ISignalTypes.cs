namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// A signal of an IPS device, as listed by <see cref="IDevice.Signals"/>.
    /// </summary>
    public interface ISignal : IIPSSignal
    {
    }
}
