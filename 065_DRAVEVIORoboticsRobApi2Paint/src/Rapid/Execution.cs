/*
 * Tracks whether the controller's program is running, and sends start, stop and
 * reset-program-pointer requests. Execution caches the last known state in _state. The cache is
 * filled once in the background at construction, and again on demand through
 * GetExecutionStateAsync or whenever a subscription callback reports an execution resource. The
 * constructor and callback paths then call FireChangedEvent, whose arguments GetEventArgs builds
 * from the cache. GetExecutionState maps the reported text to ExecutionState. The command methods
 * fetch a named form, post fixed fields to its action and report whether the HTTP status was a
 * success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Rapid
{
    /// <summary>
    /// Event data pairing a symbol with its value as text; Name is read from the stored symbol on
    /// each access rather than copied.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(Symbol.RobSymbol symbol, string value)
        {
            this.Symbol = symbol;
            this.Value = value;
        }
        public Symbol.RobSymbol Symbol { get; private set; }
        public string Name { get { return this.Symbol.Name; } }
        public string Value { get; private set; }
    }
    public class Execution : ResourceBase<ExecutionStateEventArgs>
    {
        /// <summary>
        /// Holds the enum default until the constructor's background refresh finishes; later
        /// overwritten by UpdateState and by subscription callbacks.
        /// </summary>
        private ExecutionState _state;
        private string _url = "/rw/rapid/execution";

        internal Execution(RwsTransport transport)
            : base(transport)
        {
            // The first read runs on the thread pool, so the constructor returns before State
            // holds a fetched value; listeners are notified once the read completes.
            try
            {
                Task.Run(async () =>
                {
                    await UpdateState();
                    FireChangedEvent();
                });
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Returns the cached value only, without contacting the controller.
        /// </summary>
        public ExecutionState State
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Fetches and caches a fresh state but, unlike the constructor and subscription paths,
        /// does not raise the changed event.
        /// </summary>
        public async Task<ExecutionState> GetExecutionStateAsync()
        {
            return await UpdateState();
        }

        /// <summary>
        /// The same string is reused by ResourceToExecutionStateAsync to find the matching resource
        /// in an event by its self link.
        /// </summary>
        protected override Task<string> GetSubscribeUrl(System.Threading.CancellationToken token = default(System.Threading.CancellationToken))
        {
            return Task.FromResult("/rw/rapid/execution;ctrlexecstate");
        }

        /// <summary>
        /// Reads the base class's app state, picks the resource named "execution" and stores its
        /// mapped state before returning it.
        /// </summary>
        private async Task<ExecutionState> UpdateState()
        {
            var appState = await GetAppStateAsync();
            var resourceState = appState.State as Parser.ResourceState;
            var resource = resourceState.GetResource("execution");
            _state = GetExecutionState(resource);
            return _state;
        }

        protected override void SubscriptionCallBack(Parser.AppState data)
        {
            var resourceState = data.State as Parser.ResourceState;
            // Only events carrying a "rap-execution" or "rap-ctrlexecstate-ev" resource cause an
            // update; anything else is ignored.
            if (resourceState.Resources.Where(x=>x.TypeName == "rap-execution" || x.TypeName == "rap-ctrlexecstate-ev").Count() > 0)
            {
                // Runs off the callback thread; the state is taken from the event data itself, not
                // fetched again.
                Task.Run(async () =>
                {
                    _state = await ResourceToExecutionStateAsync(resourceState);
                    FireChangedEvent();
                });
            }
        }

        private async Task<ExecutionState> ResourceToExecutionStateAsync(Parser.ResourceState resourceState)
        {
            var resource = resourceState;
            var self = await GetSubscribeUrl();
            return GetExecutionState(resource.GetResourceBySelf(self));
        }

        /// <summary>
        /// Maps the "ctrlexecstate" property: "running" gives Running, "stopped" gives Stopped, and
        /// a missing property or any other text gives Unkown.
        /// </summary>
        private static ExecutionState GetExecutionState(Parser.Resource resource)
        {
            var p = resource.GetResourceProperty("ctrlexecstate");
            if (p != null)
            {
                switch (p.Value)
                {
                    case "stopped":
                        return ExecutionState.Stopped;
                    case "running":
                        return ExecutionState.Running;
                    default:
                        return ExecutionState.Unkown;
                }
            }

            return ExecutionState.Unkown;
        }

        /// <summary>
        /// Posts to the "start" form with continue mode, an endless cycle, no condition,
        /// breakpoints disabled and alltaskbytsp set to true.
        /// </summary>
        public async Task<bool> StartAsync()
        {
            var form = await GetFormByName("start");
            var formData = new List<KeyValuePair<string, string>>();

            formData.Add(new KeyValuePair<string, string>("regain", "continue"));
            formData.Add(new KeyValuePair<string, string>("execmode", "continue"));
            formData.Add(new KeyValuePair<string, string>("cycle", "forever"));
            formData.Add(new KeyValuePair<string, string>("condition", "none"));
            formData.Add(new KeyValuePair<string, string>("stopatbp", "disabled"));
            formData.Add(new KeyValuePair<string, string>("alltaskbytsp", "true"));

            // On a non-success status the reply is parsed and logged at debug level, and false is
            // returned instead of throwing.
            using (var res = await Transport.PostAsync(form.Action, formData))
            {
                if (res.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    var appResult = await res.ResultToAppState();
                    Logger.LogMessage(Severity.Debug, nameof(Execution), Convert.ToString(appResult));
                    return false;
                }
            }
        }

        public async Task<bool> StopAsync()
        {
            // Sends only stopmode "stop"; success and failure are reported the same way as in
            // StartAsync.
            var form = await GetFormByName("stop");
            var formData = new List<KeyValuePair<string, string>>();
            formData.Add(new KeyValuePair<string, string>("stopmode", "stop"));
            using (var res = await Transport.PostAsync(form.Action, formData))
            {
                if (res.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    var appResult = await res.ResultToAppState();
                    Logger.LogMessage(Severity.Debug, nameof(Execution), Convert.ToString(appResult));
                    return false;
                }
            }
        }

        /// <summary>
        /// Snapshot of the cached state at the moment the event is raised.
        /// </summary>
        protected override ExecutionStateEventArgs GetEventArgs()
        {
            return new ExecutionStateEventArgs(_state);
        }

        protected override string GetUrl()
        {
            return this._url;
        }

        public async Task<bool> ResetPPAsync()
        {
            // The reset form is posted with no fields at all.
            var form = await GetFormByName("resetpp");
            var formData = new List<KeyValuePair<string, string>>();
            using (var res = await Transport.PostAsync(form.Action, formData))
            {
                if (res.IsSuccessStatusCode)
                {
                    return true;
                }
                else
                {
                    var appResult = await res.ResultToAppState();
                    Logger.LogMessage(Severity.Debug, nameof(Execution), Convert.ToString(appResult));
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// Event data holding one ExecutionState; unlike ValueChangedEventArgs, its State has a public
    /// setter.
    /// </summary>
    public class ExecutionStateEventArgs : EventArgs
    {
        private ExecutionState _state;

        public ExecutionState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public ExecutionStateEventArgs(ExecutionState State)
        {
            _state = State;
        }
    }
}
