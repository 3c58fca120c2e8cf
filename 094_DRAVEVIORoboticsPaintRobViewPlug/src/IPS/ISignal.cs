using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS
{
    /// <summary>
    /// The delegate for signal events
    /// </summary>
    /// <param name="signal">The signal sending the event</param>
    public delegate void SignalChangedDelegate(IIPSSignal signal);

    /// <summary>
    /// The delegate for signal bulk events
    /// </summary>
    /// <param name="signal">The signal sending the event</param>
    /// /// <param name="changes">The signal change object containing the new values</param>
    public delegate void SignalBulkChangedDelegate(IIPSSignal signal, IList<Servers.DataChange> changes);
}
