/*
 * Which time-segment marker a mouse drag holds: none, left or right.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    enum SegmentSelected
    {
        None,
        Left,
        Right
    }
}
