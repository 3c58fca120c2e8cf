using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins.Attributes;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLog
{
    /// <summary>
    /// Hidden plug-in that the host creates when it loads it. It starts the PlantStructureHandler,
    /// which saves the event and alarm messages of every machine's controller, IPS and data servers
    /// to the event database, and keeps it until the host closes.
    /// </summary>
    [PluginInfo("Event Logger", null, null, null, Vendors.DRAVEVIO, CreationData.CreateOnLoad | CreationData.Invisible | CreationData.NeverDestroy)]
    public class EventLogPlugin : PluginBase
    {
        private PlantStructureHandler m_plantStructureHandler;

        protected override void OnPluginInit()
        {
            Log.Configure(LogWriterTypes.RobView);
            m_plantStructureHandler = new PlantStructureHandler();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_plantStructureHandler != null)
            {
                m_plantStructureHandler.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
