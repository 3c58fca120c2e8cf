/*
 * Holds the state and events that the LCM logger plugin shares with other code, through one
 * instance created on first access to Current. StartLogger saves RunLCM as true and raises
 * StartLoggerChanged, which the plugin handles by starting its polling timer. After each polling
 * pass the plugin calls FireDatabaseUpdated, which stores the sample time and raises
 * DataBaseUpdated with the interval, that time and DbConnectionOK.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.Lcm
{
    public class LcmController
    {
        private static LcmController _current;

        public static LcmController Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new LcmController();
                }
                return _current;

            }
        }

        /// <summary>
        /// The default is 5 * 60 * 1000 = 300000 ms, or five minutes; the plugin reads it only
        /// once, when it creates its timer.
        /// </summary>
        public static double DatabaseUpdateIntervalInMs { get; set; } = 5 * 60 * 1000;

        public static DateTime LastUpdated { get; set; } = DateTime.Now;

        public event EventHandler<LcmDatabaseUpdatedEventArgs> DataBaseUpdated;

        public event EventHandler<EventArgs> StartLoggerChanged;

        internal bool DbConnectionOK{ get; set; }

        internal void FireDatabaseUpdated(DateTime _lastUpdated)
        {
            LastUpdated = _lastUpdated;
            if (DataBaseUpdated != null)
            {
                DataBaseUpdated(this, new LcmDatabaseUpdatedEventArgs(DatabaseUpdateIntervalInMs, LastUpdated, DbConnectionOK));
            }
        }

        internal void StartLogger()
        {
            try
            {
                API.Config.SetUserDataSetting("RunLCM", true.ToString());
                API.Config.SaveUserSetting();

                if (StartLoggerChanged != null)
                {
                    StartLoggerChanged(this, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

    }
}
