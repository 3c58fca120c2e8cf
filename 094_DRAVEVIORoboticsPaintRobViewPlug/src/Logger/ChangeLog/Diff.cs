/*
 * Collects numbered lines in the order AddLine is called and renders each through Line.ToString on
 * its own line.
 */
using System.Collections.Generic;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    public class Diff
    {
        public Diff()
        {
            // Starting with an empty list lets AddLine and ToString work at once; assigning null
            // to Lines makes both throw.
            Lines = new List<Line>();
        }

        public List<Line> Lines { get; set; }

        public void AddLine(int line, string Value)
        {
            Lines.Add(new Line(line, Value));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (Line line in Lines)
            {
                sb.AppendLine(line.ToString());
            }
            return sb.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
