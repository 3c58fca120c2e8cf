/*
 * Enumerates three kinds of edit: New, Edit and Insert.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    public enum EditType
    {
        New,
        Edit,
        Insert
    }
}
