using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Mastership
{
    /// <summary>
    /// Mastership state as defined in RWS (master's guide 3HAC050941-001 Revision:R5B).
    /// </summary>
    public class MastershipDomain
    {
        /// <summary>
        /// Filled on the first successful load and reused afterwards. A failed or timed-out load is
        /// not kept, so the next access tries again.
        /// </summary>
        private IEnumerable<MastershipResource> _mastershipResources;
        private RwsTransport _transport;
        private object _lockObject = new object();

        internal MastershipDomain(RwsTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// These lookups are case-insensitive and return null when the controller lists no matching
        /// resource.
        /// </summary>
        public MastershipResource Cfg =>
            MastershipResources.FirstOrDefault(x => x.Name.Equals("Cfg", StringComparison.OrdinalIgnoreCase));

        public MastershipResource Motion =>
            MastershipResources.FirstOrDefault(x => x.Name.Equals("Motion", StringComparison.OrdinalIgnoreCase));

        public MastershipResource Rapid =>
            MastershipResources.FirstOrDefault(x => x.Name.Equals("rapid", StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The lock makes sure only one thread runs the blocking setup. Later callers get the
        /// cached result.
        /// </summary>
        internal IEnumerable<MastershipResource> MastershipResources
        {
            get
            {
                lock (_lockObject)
                {
                    if (_mastershipResources == null)
                    {
                        var loaded = SetupMastershipResource();
                        if (loaded == null)
                        {
                            return Enumerable.Empty<MastershipResource>();
                        }
                        _mastershipResources = loaded;
                    }

                    return _mastershipResources;
                }
            }
        }

        /// <summary>
        /// Waits at most 5000 ms for the list. On timeout or failure null is returned, and the
        /// list still being filled is never handed out.
        /// </summary>
        private IEnumerable<MastershipResource> SetupMastershipResource()
        {
            ManualResetEvent getResourcesHandle = new ManualResetEvent(false);

            var resources = new List<MastershipResource>();
            Task.Run(() =>
            {
                try
                {
                    AppState appState = null;

                    try
                    {
                        // Blocking on Result wraps a failure in AggregateException.
                        appState = _transport.GetAppStateAsync("/rw/mastership").Result;
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                        throw;
                    }

                    if (appState != null)
                    {
                        var resourceState = appState.State as ResourceState;
                        if (resourceState != null)
                        {
                            foreach (var resource in resourceState.Resources)
                            {
                                resources.Add(new MastershipResource(_transport, resource));
                            }
                        }
                    }
                    // The handle is signalled only on success. After an exception the caller waits
                    // out the full timeout.
                    getResourcesHandle.Set();
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
            // The return value of WaitOne tells a complete list apart from a timeout.
            return getResourcesHandle.WaitOne(5000) ? resources : null;
        }
    }

    internal class MastershipEventArgs : EventArgs
    {
        internal IEnumerable<MastershipResource> Resource { get; private set; }

        internal MastershipEventArgs(IEnumerable<MastershipResource> mastershipResources)
        {
            Resource = mastershipResources;
        }
    }
}
