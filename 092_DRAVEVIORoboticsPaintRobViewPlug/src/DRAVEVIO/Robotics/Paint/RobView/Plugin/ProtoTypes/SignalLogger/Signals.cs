/*
 * A plain list of Signal objects that adds no members of its own to List<Signal>.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ProtoTypes.SignalLogger
{
    public class Signals : List<Signal>
    {
    }
}
