using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Cache
{
    /// <summary>
    /// What a server or device cache keeps: the tags last browsed. Subclasses add their own data.
    /// </summary>
    public class CacheData
    {
        private List<TagMetadata> _dataAccessTags = new List<TagMetadata>();

        public List<TagMetadata> DataAccessTags
        {
            get { return _dataAccessTags; }
            set { _dataAccessTags = value ?? new List<TagMetadata>(); }
        }
    }

    /// <summary>
    /// A cache kept in an XML file, so that what a server or device offered is known while it is
    /// not connected. <see cref="UpdateCache"/> lets the subclass refresh the data, then saves it.
    /// </summary>
    public abstract class CacheBase
    {
        private readonly string _cachePath;
        private readonly object _lock = new object();
        private bool _loaded;

        /// <param name="cachePath">The folder the cache file is kept in, e.g. "&lt;machine&gt;\&lt;server&gt;\Cache\".</param>
        protected CacheBase(string cachePath)
        {
            _cachePath = string.IsNullOrEmpty(cachePath) ? cachePath : Path.Combine(cachePath, "Cache.xml");
        }

        /// <summary>The file the cache is kept in.</summary>
        public string CachePath
        {
            get { return _cachePath; }
        }

        /// <summary>The cached data; the subclass holds the instance of its own data type.</summary>
        protected abstract CacheData CacheData { get; set; }

        /// <summary>Refreshes <see cref="CacheData"/> from the server or device.</summary>
        protected abstract void OnUpdateCache();

        /// <summary>
        /// The tags last browsed, read from the cache file the first time if no update ran yet.
        /// </summary>
        public IList<TagMetadata> DataAccessTags
        {
            get
            {
                Load();
                CacheData data = CacheData;
                return data != null ? data.DataAccessTags : new List<TagMetadata>();
            }
        }

        /// <summary>
        /// Refreshes the cache and saves it to the cache file; a failure is logged.
        /// </summary>
        public void UpdateCache()
        {
            lock (_lock)
            {
                try
                {
                    Load();
                    OnUpdateCache();
                    Save();
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }
        }

        protected void Load()
        {
            lock (_lock)
            {
                if (_loaded)
                {
                    return;
                }
                _loaded = true;
                CacheData data = CacheData;
                if (data == null || string.IsNullOrEmpty(_cachePath) || !File.Exists(_cachePath))
                {
                    return;
                }
                try
                {
                    using (var stream = File.OpenRead(_cachePath))
                    {
                        CacheData = (CacheData)new XmlSerializer(data.GetType()).Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogDebugMessage("Cache", "Cache file {0} could not be read - {1}", _cachePath, ex.Message);
                }
            }
        }

        private void Save()
        {
            CacheData data = CacheData;
            if (data == null || string.IsNullOrEmpty(_cachePath))
            {
                return;
            }
            string folder = Path.GetDirectoryName(_cachePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var stream = File.Create(_cachePath))
            {
                new XmlSerializer(data.GetType()).Serialize(stream, data);
            }
        }
    }
}
