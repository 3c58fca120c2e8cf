/*
 * Immutable holder for two prefixes, a postfix and a routine flag, given once to the constructor;
 * the shown code only stores them and builds no names.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents
{
    public class RobtargetNameFormatInfo
    {
        public string Prefix1 { get; }
        public bool RoutineFlag { get; }
        public string Prefix2 { get; }
        public string Postfix { get; }

        public RobtargetNameFormatInfo(string prefix1, bool routineFlag, string prefix2, string postfix)
        {
            Prefix1 = prefix1;
            RoutineFlag = routineFlag;
            Prefix2 = prefix2;
            Postfix = postfix;
        }
    }
}
