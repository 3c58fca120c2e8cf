using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2
{/// <summary>
    /// A abstract class that is used to "create" API usable in instances of DRAVEVIO robots for different features.
    /// </summary>
    public abstract class ResourceBase<TResourceEvent> where TResourceEvent : EventArgs
    {
        #region Backing fields

        /// <summary>
        /// Multicast delegate holding every handler of the changed event; null when none are
        /// attached, which IsSubscribed and the unsubscribe path rely on.
        /// </summary>
        private EventHandler<TResourceEvent> _changedHandlers;
        private RwsTransport _transport;
        /// <summary>
        /// Cached form state of the resource's action link, filled once by GetActions and reused
        /// for the subscribe form and for GetFormByName.
        /// </summary>
        private FormResourceState _formResource;
        /// <summary>
        /// Cached resource state fetched from GetUrl; GetActionLink and GetSelfLink share it, so
        /// only the first of them makes a request.
        /// </summary>
        private ResourceState _resource;
        /// <summary>
        /// The live subscription created by SetupEvent and handed to RemoveEvent when the last
        /// handler leaves.
        /// </summary>
        private HttpEventSubscription _httpEventSubscription;

        #endregion


        /// <summary>
        /// Lock-free accessors: each reads the current delegate, builds a combined or reduced copy
        /// and publishes it with CompareExchange.
        /// </summary>
        protected event EventHandler<TResourceEvent> _changed
        {
            add
            {
                var startValue = _changedHandlers;
                EventHandler<TResourceEvent> newValue;
                do
                {
                    newValue = startValue;
                    var result = (EventHandler<TResourceEvent>)Delegate.Combine(newValue, value);
                    // If another thread swapped the delegate since it was read, CompareExchange
                    // returns that newer value, which differs from newValue, so the loop retries
                    // on it; otherwise the swap stands and the loop ends.
                    startValue = Interlocked.CompareExchange(ref _changedHandlers, result, newValue);
                } while (startValue != newValue);
            }
            remove
            {
                var startValue = _changedHandlers;
                EventHandler<TResourceEvent> newValue;
                do
                {
                    newValue = startValue;
                    var result = (EventHandler<TResourceEvent>)Delegate.Remove(newValue, value);
                    startValue = Interlocked.CompareExchange(ref _changedHandlers, result, newValue);
                } while (startValue != newValue);
            }
        }

        internal ResourceBase(RwsTransport transport)
        {
            _transport = transport;
        }

        /// <summary>
        /// Callback handler for receiving subscriptions updates from websocket
        /// </summary>
        /// <param name="data"></param>
        protected abstract void SubscriptionCallBack(AppState data);

        internal RwsTransport Transport
        {
            get
            {
                return _transport;
            }
        }

        /// <summary>
        /// Subscribe to the EcentHandler.
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task AddHandlerToChangedEvent(EventHandler<TResourceEvent> changed, CancellationToken token = default(CancellationToken))
        {
            // Only the first handler opens a subscription; later handlers join it and get the
            // current state at once through FireInitialEvent.
            if (IsSubscribed())
            {
                _changed += changed;
                FireInitialEvent(changed);
                return;
            }

            // The handler is attached before setup so that callbacks arriving during
            // AddSubscription already reach it.
            _changed += changed;

            try
            {
                await SetupEvent(token);
            }
            catch (OperationCanceledException)
            {/*Ignore cancellation*/
                // A failed or cancelled setup takes back the handler it added; other exceptions
                // then propagate.
                _changed -= changed;
                return;
            }
            catch (Exception)
            {
                _changed -= changed;
                throw;
            }
        }

        /// <summary>
        /// Unsubscribe to the EventHandler
        /// </summary>
        /// <param name="changed"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public virtual async Task RemoveHandlerToChangedEvent(EventHandler<TResourceEvent> changed, CancellationToken token = default(CancellationToken))
        {
            var wasSubscribed = IsSubscribed();
            _changed -= changed;
            // The subscription is torn down only when handlers existed before and none remain, for
            // example when the last of two handlers is removed.
            if (!wasSubscribed || _changedHandlers != null)
                return;

            try
            {
                // Skips the transport call when no subscription was ever set up.
                if (_httpEventSubscription != null)
                    await RemoveEvent(token);
            }
            catch(OperationCanceledException)
            {
                /*Ignore cancellation*/
            }
        }

        private void FireInitialEvent(EventHandler<TResourceEvent> changed)
        {
            // Sent only to the new handler; the first handler, which goes through SetupEvent, gets
            // no such initial event here.
            changed?.Invoke(this, GetEventArgs());
        }

        protected virtual void FireChangedEvent()
        {
            // Broadcasts to all attached handlers with freshly built arguments.
            _changedHandlers?.Invoke(this, GetEventArgs());
        }

        protected async Task<AppState> GetAppStateAsync()
        {
            return await _transport.GetAppStateAsync(GetUrl());
        }

        protected Task<AppState> GetAppStateAsync(string url)
        {
            return _transport.GetAppStateAsync(url);
        }

        /// <summary>
        /// Two requests on first use: one for the resource to find its action link, one for that
        /// link's forms.
        /// </summary>
        private async Task GetActions()
        {
            if (_formResource != null )
                return;

            var state = await _transport.GetAppStateAsync(await GetActionLink());
            _formResource = state.State as FormResourceState;
        }

        private async Task<string> GetActionLink()
        {
            if (_resource == null)
            {
                var state = await _transport.GetAppStateAsync(GetUrl());
                _resource = state.State as ResourceState;
            }
            return _resource.Action.Href;
        }

        protected async Task<Form> GetFormByName(string formName)
        {
            await GetActions();
            // GetActions has filled _formResource before the form is looked up.
            return _formResource.GetForm(formName);
        }

        /// <summary>
        /// Builds the arguments for both the initial event and each broadcast.
        /// </summary>
        protected abstract TResourceEvent GetEventArgs();

        protected bool IsSubscribed()
        {
            // A non-null delegate always holds at least one target, so this is true exactly when
            // handlers are attached.
            return _changedHandlers != null && _changedHandlers.GetInvocationList().Count() > 0;
        }

        protected async Task<String> GetSelfLink()
        {
            if (_resource == null)
            {
                var state = await _transport.GetAppStateAsync(GetUrl());
                _resource = state.State as ResourceState;
            }

            return _resource.Self.Href;
        }

        private async Task RemoveEvent(CancellationToken token)
        {
            try
            {
                // Failures are logged here and then rethrown to the caller.
                await _transport.RemoveSubscription(_httpEventSubscription, token);
            }
            catch(Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        private async Task SetupEvent(CancellationToken token)
        {
            // Resolved before the subscription object exists, so a cancellation here leaves no
            // subscription behind.
            var url = await GetSubscribeUrl(token);
            // Updates from this subscription are passed to the subclass's SubscriptionCallBack.
            _httpEventSubscription = new HttpEventSubscription(url, SubscriptionCallBack);
            // Priority is set before AddSubscription so it goes out with the request.
            _httpEventSubscription.Priority = GetSubscriptionPriority();
            await _transport.AddSubscription(_httpEventSubscription, token);
        }

        protected virtual async Task<String> GetSubscribeUrl(CancellationToken token = default(CancellationToken))
        {
            if (_formResource == null)
            {
                // GetActions takes no token, so cancellation is checked only before and after it.
                token.ThrowIfCancellationRequested();
                await GetActions();
                token.ThrowIfCancellationRequested();
            }

            var form = _formResource.GetForm("subscribe");
            // The subscribe form's input field named "1" carries the URL to subscribe to.
            var field = form.GetFormField("1") as InputFormField;
            return field.Value;
        }

        /// <summary>
        /// Subscription priority sent with the resource; subclasses override it.
        /// </summary>
        protected virtual string GetSubscriptionPriority()
        {
            return "1";
        }

        /// <summary>
        /// Base address of the resource, used to fetch its state and, from that, its links and
        /// forms.
        /// </summary>
        protected abstract string GetUrl();
    }
}
