/*
 * Loads the controller's mastership resources on first use and then keeps them. Cfg, Motion and
 * Rapid pick entries out of that list by name. The list comes from a blocking read of
 * /rw/mastership and holds one MastershipResource per resource in the returned state. Each entry
 * shares this domain's transport.
 */
namespace DRAVEVIO.Robotics.RobApi2.Mastership
{
    using System;
    using Parser;
    using System.Collections.Generic;
    using System.Linq;

    public class MastershipDomain
    {
        private IEnumerable<MastershipResource> _mastershipResources = null;
        private object _lockObject = new object();
        private RwsTransport _transport;

        internal MastershipDomain(RwsTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Each named property returns null when no resource with that name, compared
        /// case-insensitively, is in the list.
        /// </summary>
        public MastershipResource Cfg
        {
            get
            {
                return MastershipResources.FirstOrDefault(x => x.Name.Equals("Cfg", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public MastershipResource Motion
        {
            get
            {
                return MastershipResources.FirstOrDefault(x => x.Name.Equals("Motion", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public MastershipResource Rapid
        {
            get
            {
                return MastershipResources.FirstOrDefault(x => x.Name.Equals("rapid", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        /// <summary>
        /// The lock makes concurrent first readers share one fetch; if SetupMastershipResource
        /// throws, the field stays null and the next read tries again.
        /// </summary>
        internal IEnumerable<MastershipResource> MastershipResources
        {
            get
            {
                lock (_lockObject)
                {
                    if (_mastershipResources == null)
                    {
                        _mastershipResources = SetupMastershipResource();
                    }

                    return _mastershipResources;
                }
            }
        }

        private IEnumerable<MastershipResource> SetupMastershipResource()
        {
            try
            {
                List<MastershipResource> result = new List<MastershipResource>();
 
                AppState appState = null;
                try
                {
                    // Blocks on the async call through Result, so a failure surfaces wrapped in an
                    // AggregateException, which is logged and rethrown.
                    appState = _transport.GetAppStateAsync("/rw/mastership").Result;

                }
                catch(Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }

                // A null state, or one that is not a ResourceState, yields an empty list, which is
                // cached like any other result and not fetched again.
                if (appState != null)
                {
                    var state = appState.State as ResourceState;
                    if (state != null)
                    {
                        foreach (var res in state.Resources)
                        {
                            result.Add(new MastershipResource(_transport, res));
                        }
                    }
                }
                return result.ToList();

            }catch(Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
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
