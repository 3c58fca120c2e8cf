/*
 * Plugin options loaded from XML by the form. The defaults are 5 minutes and 1000 rows.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Rfid
{
    public class RfidSettings
    {
        public bool ShowDebug { get; set; }

        public int ReadDataTimerMin { get; set; } = 5;

        public int NumberOfRows { get; set; } = 1000;
    }
}
