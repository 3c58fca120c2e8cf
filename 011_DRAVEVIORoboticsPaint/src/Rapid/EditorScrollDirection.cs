/*
 * Editor scroll moves: single steps each way, page steps, and jumps to top or bottom.
 */
namespace DRAVEVIO.Robotics.Paint.Rapid
{
    public enum EditorScrollDirection
    {
        Left,
        Right,
        Up,
        Down,
        Top,
        Bottom,
        PageUp,
        PageDown
    }
}
