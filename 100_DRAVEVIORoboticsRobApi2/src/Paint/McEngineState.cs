using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Provides information of state in the Axis Computer program, for example, Idle and Deciding.
    /// </summary>
    public class McEngineState : ResourceBase<McEngineStateChangedEventArgs>
    {
        private string _url = @"rw/paint/mcenginestate";
        private McEngineStateItem _mcEngineStateItem;


        /// <summary>
        /// Import data type used for listening on Axis Computer states.
        /// </summary>
        /// <param name="transport">The transport</param>
        internal McEngineState(RwsTransport transport) : base(transport)
        {

        }

        /// <summary>
        /// Gets the current state of the Axis Computer program.
        /// </summary>
        public McEngineStateId State
        {
            get
            {
                // Until a first fetch or notification fills the cache, this makes a blocking call
                // to the server.
                if (null == _mcEngineStateItem)
                {
                    // Result blocks and wraps failures in AggregateException.
                    return Task.Run(() => GetStateAsync()).Result;
                }
                else
                {
                    // Once cached, this value changes only through GetStateAsync or a subscription
                    // notification.
                    return _mcEngineStateItem.State;
                }
            }
        }

        /// <summary>
        /// Get the state in asynchronous mode.
        /// </summary>
        /// <returns></returns>
        public async Task<McEngineStateId> GetStateAsync()
        {
            try
            {
                // ConfigureAwait(false) lets the blocking State getter wait without deadlocking on
                // a UI context.
                AppState state = await this.Transport.GetAppStateAsync(_url).ConfigureAwait(false);
                ResourceState resourceState = (ResourceState)state.State;
                _mcEngineStateItem = ResourceStateToMcEngineStateItem(resourceState);
                return _mcEngineStateItem.State;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null for a null resource state; otherwise wraps the first mcenginestate
        /// resource, which may itself be null.
        /// </summary>
        private McEngineStateItem ResourceStateToMcEngineStateItem(ResourceState resourceState)
        {
            if (resourceState != null)
            {
                // here, we loop through all the resources of type mcenginestate, and return the first one (which will be sufficient if we are subscribing)
                Resource gRes = resourceState.GetResource(_url);
                // Type names match ignoring case here, unlike the exact match in
                // SubscriptionCallBack.
                Resource mcEngineStateResource = resourceState.Resources.Where(x => x.TypeName.Equals("mcenginestate", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

                return new McEngineStateItem(mcEngineStateResource);
            }

            return null;
        }

        /// <summary>
        /// Method called by the base class when subscription data arrive.
        /// </summary>
        /// <param name="data">AppState data gotten from the web call (websocket).</param>
        protected override void SubscriptionCallBack(AppState data)
        {
            ResourceState resourceState = (ResourceState)data.State;
            var res = from c in resourceState.Resources where c.TypeName == "mcenginestate" select c;

            // Notifications without an mcenginestate resource leave the cache and listeners
            // untouched.
            if (res.Count() > 0)
            {
                _mcEngineStateItem = ResourceStateToMcEngineStateItem(resourceState);
                this.FireChangedEvent();
            }
        }

        /// <summary>
        /// Method required by the base class. Produces the event arguments from the property values.
        /// </summary>
        /// <returns></returns>
        protected override McEngineStateChangedEventArgs GetEventArgs()
        {
            // Reads the cache just set by SubscriptionCallBack, so no server call is made.
            return new McEngineStateChangedEventArgs(this.State);
        }

        /// <summary>
        /// This method is required by the base class.
        /// </summary>
        /// <returns></returns>
        protected override string GetUrl()
        {
            return this._url;
        }
    }
}
