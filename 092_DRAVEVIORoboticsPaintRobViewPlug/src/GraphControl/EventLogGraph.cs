/*
 * A Graph for event logs that has an empty color and the unit fixed to "Number".
 * Graph.CalculateViewIndices limits such graphs to 100 events in view instead of 2000 samples.
 */
using System;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class EventLogGraph : Graph
    {

        public EventLogGraph(String name, String source, Axis axis) :
            base(name, source, Color.Empty, "Number", axis)
        {
        }


        private static Random rnd = new Random();

        private void GenerateTestValues()
        {
            var lala = rnd.Next();

            for (int i = 0; i != 100000; i++)
            {
                var time = System.DateTime.Now.Ticks + i * TimeSpan.FromMilliseconds(10000).Ticks;
                // Only results 0–4 of 0–999 give 1, so about 0.5% of samples, spaced 10 s apart,
                // are events.
                var val = rnd.Next(0, 1000) < 5 ? 1 : 0;
                _values.Add(new TimeAndValue(val, time));
            }
        }
    }
}
