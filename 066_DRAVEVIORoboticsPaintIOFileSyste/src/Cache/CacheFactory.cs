using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    /// <summary>
    /// Creates the local caches of file services and keeps the list of them, by cache id.
    /// </summary>
    public class CacheFactory
    {
        private static CacheFactory _current;
        private static object _lock = new object();

        /// <summary>
        /// Every cache this process created (the git cache converter swaps the list).
        /// </summary>
        internal List<CacheFileService> m_cachefileServices = new List<CacheFileService>();

        /// <summary>
        /// A file of any cache was fetched or deleted by an update.
        /// </summary>
        public static event EventHandler<CacheFileChangedEventArgs> CacheFileChanged;

        private CacheFactory()
        {
        }

        public static CacheFactory Current
        {
            get
            {
                lock (_lock)
                {
                    if (_current == null)
                    {
                        _current = new CacheFactory();
                    }
                    return _current;
                }
            }
        }

        /// <summary>
        /// A cache of the file service in the local folder root, with the configured version log.
        /// It starts updating on <see cref="CacheFileService.Start"/>.
        /// </summary>
        public CacheFileService CreateLocalCache(FileService fileService, string name, string root, bool test)
        {
            CacheFileService cacheFileService = new CacheFileService(fileService, name, root, CacheType.Local, false, VersionLogFactory.Current.GetVersionLog(), test);
            Add(cacheFileService);
            return cacheFileService;
        }

        internal void Add(CacheFileService cacheFileService)
        {
            lock (_lock)
            {
                m_cachefileServices.Add(cacheFileService);
            }
        }

        public CacheFileService GetCacheFileService(string cacheId)
        {
            lock (_lock)
            {
                return m_cachefileServices.Find(service => service.CacheId == cacheId);
            }
        }

        public IList<CacheFileService> GetAll()
        {
            lock (_lock)
            {
                return new List<CacheFileService>(m_cachefileServices);
            }
        }

        /// <summary>
        /// Stops the cache, deletes its local folder and forgets it.
        /// </summary>
        public void DeleteCache(string cacheId)
        {
            CacheFileService cacheFileService = GetCacheFileService(cacheId);
            if (cacheFileService != null)
            {
                cacheFileService.Stop();
                cacheFileService.DeleteCache();
                lock (_lock)
                {
                    m_cachefileServices.Remove(cacheFileService);
                }
            }
        }

        internal static void OnCacheFileChanged(object sender, CacheFileChangedEventArgs e)
        {
            EventHandler<CacheFileChangedEventArgs> handler = CacheFileChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
