/*
 * Starts registered cache updaters on a shared task scheduler at regular checks. A one-shot timer
 * fires as soon as the type is first used and scans the list under its lock. It then re-arms
 * itself for 500 ms after each scan ends, so scans never overlap. An updater starts only when it
 * is not Running and both its last successful update and its last run are over a minute old;
 * otherwise it is told how many seconds remain.
 */
using DRAVEVIO.Robotics.Paint.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
    internal class CacheUpdaterScheduler
    {

        private static TaskScheduler _scheduler;
        public static TimeSpan _interval;
        static List<CacheUpdater> _caches;
        static System.Threading.Timer _cacheUpdateTimer;


        static CacheUpdaterScheduler()
        {
            _scheduler = new LimitedConcurrencyLevelTaskScheduler(5);
            _interval = new TimeSpan(0,1,0);
            _caches = new List<CacheUpdater>();
            // A period of -1 turns off repetition, because the callback re-arms the timer itself.
            _cacheUpdateTimer = new System.Threading.Timer(CheckAndRunCahceUpdate, null, 0, -1);
        }

        private static void CheckAndRunCahceUpdate(object obj)
        {
            lock (_caches)
            {
                foreach (CacheUpdater cacheUpdater in _caches)
                {
                    if (!cacheUpdater.Running)
                    {
                        if (cacheUpdater.LastSuccessUpdate + _interval < DateTime.Now &&
                            cacheUpdater.LastRunTime + _interval < DateTime.Now)
                        {
                            // Set under the lock before queuing, so the next tick skips this
                            // updater instead of starting it a second time.
                            cacheUpdater.Running = true;
                            Task.Factory.StartNew(cacheUpdater.CacheUpdaterThread,
                               System.Threading.CancellationToken.None,
                               TaskCreationOptions.None,
                               _scheduler
                               );
                        }
                        else
                        {
                            // Seconds until the last run is one interval old; for example, a last
                            // run at 10:00:00 checked at 10:00:45 gives 15.
                            TimeSpan t = (cacheUpdater.LastRunTime + _interval) - DateTime.Now;
                            cacheUpdater.UpdateTime(t.TotalSeconds);
                        }
                    }
                }
            }
            _cacheUpdateTimer.Change(500, -1);
        }

        public static void AddCache(CacheUpdater cacheUpdater)
        {
            // Shares the lock with the timer scan, so the list never changes while it is being
            // enumerated; Contains keeps an updater from being added twice.
            lock (_caches)
            {
                if (!_caches.Contains(cacheUpdater))
                {
                    _caches.Add(cacheUpdater);
                }
            }
        }

        public static void RemoveCache(CacheUpdater cacheUpdater)
        {
            lock (_caches)
            {
                if (_caches.Contains(cacheUpdater))
                {
                    _caches.Remove(cacheUpdater);
                }
            }
        }
    }
}
