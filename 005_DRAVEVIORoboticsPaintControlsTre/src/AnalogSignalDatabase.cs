/*
 * An analog signal that writes each sample to a database table through a table adapter. The
 * connection opens in the constructor and closes in Dispose.
 */
using System;
using DRAVEVIO.Robotics.Paint.Controls.Trend.IpsMonitorDataSetTableAdapters;
using DRAVEVIO.Robotics.Paint.Controls.Trend.IpsMonitorDataSetTableAdapters;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    public class AnalogSignalDatabase : AnalogSignal, IDisposable
    {
        readonly IpsMonitorDataTableAdapter adapter = new IpsMonitorDataTableAdapter();
        public AnalogSignalDatabase()
        {
            adapter.Connection.Open();
        }


        public override void AddSample(Double value, DateTime sampletime)
        {
            try
            {
                // If the insert throws, the base AddSample is skipped as well, and the error
                // message only goes to the console.
                adapter.Insert(sampletime, value);
                base.AddSample(value, sampletime);
            }
            catch (Exception e)
            {

                Console.WriteLine(e.Message);
            }
        }

        public void Dispose()
        {
            if (adapter != null)
            {
                adapter.Connection.Close();
            }
        }
    }
}
