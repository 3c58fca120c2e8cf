using System;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogCommon;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogGridView
{
    /// <summary>
    /// The Event view's jobs outside the grid: export of the shown events and setting the
    /// controllers' clocks to this computer's clock.
    /// </summary>
    internal static class EventLogController
    {
        /// <summary>
        /// Writes one tab-separated line per row: time stamp, source, number, title.
        /// </summary>
        public static void SaveToFile(EventLogTDS.EventLogMessageDataTable table, string path)
        {
            using (StreamWriter writer = new StreamWriter(path))
            {
                foreach (EventLogTDS.EventLogMessageRow row in table)
                {
                    writer.WriteLine("{0}\t{1}\t{2}\t{3}", row.TimeStamp, row["Source"], row.Number, row["Title"]);
                }
            }
        }

        /// <summary>
        /// Sets the clock of every connected controller to this computer's time.
        /// </summary>
        public static void SyncClocks(IRobView robView)
        {
            foreach (IMachine machine in robView.PlantStructure.GetAllElements<IMachine>())
            {
                IController controller = machine.Controller;
                if (controller == null || !controller.Connected)
                {
                    continue;
                }
                try
                {
                    controller.DateTime = DateTime.Now;
                    Logger.Operator.LogInformationMessage("Event view", "Clock of {0} set to this computer's time", controller.Name);
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                    Logger.Operator.LogWarningMessage("Event view", "Could not set the clock of " + controller.Name + ", see internal log for more details");
                }
            }
        }
    }
}
