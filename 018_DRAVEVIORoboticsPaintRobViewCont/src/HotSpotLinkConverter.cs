using System.Collections.Generic;
using System.ComponentModel;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.HotSpot
{
    /// <summary>
    /// Offers "Plugin: name" for every loaded plugin as a HotSpot link; any other text may still
    /// be typed, and is handed to the active plugin on a click.
    /// </summary>
    public class HotSpotLinkConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var links = new List<string>();
            IRobView api = PluginAPI.RobView.API;
            if (api != null && api.Plugins != null)
            {
                foreach (IPlugin plugin in api.Plugins.GetPluginApps())
                    links.Add("Plugin: " + plugin.Name);
            }
            return new StandardValuesCollection(links);
        }
    }
}
