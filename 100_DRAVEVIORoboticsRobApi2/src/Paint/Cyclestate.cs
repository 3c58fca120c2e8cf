/*
 * Keeps the paint cycle state of the rw/paint/cyclestate resource as a CyclestateState value
 * cached in _state. When nothing is subscribed, reading State fetches the resource and blocks
 * until it arrives. When subscribed, the base class passes pushed data to SubscriptionCallBack,
 * which stores the new value and then raises the changed event. GetEventArgs reads State, so
 * handlers receive whatever the callback has just cached.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Provides information about the cyclestate resource
    /// </summary>
    public class Cyclestate : ResourceBase<CycleStateChangedEventArgs>
    {
        /// <summary>
        /// The resource path, handed to the base class through GetUrl.
        /// </summary>
        string _url = @"rw/paint/cyclestate";
        /// <summary>
        /// Cached state, written by UpdateState and by the subscription callback and read by State;
        /// it stays at the enum default until one of them runs.
        /// </summary>
        CyclestateState _state;

        internal Cyclestate(RwsTransport transport) : base(transport)
        {

        }

        /// <summary>
        /// Checks the current cyclestate
        /// </summary>
        public CyclestateState State
        {
            get
            {
                // While subscribed, the callback keeps _state current, so no request is sent.
                if (IsSubscribed())
                {
                    return _state;
                }
                else
                {
                    // Blocks the calling thread until the fetch finishes; a failure reaches the
                    // caller wrapped in an AggregateException from Wait.
                    UpdateState().Wait();
                    return _state;
                }
            }
        }

        /// <summary>
        /// Add a handler to the changed event
        /// </summary>
        /// <param name="changed">The handler to add</param>
        public async override System.Threading.Tasks.Task AddHandlerToChangedEvent(EventHandler<CycleStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await base.AddHandlerToChangedEvent(changed, token);

        }

        /// <summary>
        /// Remove a handler from the changed event
        /// </summary>
        /// <param name="changed">The handler to remove</param>
        public async override System.Threading.Tasks.Task RemoveHandlerToChangedEvent(EventHandler<CycleStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await base.RemoveHandlerToChangedEvent(changed, token);
        }

        /// <summary>
        /// Gets the current cycle state
        /// </summary>
        private async Task UpdateState()
        {
            try
            {
                // ConfigureAwait(false) lets the continuation run off the caller's context, which
                // the blocking Wait in State depends on.
                AppState state = await GetAppStateAsync().ConfigureAwait(false);
                ResourceState resourceState = (ResourceState)state.State;
                Resource resource = resourceState.GetResource("cyclestate");
                _state = GetCyclestateState(resource);
            }
            catch (Exception ex)
            {
                // The exception is logged here and then rethrown unchanged to the caller.
                Logger.LogException(ex);
                throw;
            }
        }


        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = (ResourceState)data.State;
            var res = from c in resourceState.Resources where c.TypeName == "cyclestate" select c;

            if (res.Count() > 0)
            {
                // Mapping and event raising run on the thread pool, so the callback returns
                // without waiting for handlers.
                Task.Run(async () =>
                {
                    try
                    {
                        // _state is set before FireChangedEvent so that GetEventArgs, reading
                        // State while subscribed, gives handlers the new value.
                        _state = GetCyclestateState(res.FirstOrDefault());
                        this.FireChangedEvent(); ;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                });
            }
        }

        private static CyclestateState GetCyclestateState(Resource resource)
        {
            // A missing state property gives Unknown, and so does any text not listed below.
            ResourceProperty rp = resource.GetResourceProperty("state");
            if (rp != null)
            {
                switch (rp.Value)
                {
                    case "mc_main":
                        return CyclestateState.Mc_main;
                    case "pre_main":
                        return CyclestateState.Pre_main;
                    case "in_module":
                        return CyclestateState.In_module;
                    case "post_main":
                        return CyclestateState.Post_main;
                    case "inhibited":
                        return CyclestateState.Inhibited;
                    case "idle":
                        return CyclestateState.Idle;
                    default:
                        return CyclestateState.Unknown;
                }
            }
            return CyclestateState.Unknown;
        }

        private async Task<CyclestateState> ResourceToCyclestateState(ResourceState resourceState)
        {
            try
            {
                string id = await GetSubscribeUrl();
                Resource sub = resourceState.GetResourceBySelf(id);

                return GetCyclestateState(sub);
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override CycleStateChangedEventArgs GetEventArgs()
        {
            // While subscribed this returns the cached value; otherwise State performs a blocking
            // fetch.
            return new CycleStateChangedEventArgs(State);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
