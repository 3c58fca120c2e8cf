/*
 * Holds one line number and its text for display.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    public class Line
    {
        public Line()
        { }

        public Line(int line, string value)
        {
            LineNum = line;
            Value = value;
        }

        public string Value { get; set; }

        public int LineNum { get; set; }

        public override string ToString()
        {
            // Gives "L", the number, two tabs, then the text; for example, LineNum 3 with Value
            // "x" becomes "L3\t\tx".
            return "L" + LineNum + "\t\t" + Value;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
