/*
 * Event data carrying one startup mode, set once in the constructor and exposed read-only to event
 * handlers.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProductionControl
{
    public class StartProductionMenuEventArgs : EventArgs
    {
        private DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.StartupMode _startupMode;

        public StartProductionMenuEventArgs(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.StartupMode startupMode)
        {
            _startupMode = startupMode;
        }

        /// <summary>
        /// There is no setter, so every handler sees the mode the raiser supplied.
        /// </summary>
        public DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.StartupMode StartupMode
        {
            get { return _startupMode; }
        }
    }
}
