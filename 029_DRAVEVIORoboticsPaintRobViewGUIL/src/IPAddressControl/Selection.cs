/*
 * Internal selection state for the IP-address control: nothing or all.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.IPAddressControl
{
    internal enum Selection
    {
        None,
        All,
    }
}
