using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;


namespace DRAVEVIO.Robotics.Paint.RobView
{
    /// <summary>
    /// Holds all plugins and tracks which one is currently active.
    /// </summary>
    public class PluginList : List<RobViewPluginBase>
    {
        private RobViewPluginBase m_ActivePlugin = null;

        public PluginList()
            : base()
        {
        }

        /// <summary>
        /// Case-insensitive match through ToLower. Returns the first match, or null if none. Both
        /// the argument and every plugin Name must be non-null.
        /// </summary>
        public RobViewPluginBase FindPluginByName(String name)
        {
            foreach (object o in this)
            {
                if (((RobViewPluginBase)o).Name.ToLower() == name.ToLower())
                    return (RobViewPluginBase)o;
            }
            return null;
        }

        /// <summary>
        /// Return the number of plugins that has been loaded so far.
        /// </summary>
        /// <returns>Number of plugins already loaded.</returns>
        public int NumberOfLoadedPlugins()
        {
            int i = 0;
            foreach (object o in this)
            {
                if (((RobViewPluginBase)o).Loaded)
                    i++;
            }
            return i;

        }

        internal RobViewPluginBase CurrentActivePlugin 
        {
            get
            {
                return m_ActivePlugin;
            }
            // Setting the active plugin deactivates every other plugin. Setting null deactivates
            // all of them.
            set 
            { 
                m_ActivePlugin = value;
                DeactivateAllOtherPlugins();
            }
        }

        /// <summary>
        /// Deactivates all other plugins referred to by this PluginList, with the exception of the current active plugin.
        /// </summary>
        private void DeactivateAllOtherPlugins()
        {
            foreach (RobViewPluginBase plugin in this)
            {
                // Each deactivation is isolated so one failing plugin does not stop the rest.
                // Plugins whose PluginBase is null are skipped.
                try
                {
                    if (plugin != null && plugin != m_ActivePlugin && plugin.PluginBase != null)
                    {
                        plugin.Deactivate();
                    }
                }
                catch (Exception e) { Logger.Internal.LogException(e); }
            }
        }
    }
}
