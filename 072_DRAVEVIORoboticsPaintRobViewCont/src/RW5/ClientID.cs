/*
 * Gives four client identifiers the fixed values 1 to 4; none is zero.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    public enum ClientID
    {
        TPU = 1,
        PLC = 2,
        MIS = 3,
        ExternalGUI = 4
    }
}
