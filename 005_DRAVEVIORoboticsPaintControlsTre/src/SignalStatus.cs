/*
 * Defines five status values, implicitly numbered 0 (New) through 4 (ValueChanged).
 */
namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public enum SignalStatus
    {
        New,
        Removed,
        AxisChanged,
        ShowChanged,
        ValueChanged,
    }
}
