/*
 * Looks up the data recorder source with id "RobotStudio.OnlineControllerSource" on first access
 * and caches a BuiltInOnlineControllerSourceSignals wrapper for it. While no such source exists,
 * the property returns null and tries the lookup again on the next access.
 */
using System.Linq;

namespace DRAVEVIO.Robotics.RobotStudio.Controllers
{
    public sealed class BuiltInDataRecorderSignals
    {
        internal BuiltInDataRecorderSignals(DataRecorderBase dataRecorder)
        {
        }

        private BuiltInOnlineControllerSourceSignals _onlineControllerSignals;
        public BuiltInOnlineControllerSourceSignals OnlineControllerSignals
        {
            get
            {
                if (_onlineControllerSignals == null)
                {
                    var src = ControllerManager.DataRecorder.Sources.FirstOrDefault(s => s.Id == "RobotStudio.OnlineControllerSource");
                    if (src != null)
                        _onlineControllerSignals = new BuiltInOnlineControllerSourceSignals(src);
                }
                return _onlineControllerSignals;
            }
        }
    }
}
