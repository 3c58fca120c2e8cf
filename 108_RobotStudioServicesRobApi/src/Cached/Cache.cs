/*
 * Gives connection-scoped access to controller details: system-info XML, RobotWare version and
 * RAPID task names are each handed to an AsyncCache as a factory, and all three are reset after
 * the connection reports it is disconnected. RobDataCache separately keeps string values read by
 * URL for ten seconds each. It drops the whole store once the most recently fetched entry has
 * expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.Cached
{
    public class RobCachedInformation
    {
        private RobControllerConnection _conn;

        private AsyncCache<String> _infoXml;
        private AsyncCache<RobMediaVersion> _robotWareVersion;
        private AsyncCache<IEnumerable<String>> _taskNames;

        public RobCachedInformation(RobControllerConnection conn)
        {
            _conn = conn;

            _infoXml = new AsyncCache<string>(
                () => _conn.Controller.GetControllerInfoXml(RobControllerInfoType.SystemInfo));

            _robotWareVersion = new AsyncCache<RobMediaVersion>(
                () => _conn.Controller.GetVersionInfo());

            // ToList materializes the names, so the stored enumerable does not rerun the Select
            // over the task objects every time it is enumerated.
            _taskNames = new AsyncCache<IEnumerable<String>>(async () =>
            {
                return (await _conn.Rapid.GetTasks()).Select(task => task.Name).ToList();
            });

            _conn.ConnectionStateChangedInternal += ResetOnConnectionStateChange;
        }

        public Task<string> GetControllerSystemInfoXmlAsync()
        {
            return _infoXml.GetValueAsync();
        }

        public Task<RobMediaVersion> GetRobotWareVersionAsync()
        {
            return _robotWareVersion.GetValueAsync();
        }

        public Task<IEnumerable<string>> GetTaskNamesAsync()
        {
            return _taskNames.GetValueAsync();
        }

        /// <summary>
        /// Runs on every connection state change but resets only after a disconnect, awaiting the
        /// three caches one after another in this order.
        /// </summary>
        private async void ResetOnConnectionStateChange(object sender,EventArgs e)
        {
            if (_conn.IsConnected == false)
            {
                await _infoXml.ResetAsync();
                await _robotWareVersion.ResetAsync();
                await _taskNames.ResetAsync();
            }
        }
    }

    public class RobDataCache
    {
        struct Data
        {
            public DateTime Expires;
            public String Value;
        }

        private RobControllerConnection _conn;

        private readonly TimeSpan _expiration = new TimeSpan(0, 0, 10);
        private Dictionary<string, Data> _cache = new Dictionary<string, Data>(StringComparer.OrdinalIgnoreCase);
        private readonly object _lock = new object();
        /// <summary>
        /// Holds the expiry of the most recently fetched entry. It starts at MinValue, and the
        /// Count check below keeps an empty store from being cleared.
        /// </summary>
        private DateTime _allExpires = DateTime.MinValue;

        public RobDataCache(RobControllerConnection conn)
        {
            _conn = conn;
        }

        public async Task<String> TryGet(String url)
        {
            var now = DateTime.Now;

            lock (_lock)
            {
                // Empties the store once the newest entry has expired. For example, fetches at t=0
                // s and t=5 s leave _allExpires at 15 s, so a call at 16 s clears both entries.
                if (_cache.Count > 0 && now > _allExpires)
                {
                    _cache.Clear();
                }
            }

            Data entry;
            bool found;
            lock (_lock)
            {
                found = _cache.TryGetValue(url, out entry);
            }
            // A miss or an entry older than ten seconds triggers a fetch. The lock is not held
            // across the await, so concurrent misses for the same URL each fetch and the later
            // write wins.
            if (found == false || now > entry.Expires)
            {
                var exp = now.Add(_expiration);

                entry = new Data
                {
                    Expires = exp,
                    Value = await _conn.RobData.TryGetValue(url).ConfigureAwait(continueOnCapturedContext: false)
                };
                lock (_lock)
                {
                    _cache[url] = entry;
                    _allExpires = exp;
                }
            }

            return entry.Value;
        }
    }
}
