using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Internal
{
    /// <summary>
    /// Writing IO signals from this client is blocked while a real controller is in a manual
    /// operating mode (the person at the robot has control).
    /// </summary>
    internal class IOWriteBlocker
    {
        private readonly RobControllerConnection _conn;

        internal IOWriteBlocker(RobControllerConnection conn)
        {
            _conn = conn;
        }

        internal async Task<bool> IsIOWriteBlocked()
        {
            if (_conn.ControllerInfo.Type != RobCtrlType.RC)
                return false;
            var mode = await _conn.Controller.GetOperatingMode().ConfigureAwait(false);
            return mode == RobControllerOperatingMode.ManualReducedSpeed
                || mode == RobControllerOperatingMode.ManualFullSpeed
                || mode == RobControllerOperatingMode.ManualFullSpeedChange;
        }
    }
}
