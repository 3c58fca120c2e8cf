/*
 * Caches the controller's I/O signals as IoSignal objects behind a lock on the list.
 * GetSignalsAsync fetches every page of the signal list on first use, and GetIoSignalAsync
 * searches that full cache. GetIoSignalNoLoadAsync fetches a single signal by name, and only when
 * it is not already cached. Both paths add to the same list, but only the full load sets the
 * loaded flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.IoSystem
{
    public class IoSystemDomain
    {
        private RwsTransport _transport;
        private List<IoSignal> _signals = new List<IoSignal>();
        /// <summary>
        /// Set only after a full paged load; fetching single signals leaves it false.
        /// </summary>
        private bool _fullListLoaded;

        internal IoSystemDomain(RwsTransport _transport)
        {
            this._transport = _transport;
        }

        /// <summary>
        /// Loads the full list only once, so signals added later on the
        /// controller are not picked up after that load.
        /// </summary>
        public async Task<IEnumerable<IoSignal>> GetSignalsAsync()
        {
            if (!_fullListLoaded)
            {
                lock (_signals)
                {
                    _signals.Clear();
                }
                await GetSignalList("rw/iosystem/signals");
                _fullListLoaded = true;
            }

            // Returns the cached list itself rather than a copy, so later additions from other
            // lookups show through.
            return _signals;
        }

        /// <summary>
        /// Follows the Next link recursively, so later pages are appended before this one. The list
        /// is sorted again after every page, so it ends in IoSignal's default order.
        /// </summary>
        private async Task GetSignalList(string href)
        {
            List<IoSignal> signals = new List<IoSignal>();
            var transportResult = await _transport.GetAppStateAsync(href);
            var ResourceState = transportResult.State as Parser.ResourceState;
            if (ResourceState != null)
            {
                foreach (var resource in ResourceState.Resources)
                {
                    signals.Add(new IoSignal(_transport, resource));
                }

                if (ResourceState.HasNext())
                {
                    await GetSignalList(ResourceState.Next);
                }
            }

            lock (_signals)
            {
                _signals.AddRange(signals);
                _signals.Sort();
            }
        }

        public async Task<IoSignal> GetIoSignalAsync(string name)
        {
            await GetSignalsAsync();
            lock (_signals)
            {
                // Case-insensitive name match; null if no cached signal has that name.
                return _signals.Where(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }
        }

        public async Task<IoSignal> GetIoSignalNoLoadAsync(string name)
        {
            IoSignal sig;
            lock (_signals)
            {
                sig = _signals.Where(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            }

            if (sig == null)
            {
                // Asks the controller for that one signal. Every returned resource is cached, and
                // the last one becomes the result.
                string href = "/rw/iosystem/signals/" + name;
                var transportResult = await _transport.GetAppStateAsync(href);
                var resourceState = transportResult.State as Parser.ResourceState;
                if (resourceState != null)
                {
                    foreach (var resource in resourceState.Resources)
                    {
                        sig = new IoSignal(_transport, resource);
                        lock (_signals)
                        {
                            _signals.Add(sig);
                        }
                    }
                    if (resourceState.HasNext())
                    {
                        await GetSignalList(resourceState.Next);
                    }
                }
            }
            // Null when neither the cache nor the controller had the signal.
            return sig;
        }
    }
}
