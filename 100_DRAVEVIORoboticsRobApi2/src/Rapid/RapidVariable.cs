/*
 * Wraps one RAPID data symbol on the controller: it reads the symbol's value, writes a new one,
 * and delivers change events to handlers. Adding the first handler opens a transport subscription
 * on the symbol's ;value URL. Later handlers only get an immediate event with the cached value.
 * Removing the last handler closes the subscription. Each notification for this symbol triggers a
 * fresh GetValue and then a changed event to all handlers.
 */
namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Parser;

    public class RapidVariable
    {
        /// <summary>
        /// Symbol path relative to _baseURL; the read, write and subscribe URLs are all built from
        /// it.
        /// </summary>
        private string _url;
        private string _baseURL = "rw/rapid/symbol/data/RAPID/";
        private RwsTransport _transport;
        /// <summary>
        /// Last value read by GetValue; null until the first successful read, and the value
        /// reported by initial and changed events.
        /// </summary>
        private string _value;
        private HttpEventSubscription _httpEventSubscription;

        protected event EventHandler<RapidVariableEventArgs> _changed;

        internal RapidVariable(string url, RwsTransport _transport)
        {
            _url = url;
            this._transport = _transport;
        }

        public virtual async Task AddHandlerToChangedEvent(EventHandler<RapidVariableEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            // If setup is cancelled, the handler is dropped without an error; any other failure
            // drops it, logs and rethrows.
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
                // The new handler gets the cached value at once, which may be null if no read has
                // happened yet.
                FireInitialEvent(changed);
            }
        }

        public virtual async Task RemoveHandlerToChangedEvent(EventHandler<RapidVariableEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            bool wasSubscribed = IsSubscribed();
            _changed -= changed;

            // Only the change from subscribed to no handlers tears down the subscription; a
            // cancellation during removal is swallowed.
            if (wasSubscribed && _changed == null)
            {
                try
                {
                    if (_httpEventSubscription != null) await RemoveEvent(token);
                }
                catch (OperationCanceledException) { }
            }
        }

        protected bool IsSubscribed()
        {
            return _changed != null && _changed.GetInvocationList().Count() > 0;
        }

        protected virtual async Task SetupEvent(CancellationToken token)
        {
            var url = GetSubscribeUrl();
            _httpEventSubscription = new HttpEventSubscription(url, SubscriptionCallBack);
            await _transport.AddSubscription(_httpEventSubscription, token);
        }

        /// <summary>
        /// For example, a _url of T/M/x gives /rw/rapid/symbol/data/RAPID/T/M/x;value.
        /// </summary>
        private string GetSubscribeUrl()
        {
            return string.Concat("/", _baseURL, _url, ";value");
        }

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


        private void FireInitialEvent(EventHandler<RapidVariableEventArgs> changed)
        {
            if (changed != null)
            {
                changed(this, GetEventArgs());
            }
        }

        protected void SubscriptionCallBack(AppState data)
        {
            var state = data.State as ResourceState;
            // Acts only on a resource whose href ends with this variable's subscribe URL.
            var search = state.Resources.Where(x => x.Self.Href.EndsWith(GetSubscribeUrl())).FirstOrDefault();
            if (search != null)
            {
                // The read and the event run on a pool thread, so failures there never reach the
                // notification's caller.
                Task.Run(async () =>
                {
                    await GetValue();
                    FireChangedEvent();
                });
            }
        }

        protected virtual void FireChangedEvent()
        {
            if (_changed != null)
            {
                _changed(this, GetEventArgs());
            }
        }

        private RapidVariableEventArgs GetEventArgs()
        {
            return new RapidVariableEventArgs(this, _value);
        }

        /// <summary>
        /// Reads from the base URL plus the symbol path and looks up the resource RAPID/ plus that
        /// path; if none matches, the previous cached value is returned unchanged.
        /// </summary>
        public async Task<string> GetValue()
        {
            AppState rapidTask = await _transport.GetAppStateAsync(_baseURL + _url);
            var resourceState = rapidTask.State as ResourceState;
            var found = resourceState.GetResource("RAPID/" + _url);

            if (found != null)
            {
                _value = found.GetResourceProperty("value").Value;
            }
            return _value;
        }

        /// <summary>
        /// Posts the value as a form field with action=set and reports only whether the reply had a
        /// success status.
        /// </summary>
        public async Task<bool> WriteValue(string value)
        {
            var url = _baseURL + _url + "?action=set";
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("value", value);

            using (var res = await _transport.PostAsync(url, parameters))
            {
                return res.IsSuccessStatusCode;
            }
        }
    }
}
