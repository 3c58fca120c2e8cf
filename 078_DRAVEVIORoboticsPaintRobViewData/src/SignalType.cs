/*
 * Distinguishes analog signals from digital signals.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog
{
    public enum SignalType
    {
        Analog,
        Digital
    }
}
