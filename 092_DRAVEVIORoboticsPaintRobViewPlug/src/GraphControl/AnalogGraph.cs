/*
 * An analog Graph that passes all of its constructor arguments to the base class. Its two private
 * generators each append 100000 samples to the shared value list. The samples are 100 ms apart,
 * and each value comes from a sine with a random frequency.
 */
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class AnalogGraph : Graph
    {
        public AnalogGraph(String name, String source, Color color,
            String unit,
            Axis axis) : 
            base(name, source, color, unit, axis)
        {
        }

        private static Random rnd = new Random();

        private void GenerateTestValues()
        {
            var lala = rnd.NextDouble();

            for (int i = 0; i != 100000; i++)
            {
                // A tick is 100 ns, so 100 ms is 1,000,000 ticks and sample i lies i times that
                // after the clock, which is read again on every pass.
                var time = System.DateTime.Now.Ticks + i * TimeSpan.FromMilliseconds(100).Ticks;
                var x = 0.1 + rnd.NextDouble();
                // Next(-50, 1000) yields -50 to 999, multiplied by x in [0.1, 1.1), so values
                // reach roughly ±1100.
                var val = Math.Sin(i * x) * (x * rnd.Next(-50, 1000));
                _values.Add(new TimeAndValue(val, time));
            }
        }

        private void GenerateTestValuesSmall()
        {
            var lala = rnd.NextDouble();

            for (int i = 0; i != 100000; i++)
            {
                var time = System.DateTime.Now.Ticks + i * TimeSpan.FromMilliseconds(100).Ticks;
                var x = 0.1 + rnd.NextDouble();
                // Here the amplitude is x times a double in [0, 1), which keeps values within
                // about ±1.1.
                var val = Math.Sin(i * x) * (x * rnd.NextDouble());
                _values.Add(new TimeAndValue(val, time));
            }

        }
    }
}
