using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.IoSystem
{
    /// <summary>
    /// Instances sort by Name through IComparable, which is what lets the domain's signal list call
    /// Sort().
    /// </summary>
    public sealed class IoSignal : ResourceBase<IoSignalChangedEventArgs>, System.IComparable
    {
        private Resource _resource;

        /// <summary>
        /// Event that fires whenever the value of this IO Signal changes.
        /// </summary>
        public new event System.EventHandler<IoSignalChangedEventArgs> Changed
        {
            add
            {
                // The new accessors hide the base event, so handlers go through the base class's
                // add and remove helpers.
                AddHandlerToChangedEvent(value);
            }
            remove
            {
                RemoveHandlerToChangedEvent(value);
            }
        }
        internal IoSignal(RwsTransport transport, Resource resource) : base( transport)
        {
            _resource = resource;
            // Both the single-signal and the list-item resource types are accepted, because
            // signals are built from list pages.
            if (resource.TypeName != "ios-signal" && resource.TypeName != "ios-signal-li")
            {
                throw new RobApi2ClassException("Wrong type, expected ios-signal but found {0}", resource.TypeName);
            }

            Name = resource["name"];
            // The value is cached at construction, so Value reads make no request until a write or
            // a change event updates it.
            _value = resource["lvalue"];
            State = resource["lstate"];
            Type = resource["type"];
        }
        /// <summary>
        /// Name of the IO Signal
        /// </summary>
        public string Name
        {
            get;
            private set;
        }
        /// <summary>
        /// Type of the IO Signal
        /// </summary>
        public string Type
        {
            get;
            private set;
        }
        /// <summary>
        /// State of the IO Signal
        /// </summary>
        public string State
        {
            get;
            private set;
        }

        private string _value;

        /// <summary>
        /// Value of the IO Signal
        /// </summary>
        public string Value
        {
            get {
                return _value;
            }
            set
            {
                // Blocks the caller until the post completes; a failed post surfaces as an
                // AggregateException from Wait(). The post runs on the pool, so a caller on the
                // GUI thread does not wait for its own continuation.
                Task.Run(() => SetValue(value)).Wait();
            }
        }

        /// <summary>
        /// Callback function used by the abstract base class
        /// </summary>
        /// <param name="data"></param>
        protected override void SubscriptionCallBack(Parser.AppState data)
        {
           var resourceState = data.State as Parser.ResourceState;

            // Only "ios-signalstate-ev" resources count; a notification without any of them is
            // ignored.
            var stateList = IsIosSignalstateEv(resourceState);

          if (stateList.Count() > 0)
          {
            // Resolving the self link is async, so the update runs on the thread pool and the
            // event fires there, not on the callback's thread.
            Task.Run(async () =>
            {

              var id = await GetSelfLink();

              var signalState = resourceState.GetResourceBySelf(id);

              if (signalState != null)
              {
                // The cache is updated before the event is raised, so handlers reading Value see
                // the new value.
                _value = signalState.GetResourceProperty("lvalue").Value;
                FireChangedEvent();
              }
            });
          }
        }
    #region Functions used by the abstract base class
    protected override IoSignalChangedEventArgs GetEventArgs()
        {
            return new IoSignalChangedEventArgs(Value);
        }
        protected override string GetUrl()
        {
            return _resource.Self.Href;
        }
      #endregion

      #region Helpers

      // Get the state events that is resources of resourcestate
      private IEnumerable<Resource> IsIosSignalstateEv( ResourceState resourceState) {

        return from r in resourceState.Resources
            where r.TypeName
                .Equals("ios-signalstate-ev", System.StringComparison.OrdinalIgnoreCase)
 
            select r;
      }
        #endregion

        private async Task SetValue(string value)
        {
            var form = await GetFormByName("set");

            var dictionary = new Dictionary<string, string>();
            dictionary.Add("lvalue", value);
            // Each write also sends the state "unblock" along with the value.
            dictionary.Add("lstate", "unblock");

            var res = await Transport.PostAsync(form.Action, dictionary);

            // Force the cached_value to be updated even if event hasn't been received, but only
            // when the write was accepted.
            if (!IsSubscribed() && res.IsSuccessStatusCode)
                _value = value;
        }

        #region IComparable Members
        /// <summary>
        /// Standard implementation of IComparable interface.
        /// </summary>
        /// <param name="obj">IoSignal object to compare against.</param>
        /// <returns>0 equal object.</returns>
        int System.IComparable.CompareTo(object obj)
        {
            if (obj is IoSignal)
            {
                // Ordinal culture-sensitive string comparison; null names would throw here.
                return Name.CompareTo((obj as IoSignal).Name);
            }
            else
            {
                throw new System.ArgumentException("Object is not a " + this.GetType().Name);
            }
        }
        #endregion
    }
}
