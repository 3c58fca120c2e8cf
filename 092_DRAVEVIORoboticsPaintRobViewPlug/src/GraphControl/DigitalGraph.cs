/*
 * A Graph for on/off signals that also owns a SolidBrush in the graph's color. Setting Color
 * disposes the old brush and creates a new one, so Brush follows the current color. The private
 * generator fills the value list with 0/1 samples.
 */
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class DigitalGraph : Graph
    {
        private Brush _brush;

		public DigitalGraph(String name, String source, Color color, 
            String unit, 
            Axis axis) : 
            base(name, source, color, unit, axis)
        {
            _brush = new SolidBrush(color);
        }


        private static Random rnd = new Random();

        public Brush Brush
        {
            get { return _brush; }
        }

        public override  Color Color
        {
            get
	        {
                return base.Color;
	        }
            set
            {
                base.Color = value;
                // Anyone still holding an earlier Brush reference now has a disposed object.
                if(_brush != null){_brush.Dispose();}
                _brush = new SolidBrush(base.Color);
            }
        }

        private void GeneratePulseTestValues()
        {
            var lala = rnd.Next();

            for (int i = 0; i != 100000; i++)
            {
                var time = System.DateTime.Now.Ticks + i * TimeSpan.FromMilliseconds(100).Ticks;
                // Next(0, 10) gives 0–9 and only 6–9 exceed 5, so about 40% of samples are 1.
                var val = rnd.Next(0, 10) > 5 ? 1 : 0;
                _values.Add(new TimeAndValue(val, time));
            }
        }
    }
}
