/*
 * Caches a connected controller's data-access tag list and option names in a ControllerCacheData
 * object, which the base cache class reads and replaces through the CacheData property.
 * OnUpdateCache does nothing unless the controller is connected and has a data server. When it
 * does run, it starts a tag browse whose callback stores the returned tags, and it copies the
 * controller's options into a new list. Options is exposed to the rest of the assembly as a
 * read-only view, or as null when no options were stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5
{
    public class ControllerCache : CacheBase
    {
        private IRC5Controller m_Controller;
        private ControllerCacheData m_CacheData = new ControllerCacheData();

        internal IList<string> Options
        {
            get
            {
                // Null when no update has copied options yet, for example because the controller
                // was never connected or reported no options.
                if (m_CacheData.Options == null)
                    return null;
                else
                    return m_CacheData.Options.AsReadOnly();
            }
        }

        public ControllerCache(string cachePath, IRC5Controller controller) : base(cachePath)
        {
            m_Controller = controller;
        }

        protected override void OnUpdateCache()
        {
            if (m_Controller.Connected && m_Controller.DataServer != null)
            {
                Logger.Internal.LogDebugMessage(m_Controller.Name, "Started caching DataAccessTags");

                // Browse the tags
                m_Controller.DataServer.BrowseTags(null, OnBrowseTagsComplete);

                // Store the options on our cache data object
                if (m_Controller.Options != null)
                    m_CacheData.Options = new List<string>(m_Controller.Options);
            }
        }

        private void OnBrowseTagsComplete(PluginAPI.Servers.IDataServer server, IEnumerable<PluginAPI.Servers.TagMetadata> tags, PluginAPI.Servers.SearchResult result)
        {
            // Remember the tags
            m_CacheData.DataAccessTags = tags.ToList();

            Logger.Internal.LogDebugMessage(m_Controller.Name, "Finished caching DataAccessTags - returned {0} tags", tags.Count());
        }

        protected override CacheData CacheData
        {
            get
            {
                return m_CacheData;
            }
            set
            {
                m_CacheData = value as ControllerCacheData;
            }
        }
    }
}
