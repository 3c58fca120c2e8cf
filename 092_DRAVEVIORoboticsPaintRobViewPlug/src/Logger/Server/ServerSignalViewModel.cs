using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.Logger.Server
{
    /// <summary>
    /// A tag of a data server as the signal tree shows it; double-clicking it adds it to the logger.
    /// </summary>
    public class ServerSignalViewModel : BindableBase
    {
        private readonly ServerSignal _serverSignal;

        public ServerSignalViewModel(ServerSignal serverSignal)
        {
            _serverSignal = serverSignal;
        }

        public string Name
        {
            get { return _serverSignal.Name; }
        }

        /// <summary>The logger's name of the signal: "tag@server".</summary>
        public string FullName
        {
            get { return _serverSignal.FullName(); }
        }

        public TagType Type
        {
            get { return _serverSignal.Type; }
        }
    }
}
