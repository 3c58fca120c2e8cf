/*
 * Defines a callback type that is passed a single DDEClientItem.
 */
namespace DRAVEVIO.Robotics.Paint.DDEClientLib
{
    public delegate void OnItemChangeDelegate(DDEClientItem item);
}
