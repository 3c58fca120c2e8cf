/*
 * Names command argument slots whose underlying values run from 2 through 9.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes
{
    public enum PaintCommandsArgs
    {
        Arg2 = 2,
        Arg3 = 3,
        Arg4 = 4,
        Arg5 = 5,
        Arg6 = 6,
        Arg7 = 7,
        Arg8 = 8,
        Arg9 = 9
    }
}
