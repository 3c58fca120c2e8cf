/*
 * Pairs each plugin with the GUI selector it supplies, and keeps those pairs in a list that can be
 * looked up by plugin. A pair's plugin is fixed when the pair is built, but its selector can be
 * swapped later. A lookup by plugin scans the list from the start.
 */
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.DefaultSelectors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Selector
{
    /// <summary>
    /// A Plugin that is paired with a Selector
    /// </summary>
    internal class PluginAndSelector
    {
        #region variables
        private RobViewPluginBase m_RobViewPluginBase;
        private IBaseGUISelector m_selector;
        #endregion
        #region construction
        internal PluginAndSelector(RobViewPluginBase RobViewPluginBase, IBaseGUISelector selector)
        {
            m_RobViewPluginBase = RobViewPluginBase;
            m_selector = selector;
        }
        #endregion
        #region properties
        public RobViewPluginBase RobViewPluginBase
        {
            get
            {
                return m_RobViewPluginBase;
            }
        }

        public IBaseGUISelector Selector
        {
            get
            {
                return m_selector;
            }
            // Lets a pair's selector be replaced, or set to null, without rebuilding the pair.
            set
            {
                m_selector = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// A collection of Plugins and their Selectors
    /// </summary>
    internal class PluginAndSelectorColletion : List<PluginAndSelector>
    {
        #region properties
        /// <summary>
        /// Returns null rather than throwing when the plugin has no pair, so callers must check the
        /// result.
        /// </summary>
        internal PluginAndSelector this[RobViewPluginBase plugin]
        {
            get
            {
                return FindPlugin(plugin);
            }
        }
        #endregion
        #region private methods
        private PluginAndSelector FindPlugin(RobViewPluginBase plugin)
        {
            foreach (PluginAndSelector anElem in this)
            {
                // The first pair whose plugin compares equal wins, so a plugin added twice only
                // ever yields its earlier entry.
                if (anElem.RobViewPluginBase == plugin)
                    return anElem;
            }
            return null;
        }
        #endregion
    }
}
