/*
 * Internal forward or reverse direction value for the IP-address control.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl
{
    internal enum Direction
    {
        Forward,
        Reverse
    }
}
