/*
 * An immutable pair of an indicator and its count: the constructor takes the indicator first, then
 * the count.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Histogram
{
    internal class HistogramData : IHistogramData
    {
        // Private Variables
        private int m_count;
        private int m_indicator;

        public HistogramData(int indicator, int count)
        {
            m_count = count;
            m_indicator = indicator;
        }

        public int Indicator { get { return m_indicator; } }

        public int Count { get { return m_count; } }
    }
}
