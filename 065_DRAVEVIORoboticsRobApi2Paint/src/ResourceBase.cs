using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Abstract ResourceBase class. All items in the RW-Api tree are derived from this class..
    /// </summary>
    public abstract class ResourceBase<TResourceEvent> 
        where TResourceEvent : EventArgs
    {
        RwsTransport _transport = null;
        FormResourceState _formResource = null;
        protected ResourceState _resourceState = null;
        HttpEventSubscription _httpEventSubscription = null;
        /// <summary>
        /// An event raised when a resource changes.
        /// </summary>
        protected event EventHandler<TResourceEvent> _changed;

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="transport"></param>
        internal ResourceBase(RwsTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Returns the HttpTransport object associated to this class. Internal use only.
        /// </summary>
        internal RwsTransport Transport
        {
            get
            {
                return this._transport;
            }
        }

        #region Event functions
        /// <summary>
        /// Add a compare method as a changed eventhandler.
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token">CancellationToken to cancel</param>
        public virtual async Task AddHandlerToChangedEvent(EventHandler<TResourceEvent> changed, CancellationToken token = default(CancellationToken))
        {
            // The first handler triggers the server subscription. Later handlers get an immediate
            // initial event built from cached state.
            if (!IsSubscribed())
            {
                _changed += changed;
                try
                { 
                    await SetupEvent(token); 
                }
                catch (OperationCanceledException)
                {
                    _changed -= changed;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    _changed -= changed;
                    throw;
                }
            }
            else
            {
                _changed += changed;
                // The initial event is invoked only on the new handler and not on the existing
                // ones.
                FireInitialEvent(changed);
            }
        }

        /// <summary>
        /// Remove a compare method as a changed eventhandler.
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token">CancellationToken to cancel</param>
        public virtual async Task RemoveHandlerToChangedEvent(EventHandler<TResourceEvent> changed, CancellationToken token = default(CancellationToken))
        {
            // Subscription state is captured before removal, so RemoveEvent runs only when the
            // last handler goes away.
            bool hasSubscribers = IsSubscribed();
            _changed -= changed;
            if (hasSubscribers && _changed == null)
            {
                try
                {
                    if (_httpEventSubscription != null)
                    {
                        await RemoveEvent(token);
                    }
                }
                catch (OperationCanceledException)
                {
                    //User cancellation. There is not much we can do about it.
                }
                
            }
        }

        private void FireInitialEvent(EventHandler<TResourceEvent> changed)
        {
            if (changed != null)
            {
                changed(this, GetEventArgs()); 
            }
        }
        #endregion

        protected async Task<AppState> GetAppStateAsync()
        {
            return await _transport.GetAppStateAsync(GetUrl());
        }

        /// <summary>
        /// The action form resource is fetched once and cached for the lifetime of this object.
        /// </summary>
        private async Task GetActions()
        {
            if (_formResource == null)
            {
                string actionLink = await GetActionLink();
                AppState appState = await _transport.GetAppStateAsync(actionLink);

                _formResource = appState.State as FormResourceState;
            }
        }

        /// <summary>
        /// The self resource state is cached on first use and shared with GetSelfLink, so later
        /// changes to its links are not seen.
        /// </summary>
        protected virtual async Task<string> GetActionLink()
        {
            if (_resourceState == null)
            {
                AppState appState = await _transport.GetAppStateAsync(GetUrl());
                _resourceState = appState.State as ResourceState;
            }
            return _resourceState.Action.Href;
        }

        /// <summary>
        /// Gets a Form resource by its name
        /// </summary>
        /// <returns></returns>
        protected async Task<Form> GetFormByName(string formName)
        {
            await GetActions();
            return _formResource.GetForm(formName);
        }

        protected bool IsSubscribed()
        {
            return (_changed != null) && ((_changed.GetInvocationList().Count()) > 0);
        }

        /// <summary>
        /// Get the selflink (Not overridable).
        /// </summary>
        /// <returns></returns>
        protected async Task<string> GetSelfLink()
        {
            if (_resourceState == null)
            {
                AppState appState = await _transport.GetAppStateAsync(GetUrl());
                _resourceState = appState.State as ResourceState;
            }
            return _resourceState.Self.Href;
        }

        /// <summary>
        /// Removes the event subscription of this resource.
        /// </summary>
        /// <param name="token">CancellationToken to cancel</param>
        private async Task RemoveEvent(CancellationToken token)
        {
            try
            {
                await _transport.RemoveSubscription(_httpEventSubscription, token);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        protected virtual async Task SetupEvent(CancellationToken token)
        {
            string subscribeUrl = await GetSubscribeUrl(token);
            // SubscriptionCallBack is the callback for notifications from this subscription.
            _httpEventSubscription = new HttpEventSubscription(subscribeUrl, SubscriptionCallBack);

            _httpEventSubscription.Priority = GetSubscriptionPriority();
            await _transport.AddSubscription(_httpEventSubscription, token);
        }


        /// <summary>
        /// Subclasses override this to change the subscription priority, which is sent as a string.
        /// </summary>
        protected virtual string GetSubscriptionPriority()
        {
            return "1";
        }
        /// <summary>
        /// Returns the subscription url taken from the 'subscribe' form of this resource.
        /// </summary>
        /// <param name="token">CancellationToken to cancel</param>
        /// <returns></returns>
        protected virtual async Task<string> GetSubscribeUrl(CancellationToken token = default(CancellationToken))
        {
            if (_formResource == null)
            {
                token.ThrowIfCancellationRequested();
                await GetActions();
                token.ThrowIfCancellationRequested();
            }
            // The subscribe URL is the value of field "1" on the "subscribe" form. If that form or
            // field is missing, this fails.
            return ((_formResource.GetForm("subscribe").GetFormField("1") as InputFormField).Value);
        }

        /// <summary>
        /// Method used to call all eventhandlers referring to a resource change.
        /// </summary>
        protected virtual void FireChangedEvent()
        {
            if (_changed != null)
            {
                _changed(this, GetEventArgs());
            }
        }

        protected abstract void SubscriptionCallBack(AppState data);
        protected abstract TResourceEvent GetEventArgs();
        protected abstract string GetUrl();
    }
}
