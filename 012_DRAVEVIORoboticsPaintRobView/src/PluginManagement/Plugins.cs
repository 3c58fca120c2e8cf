/*
 * Gives plugins access to the host's plugin list through IPlugins, reading MainForm.theRobView on
 * every call instead of keeping its own state. Lookup by name goes through FindPluginByName, and
 * activation calls the plugin's Activate with this object as the caller. Failures are logged and
 * become false or null rather than being thrown to the calling plugin.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginManagement
{
    class Plugins : IPlugins
    {
        #region IPlugins Members

        public IList<IPlugin> GetPluginApps()
        {
            List<IPlugin> plugins = new List<IPlugin>();

            // The items are copied into a new list, so the read-only view returned does not follow
            // later changes to the host's plugin list.
            foreach (RobViewPluginBase plugin in MainForm.theRobView.Plugins)
            {
                plugins.Add(plugin);
            }

            return plugins.AsReadOnly();
        }

        public bool ActivatePlugin(string pluginName, PluginAPI.Plugins.ActivationData activationData)
        {
            try
            {
                RobViewPluginBase plugin = MainForm.theRobView.Plugins.FindPluginByName(pluginName);

                if (plugin != null)
                {
                    plugin.Activate(this, activationData);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            // Reached when no plugin has that name or when the lookup or Activate threw.
            return false;
        }

        public bool ActivatePlugin(IPlugin plugin, PluginAPI.Plugins.ActivationData activationData)
        {
            try
            {
                if (plugin != null)
                {
                    plugin.Activate(this, activationData);
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            return false;
        }

        public IPlugin GetPluginByName(string pluginName)
        {
            try
            {
                return MainForm.theRobView.Plugins.FindPluginByName(pluginName);
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
            }

            // A null result can mean either that no plugin matched or that the lookup threw and
            // was logged.
            return null;
        }

        public IPlugin GetActivePlugin()
        {
            return MainForm.theRobView.ActivePlugin;
        }

        #endregion
    }
}
