/*
 * Tracks the paint cycle state, mapping the controller's six known state texts to CyclestateState
 * and anything else to Unknown. While a ResourceBase subscription is active, SubscriptionCallBack
 * keeps _state current and raises the changed event. Without a subscription, State and
 * GetStateAsync fetch the resource again on every call.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class Cyclestate : ResourceBase<CycleStateChangedEventArgs>
    {
        string _url = "rw/paint/cyclestate";
        CyclestateState _state;

        internal Cyclestate(RwsTransport transport)
            : base(transport)
        {

        }
        /// <summary>
        /// When not subscribed, this blocks the caller with Wait, so a failed fetch surfaces as an
        /// AggregateException.
        /// </summary>
        public CyclestateState State
        {
            get
            {
                if (IsSubscribed())
                {
                    return _state;
                }

                UpdateState().Wait();

                return _state;
            }
        }
        
        public async Task<CyclestateState> GetStateAsync()
        {
            if (IsSubscribed())
            {
                return _state;
            }

            await UpdateState();

            return _state;
        }

        public override async Task AddHandlerToChangedEvent(EventHandler<CycleStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await base.AddHandlerToChangedEvent(changed, token);
        }

        public override async Task RemoveHandlerToChangedEvent(EventHandler<CycleStateChangedEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await base.RemoveHandlerToChangedEvent(changed, token);
        }

        /// <summary>
        /// Reads the "cyclestate" resource from a fresh GET and replaces the cached value.
        /// </summary>
        private async Task UpdateState()
        {
            AppState appState = await GetAppStateAsync();
            ResourceState resourceState = appState.State as ResourceState;
            Resource resource = resourceState.GetResource("cyclestate");
            _state = GetCyclestateState(resource);
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = data.State as ResourceState;
            var resourceList =
                from x in resourceState.Resources
                where x.TypeName == "cyclestate"
                select x;

            if (resourceList.Count<Resource>() > 0)
            {
                // Mapping and firing run on a pool thread, so the notification thread does not
                // wait for handlers. An exception there stays inside that task and does not reach
                // the subscription.
                Task.Run(() =>
                {
                    try
                    {
                        _state = GetCyclestateState(resourceList.FirstOrDefault<Resource>());
                        FireChangedEvent();
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                });
            }
        }
        /// <summary>
        /// A missing or unrecognized "state" value maps to Unknown instead of throwing; "post_main"
        /// gives Post_main, while any other text gives Unknown.
        /// </summary>
        private static CyclestateState GetCyclestateState(Resource resource)
        {
            ResourceProperty resourceProperty = resource.GetResourceProperty("state");
            if (resourceProperty != null)
            {
                switch (resourceProperty.Value)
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
            string value = await GetSubscribeUrl(default(CancellationToken));
            return GetCyclestateState(resourceState.GetResourceBySelf(value));
        }
        /// <summary>
        /// Reads State: when IsSubscribed is true this is the value cached by the callback,
        /// otherwise it performs a blocking fetch.
        /// </summary>
        protected override CycleStateChangedEventArgs GetEventArgs()
        {
            return new CycleStateChangedEventArgs(this.State);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
