/*
 * Sends numbered paint commands to the robot controller's web service and pairs each one with the
 * result that arrives later. The constructor starts a background task that reads the command
 * resource, finds its subscribe form and registers an HTTP event subscription. The outcome of that
 * setup is stored in a completion source, which every send awaits first. A send PUTs the command
 * number and its argument fields, reads back the serial the controller assigned, and parks a
 * completion source under that serial. Results arrive through the subscription callback or through
 * one poll right after registration, and both feed the same matching routine, while a single
 * shared timer cancels whatever is still waiting when it fires.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class Command : IDisposable
    {
        /// <summary>
        /// Raised after each batch of results from the subscription callback, once the waiting
        /// commands in that batch have been completed.
        /// </summary>
        private event EventHandler<CommandChangedEventArgs> _changed;

        private string _url = "rw/paint/command";

        private RwsTransport _transport;

        /// <summary>
        /// Completed once by the constructor's background task: true when the subscription is
        /// registered, false when setup threw, including on cancellation of its 20 s token. Both
        /// sends and Dispose await it.
        /// </summary>
        private TaskCompletionSource<Boolean> _setupEventSource = new TaskCompletionSource<Boolean>();

        /// <summary>
        /// Maps each controller-assigned serial to the source its sender awaits. It is also the
        /// lock for every access, since the send path, the subscription callback and the timer can
        /// run on different threads.
        /// </summary>
        private Dictionary<String, TaskCompletionSource<CommandResult>> _commandsAwaitingResult = new Dictionary<string, TaskCompletionSource<CommandResult>>();

        private FormResourceState _formResource;
        private ResourceState _selfResource;
        private HttpEventSubscription _httpEventSubscription;
        private System.Threading.Timer _timer;

        private bool _disposed = false;

        internal Command(RwsTransport transport)
        {
            this._transport = transport;

            Task.Run(async () =>
            {
                try
                {
                    // The 20000 ms token is checked between setup steps and passed on to
                    // AddSubscription.
                    CancellationTokenSource source = new CancellationTokenSource(20000);
                    await SetupEvent(source.Token);
                    _setupEventSource.SetResult(true);
                }
                catch (Exception e)
                {
                    _setupEventSource.SetResult(false);
                    Logger.LogException(e);
                }
            });

            // Created stopped, with due time and period both -1. ExecuteCommandAsync arms it only
            // after registering a serial.
            _timer = new System.Threading.Timer(CheckForOldCommandResult, null, -1, -1);
        }

        internal RwsTransport Transport
        {
            get { return _transport; }
        }

        public async Task<CommandResult> ExecuteCommandAsync(CommandId id, params object[] args)
        {
            //Wait for eventSubscribe before proceeding
            var eventSetupResult = (await _setupEventSource.Task);
            if (!eventSetupResult)
            {
                throw new RobApi2Exception("Error when setting up command result event");
            }

            // At most ten arguments, matching the ten fixed argument fields the request carries
            // whenever args is given.
            if (args != null && args.Length > 10)
            {
                throw new RobApi2Exception("to many args");
            }

            Dictionary<string, string> content = new Dictionary<string, string>();
            content.Add("number", ((int)id).ToString());

            if (args != null)
            {
                for (int i = 1; i <= args.Length; i++)
                {
                    // Field names are zero padded to two digits, e.g. the third argument goes out
                    // as "arg03"; numbers go out with a decimal point under any culture, e.g. 12.5.
                    content.Add("arg" + i.ToString("00"), Convert.ToString(args[i - 1], System.Globalization.CultureInfo.InvariantCulture));
                }

                // Unused slots are sent as "0": with two args, arg01 and arg02 hold the values and
                // arg03 to arg10 hold "0". When args is null, only number is sent.
                for (int i = args.Length + 1; i <= 10; i++)
                {
                    content.Add("arg" + i.ToString("00"), "0");
                }
            }

            TransportResult result = await Transport.PutAsync("/rw/paint/command?action=send", content);

            if (result.IsSuccessStatusCode)
            {
                var appState = await result.ResultToAppState();
                var resourceState = appState.State as ResourceState;
                // The reply carries the serial the controller gave this command, and later results
                // are matched on it.
                var resourceStateSerial = resourceState.Resources.Where(x => x.TypeName.Equals("paint-command-serial")).FirstOrDefault();

                string commandSerial = resourceStateSerial.GetResourceProperty("serial").Value;
                var taskCompletionSource = new TaskCompletionSource<CommandResult>();

                // Registered before the follow-up poll below, so a result that reaches either path
                // from now on finds its entry.
                lock (_commandsAwaitingResult)
                {
                    _commandsAwaitingResult.Add(commandSerial, taskCompletionSource);
                }

                // One timer serves all pending commands. Each send restarts it at 20000 ms, and
                // when it fires, every command still waiting is cancelled, not just the oldest.
                _timer.Change(20000, -1); // time out after 20 s

                // Pick up a result whose event arrived before the serial was registered.
                CheckCommandsWaitingForResult(await GetResults());

                // Completes with the matched result, or throws TaskCanceledException if the timer
                // cancelled the source.
                return await taskCompletionSource.Task;
            }

            // A non-success status from the PUT yields null rather than an exception.
            return null;
        }

        // timeout implemented since no use after 20 s, to wake up limited queue
        private void CheckCommandsWaitingForResult(List<CommandResult> resultList)
        {
            lock (_commandsAwaitingResult)
            {
                // Walks from the last index down, so removing the current entry does not disturb
                // the indices still to be visited. Skip(i) reaches the i-th entry in enumeration
                // order.
                for (int i = _commandsAwaitingResult.Count - 1; i >= 0; i--)
                {
                    var item = _commandsAwaitingResult.Skip(i).FirstOrDefault();

                    // Matched on Serial. An entry with no result in this list stays waiting.
                    var resultItem = resultList.Where(x => x.Serial == item.Key).FirstOrDefault();

                    if (resultItem != null)
                    {
                        _commandsAwaitingResult.Remove(item.Key);
                        item.Value.SetResult(resultItem);
                    }
                }

                // stop timer if no more commands awaiting result
                if (_commandsAwaitingResult.Count == 0)
                {
                    // stop timer
                    _timer.Change(-1, -1);
                }
            }
        }

        // called from timer, timeout occured for one or more commands
        private void CheckForOldCommandResult(object state)
        {
            lock (_commandsAwaitingResult)
            {
                for (int i = _commandsAwaitingResult.Count - 1; i >= 0; i--)
                {
                    var item = _commandsAwaitingResult.Skip(i).FirstOrDefault();

                    _commandsAwaitingResult.Remove(item.Key);
                    // Cancelling makes the sender's await throw TaskCanceledException, and the
                    // loop empties the dictionary.
                    item.Value.SetCanceled();
                }
            }

            // stop timer
            _timer.Change(-1, -1);
        }

       // get serials from commandresult
        private async Task<List<CommandResult>> GetResults()
        {
            var resultList = new List<CommandResult>();

            // Polls the command resource once. Only resources of type "command", in any case,
            // become results, and a failed GET yields an empty list.
            TransportResult result = await Transport.GetAsync(_url);

            if (result.IsSuccessStatusCode)
            {
                var appState = await result.ResultToAppState();
                var resourceState = appState.State as ResourceState;

                foreach (Resource resource in resourceState.Resources.Where(x => x.TypeName.Equals("command", StringComparison.InvariantCultureIgnoreCase)))
                {
                    resultList.Add(new CommandResult(resource));
                }
            }

            return resultList;
        }

        // get URL for subscription of event command result
        private async Task GetActions()
        {
            // Both lookups are cached: first the command resource, then the form behind its action
            // link, which holds the subscribe form.
            if (_selfResource == null)
            {
                AppState state = await _transport.GetAppStateAsync(_url);
                _selfResource = state.State as ResourceState;
            }

            if (_formResource == null)
            {
                AppState state = await _transport.GetAppStateAsync(_selfResource.Action.Href);
                _formResource = state.State as FormResourceState;
            }
        }

        // remove eventy subcription
        private async Task RemoveEvent(CancellationToken token)
        {
            try
            {
                await _transport.RemoveSubscription(this._httpEventSubscription, token);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Rethrown after logging, so the caller's task still sees the failure.
                throw;
            }
        }

        // create eventy subcription
        private async Task SetupEvent(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            await GetActions();

            token.ThrowIfCancellationRequested();
            var method = this._formResource.GetForm("subscribe");
            // The value of field "1" is handed to HttpEventSubscription together with the callback
            // that handles incoming event data.
            var field = method.GetFormField("1") as InputFormField;
            _httpEventSubscription = new HttpEventSubscription(field.Value, SubscriptionCallBack);

            // Callbacks can start from here on, before any serial is registered. The poll in
            // ExecuteCommandAsync covers results that came first.
            await _transport.AddSubscription(this._httpEventSubscription, token);
        }

        // get event subscription information
        private void SubscriptionCallBack(AppState data)
        {
            var resourceState = data.State as ResourceState;
            // Only entries of type "commandresult-entry" count. A notification with none neither
            // completes commands nor raises _changed.
            var items = resourceState.Resources.Where(x => x.TypeName == "commandresult-entry");

            if (items.Count() > 0)
            {
                List<CommandResult> tmpResults = new List<CommandResult>();
                foreach (var item in items)
                {
                    tmpResults.Add(new CommandResult(item));
                }
                // Waiting senders are completed before listeners hear of the batch.
                CheckCommandsWaitingForResult(tmpResults);
                FireChangedEvent(tmpResults);
            }
        }

        private void FireChangedEvent(List<CommandResult> resultList)
        {
            if (_changed != null)
            {
                _changed(this, new CommandChangedEventArgs(resultList));
            }
        }

        /// <summary>
        /// Releases the timer and removes the event subscription once setup has finished.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && _timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                if (disposing)
                {
                    // Removal runs in the background and first awaits setup, so disposing while
                    // setup is still running removes a subscription that is registered later. If
                    // setup failed, there is nothing to remove.
                    Task.Run(async () =>
                    {
                        try
                        {
                            if (await _setupEventSource.Task)
                            {
                                await RemoveEvent(CancellationToken.None);
                            }
                        }
                        catch (Exception)
                        {
                            // RemoveEvent has already logged the error.
                        }
                    });
                }

                // Set even when disposing is false, so later calls do nothing.
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
