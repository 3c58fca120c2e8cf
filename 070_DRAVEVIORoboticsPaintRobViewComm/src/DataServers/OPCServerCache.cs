using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
    /// <summary>
    /// Class that takes care of caching the DA-tags for the OPCServer.
    /// </summary>
    public class OPCServerCache : CacheBase, IDisposable
    {
        private CacheData _cacheData = new CacheData();
        private OPCServer _server;
        private bool _disposed;
        private bool m_BrowseComplete = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="OPCServerCache"/> class.
        /// </summary>
        /// <param name="cachePath">cachePath for the cache file</param>
        /// <param name="server"></param>
        public OPCServerCache(string cachePath, OPCServer server)
            : base(cachePath)
        {
            _server = server;
        }

        /// <summary>
        /// Called whan the server has connected, will run browe-tags.
        /// </summary>
        protected override void OnUpdateCache()
        {
            // When the server is not connected, nothing is browsed and the cached tags stay as
            // they were.
            if (_server.DataAccessStatus == ServerState.Connected)
            {
                // Reset before the browse starts, so a flag left true by an earlier run cannot end
                // the wait below at once.
                m_BrowseComplete = false;
                Internal.LogDebugMessage(_server.Name, "Started caching DataAccessTags");
                _server.BrowseTags(null, this.OnBrowseTagsComplete);
                // Blocks the calling thread until OnBrowseTagsComplete sets the flag, checking
                // every 500 ms, so the method returns only after the tag list is stored.
                while (!m_BrowseComplete)
                {
                    System.Threading.Thread.Sleep(500);
                }
            }
        }

        /// <summary>
        /// Callback for Browsing tags.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="tags">An enumerable of found tags</param>
        /// <param name="result">The Search Result</param>
        private void OnBrowseTagsComplete(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServer server, System.Collections.Generic.IEnumerable<DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.TagMetadata> tags, DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.SearchResult result)
        {
            // Replaces the whole tag list with a list copy of the browse result.
            _cacheData.DataAccessTags = tags.ToList();
            Internal.LogDebugMessage(_server.Name, "Finished caching DataAccessTags - returned {0} tags", tags.Count());
            // Set last, so the waiting loop resumes only after the list and log entry are done.
            m_BrowseComplete = true;
        }

        protected override CacheData CacheData
        {
            get
            {
                return _cacheData;
            }
            set
            {
                _cacheData = value;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here and do nothing more.
            if (_disposed) return;
            _disposed = true;
        }

        #endregion
    }
}
