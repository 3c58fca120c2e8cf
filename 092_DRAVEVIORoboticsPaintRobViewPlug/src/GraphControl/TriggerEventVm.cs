/*
 * Wraps one stored trigger event for display, exposing its name and turning its stored tick count
 * into a DateTime on each read.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl
{
    public class TriggerEventVm : BindableBase 
    {
        TriggerEvent item;

        public TriggerEventVm(TriggerEvent item)
        {
            this.item = item;
        }
        public string Name { get { return item.TriggerName; } }
        public DateTime Timestamp { get { return new DateTime(item.TimeStamp); } }
        
    }
}
