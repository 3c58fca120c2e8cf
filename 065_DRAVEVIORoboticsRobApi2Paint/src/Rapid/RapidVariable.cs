/*
 * Reads, writes and watches one RAPID data value on the controller through the transport. Every
 * URL is built from a fixed prefix plus the variable path. GetValue caches the last read in a
 * field, and event arguments report that field. The first handler added opens an HTTP event
 * subscription, later handlers get the cached value at once, and removing the last handler closes
 * the subscription. Each matching notification triggers a background re-read followed by the
 * changed event.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid
{
    public class RapidVariable
    {
        /// <summary>
        /// Relative prefix shared by reads, writes and the subscription path; _url is appended to
        /// it.
        /// </summary>
        private string _baseURL = "rw/rapid/symbol/data/RAPID/";
        private string _url;
        private RwsTransport _transport;
        /// <summary>
        /// Last value read by GetValue; null until the first successful read.
        /// </summary>
        private string _value;
        private HttpEventSubscription _httpEventSubscription;

        protected event EventHandler<RapidVariableEventArgs> _changed;

        internal RapidVariable(string url, RwsTransport _transport)
        {
            _url = url;
            this._transport = _transport;
        }

        /// <summary>
        /// Only the first handler triggers SetupEvent. On cancellation that handler is removed
        /// again without an error; on any other failure it is removed, the exception is logged and
        /// then rethrown.
        /// </summary>
        public virtual async Task AddHandlerToChangedEvent(EventHandler<RapidVariableEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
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
                // Late subscribers get the cached value immediately, and only this new handler is
                // invoked.
                FireInitialEvent(changed);
            }
        }

        public virtual async Task RemoveHandlerToChangedEvent(EventHandler<RapidVariableEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            bool hadHandlers = IsSubscribed();
            _changed -= changed;
            // The server subscription is dropped only when this call removed the last handler; a
            // cancellation while removing it is swallowed.
            if (hadHandlers && _changed == null)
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
                }
            }
        }

        protected bool IsSubscribed()
        {
            return _changed != null && _changed.GetInvocationList().Count() > 0;
        }

        protected virtual async Task SetupEvent(CancellationToken token)
        {
            string subsUrl = GetSubscribeUrl();
            _httpEventSubscription = new HttpEventSubscription(subsUrl, SubscriptionCallBack);
            await _transport.AddSubscription(_httpEventSubscription, token);
        }

        private string GetSubscribeUrl()
        {
            // For _url "T_ROB1/user/reg1" this gives
            // "/rw/rapid/symbol/data/RAPID/T_ROB1/user/reg1;value"; SubscriptionCallBack matches
            // notifications against this same string.
            return "/" + _baseURL + _url + ";value";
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
            changed?.Invoke(this, GetEventArgs());
        }

        protected void SubscriptionCallBack(AppState data)
        {
            // Only notifications whose Self link ends with this variable's subscription path
            // count; the callback returns at once while the re-read and the event run on the
            // thread pool.
            Resource resource = (data.State as ResourceState).Resources
                       .Where(x => x.Self.Href.EndsWith(GetSubscribeUrl()))
                       .FirstOrDefault();
            if (resource != null)
            {
                Task.Run(async () =>
                {
                    await GetValue();
                    FireChangedEvent();
                });
            }
        }

        protected virtual void FireChangedEvent()
        {
            _changed?.Invoke(this, GetEventArgs());
        }

        private RapidVariableEventArgs GetEventArgs()
        {
            return new RapidVariableEventArgs(this, _value);
        }

        public async Task<string> GetValue()
        {
            // Looks up the resource named "RAPID/" plus the path; if it is absent the previously
            // cached value is returned unchanged.
            ResourceState resourceState = (await _transport.GetAppStateAsync(_baseURL + _url)).State as ResourceState;
            Resource resource = resourceState.GetResource("RAPID/" + _url);
            if (resource != null)
            {
                _value = resource.GetResourceProperty("value").Value;
            }
            return _value;
        }

        public async Task<bool> WriteValue(string value)
        {
            string url = _baseURL + _url + "?action=set";
            List<KeyValuePair<string, string>> content = new List<KeyValuePair<string, string>>();
            content.Add(new KeyValuePair<string, string>("value", value));

            // Posts the value as form field "value" with action=set, prints the response body to
            // the console on failure, and disposes the result before the status is returned.
            using (TransportResult res = await _transport.PostAsync(url, content))
            {
                if (!res.IsSuccessStatusCode)
                {
                    Console.WriteLine(await res.ReadContentAsync());
                }
                return res.IsSuccessStatusCode;
            }
        }
    }
}
