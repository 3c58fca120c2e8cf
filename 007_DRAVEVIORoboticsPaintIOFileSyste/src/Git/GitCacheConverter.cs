/*
 * Switches cache file services between the plain kind and the Git-watching kind, and rebuilds the
 * factory's service list from the results. Call BeforeGitCacheConverter first, which starts an
 * empty list and clears the factory's list. Then call Convert once for each service, and finish
 * with AfterGitCacheConverter.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local;


namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    public class GitCacheConverter
    {
        internal static List<CacheUpdater> _cachesBuffer = new List<CacheUpdater>();
        /// <summary>
        /// Held for the whole of Convert, so concurrent calls neither convert at once nor
        /// interleave their appends to _list.
        /// </summary>
        private static object _lockConverter = new object();
        private static List<CacheFileService> _list= new List<CacheFileService>();

        public static void BeforeGitCacheConverter()
        {
            _list = new List<CacheFileService>();
            CacheFactory.Current.m_cachefileServices = null;

        }
        public static void AfterGitCacheConverter()
        {
            // The services passed to Convert since BeforeGitCacheConverter, converted or not,
            // form the factory list.
            CacheFactory.Current.m_cachefileServices =  _list;
        }

        /// <summary>
        /// Returns the replacement when a swap happens and null otherwise. Either way, the service
        /// to keep (the new one or the unchanged one) is appended to _list.
        /// </summary>
        public static CacheFileService Convert( bool gitWatcherOn,CacheFileService cacheFileService)
        {
            lock (_lockConverter)
            {
                if (cacheFileService.Cache.GetType() == typeof(LocalCache) ||
                    cacheFileService.Cache.GetType() == typeof(GitLocalCache))
                {
                    // Spins without pausing until the cache reports no update in progress, and
                    // only then is the old service disposed.
                    do { } while (cacheFileService.IsUpdating);

                    // The exact type tests mean only a plain CacheFileService becomes a
                    // GitFileService, and only a GitFileService goes back; other subclasses are
                    // left as they are.
                    if (gitWatcherOn && cacheFileService.GetType() == typeof(CacheFileService))
                    {
                        // The same exclusion list instance is read before Dispose and assigned to
                        // the replacement. The replacement reuses the old service's file service,
                        // id, root and test flag, and starts its cache at once.
                        var list = cacheFileService.GetExclusionFilter;
                        cacheFileService.Dispose();
                        cacheFileService = new GitFileService(cacheFileService.FileService, cacheFileService.CacheId,
                            cacheFileService.Root, CacheType.Local, true, cacheFileService.Test);
                        cacheFileService.GetExclusionFilter = list;

                        _list.Add(cacheFileService);
                        return cacheFileService;
                    }
                    else if (!gitWatcherOn && cacheFileService.GetType() == typeof(GitFileService))
                    {
                        var list = cacheFileService.GetExclusionFilter;
                        cacheFileService.Dispose();
                        cacheFileService = new CacheFileService(cacheFileService.FileService,
                                                                      cacheFileService.Cache.ReplicaId,
                                                                      cacheFileService.Root, CacheType.Local, true, cacheFileService.Test);
                        cacheFileService.GetExclusionFilter = list;
                        _list.Add(cacheFileService);
                        return cacheFileService;
                    }

                    _list.Add(cacheFileService);
                    return null;

                }
                _list.Add(cacheFileService);
                return null;
            }
        }

   }
}
