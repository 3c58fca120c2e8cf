namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// A life-cycle monitoring item of an IPS: a counted signal of a device with its limit.
    /// </summary>
    public interface ILcmItem
    {
        string NodeName { get; }
        string DeviceName { get; }
        uint SignalNumber { get; }
        string SignalName { get; }
        string Mode { get; }
        string Variant { get; }
        double Limit { get; }
        string Unit { get; }

        double ReadValue();
        void Reset();
    }
}
