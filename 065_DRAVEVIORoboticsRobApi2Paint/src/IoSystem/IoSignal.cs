/*
 * Wraps one I/O signal reached over an RWS transport and caches its name, type, state and value
 * from the resource it was built from. Reading Value returns the cached copy, and writing it posts
 * the new value to the signal's 'set' form. When a subscription delivers a signal-state event,
 * this signal's own resource is found by its self link on a worker task, the cached value is
 * refreshed from it, and Changed is raised.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.IoSystem
{
    public sealed class IoSignal : ResourceBase<IoSignalChangedEventArgs>, IComparable
    {
        private string _value;
        private Resource _ioResource;

        public event EventHandler<IoSignalChangedEventArgs> Changed
        {
            add { AddHandlerToChangedEvent(value); }
            remove { RemoveHandlerToChangedEvent(value); }
        }

        /// <summary>
        /// Accepts only resources typed ios-signal or ios-signal-li. Any other type throws before a
        /// property is copied.
        /// </summary>
        internal IoSignal(RwsTransport transport, Resource resource) : base(transport)
        {
            _ioResource = resource;
            if (resource.TypeName != "ios-signal" && resource.TypeName != "ios-signal-li")
            {
                throw new RobApi2ClassException("Wrong type, expected ios-signal but found {0}", resource.TypeName);
            }

            Name = resource["name"];
            // The initial value comes from lvalue. Later updates come from subscription events or
            // from successful writes made while not subscribed.
            _value = resource["lvalue"];
            State = resource["lstate"];
            Type = resource["type"];
        }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string State { get; private set; }

        /// <summary>
        /// The setter starts SetValue without awaiting it, so the assignment returns before the
        /// post finishes and its boolean result never reaches the caller.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { SetValue(value); }
        }

        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = (ResourceState) data.State;
            var ios = IsIosSignalstateEv(resourceState);

            if (ios.Count() > 0)
            {
                // Runs on a worker task because the self link is obtained asynchronously and this
                // callback is synchronous.
                Task.Run(async delegate
                {
                    // Picks the resource in this event that matches this signal's own link. If
                    // nothing matches, the result is null and nothing changes.
                    var resource = resourceState.GetResourceBySelf(await GetSelfLink());

                    if (resource != null)
                    {
                        _value = resource.GetResourceProperty("lvalue").Value;
                        FireChangedEvent();
                    }
                });
            }
        }

        protected override string GetSubscriptionPriority()
        {
            return "2";
        }

        protected override IoSignalChangedEventArgs GetEventArgs()
        {
            return new IoSignalChangedEventArgs(this);
        }

        protected override string GetUrl()
        {
            // Prefers the resource's self link. Without one, the path is built from the instance
            // name: instance 'DO1' gives rw/iosystem/signals/DO1.
            if (_ioResource.Self != null)
                return _ioResource.Self.Href;
            return "rw/iosystem/signals/" + _ioResource.InstanceName;
        }

        private IEnumerable<Resource> IsIosSignalstateEv(ResourceState resourceState)
        {
            return resourceState.Resources.AsQueryable().Where(
                delegate(Resource r)
                {
                    return r.TypeName.Equals("ios-signalstate-ev", StringComparison.OrdinalIgnoreCase);
                });
        }

        /// <summary>
        /// Sets value
        /// </summary>
        /// <param name="value">value</param>
        /// <returns></returns>
        public async Task<bool> SetValue(string value)
        {
            // Looks up the form named 'set' and posts to its action with lvalue as the only field.
            Form form = await GetFormByName("set");
            List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
            postData.Add(new KeyValuePair<string, string>("lvalue", value));
            using (var res = await Transport.PostAsync(form.Action, postData))
            {

                // When subscribed, the cached value is left for the event to update. When not, it
                // is set only if the post succeeded.
                if (!IsSubscribed() && res.IsSuccessStatusCode)
                {
                    _value = value;
                }
                var ret = res.IsSuccessStatusCode;
                // On a non-success status, the response body is logged at debug level and false is
                // returned.
                if (!ret)
                {
                    Logger.LogDebugMessage("lvalue", await res.ReadContentAsync(), Severity.Debug);
                    return false;
                }
                return ret;
            }
        }

        /// <summary>
        /// Orders signals by Name using string CompareTo, so sorting signals sorts them by name.
        /// Comparing with any other type throws ArgumentException.
        /// </summary>
        int IComparable.CompareTo(object obj)
        {
            if (obj is IoSignal)
            {
                return this.Name.CompareTo((obj as IoSignal).Name);
            }
            else
                throw new ArgumentException("Object is not a " + GetType().Name);
        }
    }
}
