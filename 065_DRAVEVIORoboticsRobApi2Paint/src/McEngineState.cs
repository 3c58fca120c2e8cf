/*
 * Reports the McEngine state from the "rw/paint/mcenginestate" resource. It caches the last
 * McEngineStateItem, which comes from either a GET or a subscription notification, and raises the
 * changed event after each notification.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class McEngineState : ResourceBase<McEngineStateChangedEventArgs>
    {
        private McEngineStateItem _mcEngineStateItem;
        string _url = "rw/paint/mcenginestate";
        
        internal McEngineState(RwsTransport transport)
            : base(transport)
        {
        }

        /// <summary>
        /// Fetches only while nothing is cached; after that it returns the cached value, which
        /// changes only through GetStateAsync or a notification. The fetch runs on a pool thread
        /// and the getter blocks on Result, so failures surface as an AggregateException.
        /// </summary>
        public McEngineStateId State
        {
            get{

                if(_mcEngineStateItem == null)
                {
                    return System.Threading.Tasks.Task.Run(() => GetStateAsync()).Result;
                }

                return _mcEngineStateItem.State;
            } 
        }

        /// <summary>
        /// Always performs a GET and refreshes the cache.
        /// </summary>
        public async System.Threading.Tasks.Task<McEngineStateId> GetStateAsync()
        {
            AppState appState = await Transport.GetAppStateAsync(_url);
            
            ResourceState resourceState = appState.State as ResourceState;

            _mcEngineStateItem = ResourceStateToMcEngineStateItem(resourceState);

            return _mcEngineStateItem.State;
        }

        /// <summary>
        /// Takes the first "mcenginestate" resource, matched case-insensitively; a null state gives
        /// null.
        /// </summary>
        private McEngineStateItem ResourceStateToMcEngineStateItem(ResourceState resourceState)
        {
            if(resourceState != null)
            {
                resourceState.GetResource(_url);
                
                return new McEngineStateItem(
                    (from x in resourceState.Resources
                    where x.TypeName.Equals("mcenginestate", StringComparison.OrdinalIgnoreCase)
                    select x).FirstOrDefault<Resource>());
            }

            return null;
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = data.State as ResourceState;
            var resourceList =
                from x in resourceState.Resources
                where x.TypeName == "mcenginestate"
                select x;

            // The callback filters case-sensitively, and the conversion then matches
            // case-insensitively.
            if (resourceList.Count<Resource>() > 0)
            {
                _mcEngineStateItem = ResourceStateToMcEngineStateItem(resourceState);
                FireChangedEvent();
            }
        }

        /// <summary>
        /// When this is called after the callback has set the cache, State returns the cached value
        /// without a fetch.
        /// </summary>
        protected override McEngineStateChangedEventArgs GetEventArgs()
        {
            return new McEngineStateChangedEventArgs(this.State);
        }

        protected override string GetUrl()
        {
            return _url;
        }
    }
}
