/*
 * Four internal action values for the IP-address control.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl
{
    internal enum Action
    {
        None,
        Trim,
        Home,
        End
    }
}
