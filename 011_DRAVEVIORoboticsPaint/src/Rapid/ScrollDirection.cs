/*
 * Vertical scroll direction, with only the two values up and down.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public enum ScrollDirection
    {
        Up,
        Down
    }
}
