/*
 * Sends numbered paint commands to the controller and turns the result the controller reports
 * later into the awaited CommandResult. ExecuteCommandAsync builds the form parameters and, under
 * _semaphore, may take RAPID mastership around the PUT. It then reads the serial the controller
 * assigned and registers a TaskCompletionSource keyed by that serial. A result subscription, set
 * up lazily on first use, feeds SubscriptionCallBack, which completes matching waiters under the
 * lock on _commandsAwaitingResult and raises the changed event. A one-shot timer cancels every
 * pending waiter if no result arrives within 20 seconds of the last registration, and ids 1 and 2
 * skip all of this and only request or release mastership.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;
using DRAVEVIO.Robotics.RobApi2.Paint.Mastership;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    public class Command : IDisposable
    {
        /// <summary>
        /// Ids in this list are sent without taking mastership first; any other id causes a
        /// mastership request unless RAPID mastership is already held (see NeedToRequestMaster).
        /// </summary>
        private readonly List<int> _commandWhitelist = new List<int> { 101, 102, 106, 303, 306, 315, 780, 781, 782, 789 };
        private bool _disposed;
        private string _url = "rw/paint/command";
        private FormResourceState _formResource;
        private HttpEventSubscription _httpEventSubscription;
        private ResourceState _selfResource;
        /// <summary>
        /// _semaphore serializes the mastership request, the PUT and the release across concurrent
        /// ExecuteCommandAsync calls; _semaphoreSetupEvnet serializes subscription setup.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private SemaphoreSlim _semaphoreSetupEvnet = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Holds true once the result subscription is in place and false before setup or after a
        /// failed attempt; while a setup runs it holds an incomplete task.
        /// </summary>
        private TaskCompletionSource<bool> _setupEventSource;
        /// <summary>
        /// Created stopped; armed for 20 s each time a command starts waiting, and stopped again
        /// once no waiter remains.
        /// </summary>
        private Timer _timer;
        private RwsTransport _transport;
        private MastershipDomain _mastershipDomain;
        /// <summary>
        /// Pending commands keyed by controller serial. The dictionary is also the lock object
        /// guarding itself and _latest_resultList between the sending thread, the subscription
        /// callback and the timer callback.
        /// </summary>
        private Dictionary<string, TaskCompletionSource<CommandResult>> _commandsAwaitingResult = new Dictionary<string, TaskCompletionSource<CommandResult>>();
        /// <summary>
        /// Holds only the latest batch of result entries from the subscription, so a result that
        /// arrives before its command is registered can still be found.
        /// </summary>
        private List<CommandResult> _latest_resultList = new List<CommandResult>();
        internal Command(RwsTransport transport, MastershipDomain mastershipDomain)
        {
            _mastershipDomain = mastershipDomain;
            _transport = transport;
            _timer = new Timer(CheckForOldCommandResult, null, Timeout.Infinite, Timeout.Infinite);
            // Completing the source with false up front makes the first ExecuteCommandAsync call
            // run SetupEventThread.
            _setupEventSource = new TaskCompletionSource<bool>();
            _setupEventSource.SetResult(false);
        }

        /// <summary>
        /// After a successful setup, callers that get the semaphore return at once; after a
        /// failure, the next caller retries. Each attempt is cancelled after 20 s, and any failure
        /// completes the source with false, is logged and surfaces as RobApi2Exception.
        /// </summary>
        private async Task SetupEventThread()
        {
            try
            {
                await _semaphoreSetupEvnet.WaitAsync();

                // Reading Result cannot block here because IsCompleted is checked first.
                if (_setupEventSource.Task.IsCompleted && _setupEventSource.Task.Result)
                {
                    return;
                }

                // A fresh, incomplete source lets callers that read it at ExecuteCommandAsync wait
                // for this attempt's outcome.
                _setupEventSource = new TaskCompletionSource<bool>();
                await SetupEvent(new CancellationTokenSource(20000).Token);

                _setupEventSource.SetResult(true);
            }
            catch (Exception e)
            {
                _setupEventSource.SetResult(false);
                Logger.LogException(e);

                throw new RobApi2Exception("Error when setting up command result event");
            }
            finally
            {
                _semaphoreSetupEvnet.Release();
            }
        }

        internal RwsTransport Transport
        {
            get
            {
                return _transport;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Task<CommandResult> ExecuteCommandAsync(CommandId id, List<object> args)
        {
            return ExecuteCommandAsync((int)id, args);
        }

        /// <summary>
        /// Ids 1 and 2 give Ok or CommandFailed. Other ids give NotMaster when mastership is needed
        /// but cannot be taken, CommandFailed when the PUT returns a non-success status, and
        /// otherwise the result the controller reports. The returned task is cancelled if the timer
        /// fires first.
        /// </summary>
        public async Task<CommandResult> ExecuteCommandAsync(int id, List<object> args)
        {
            if (id == 1 || id == 2)
            {
                return await RunMasterCommands(id);
            }

            // Unless the subscription is known to be active, set it up, or wait for an attempt
            // already running, before sending, so that this command's result event can be
            // received.
            if (!await _setupEventSource.Task)
            {
                await SetupEventThread();
            }

            // At most ten arguments fit the fields arg01 to arg10.
            if (args != null && args.Count > 10)
            {
                throw new RobApi2Exception("to many args");
            }

            // For id 42 with args {5, 7}: number=42, arg01=5, arg02=7, and arg03 through arg10 =
            // 0. With args null, only number is sent.
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("number", id.ToString());
            if (args != null)
            {
                for (int i = 1; i <= args.Count; i++)
                {
                    parameters.Add(string.Concat(new string[]
                    {
                        "arg",
                        i.ToString("00")
                    }), args[i - 1].ToString());
                }

                // Unused slots are padded with "0", so all ten fields are present whenever args is
                // given.
                for (int j = args.Count + 1; j <= 10; j++)
                {
                    parameters.Add(string.Concat(new string[]
                    {
                        "arg",
                        j.ToString("00")
                    }), "0");
                }
            }

            TransportResult transportResult = null;
            try
            {
                try
                {
                    await _semaphore.WaitAsync();

                    // True only when this call took mastership itself, so that it is released
                    // after the send; mastership that was already held, or not needed, is left as
                    // it is.
                    bool releaseMaster = false;
                    if(NeedToRequestMaster(id))
                    {
                        releaseMaster = await RequestMaster();

                        if(!releaseMaster)
                        {
                            return new CommandResult(CommandResultCode.NotMaster);
                        }
                    }

                    try
                    {
                        transportResult = await Transport.PutAsync("/rw/paint/command?action=send", parameters);
                    }
                    finally
                    {
                        // The release runs in finally so that mastership taken for this command is
                        // given back even if the PUT throws.
                        if(releaseMaster)
                        {
                            await ReleaseMaster();
                        }
                    }
                }
                finally
                {
                    // The semaphore is released before waiting for the result, so other commands
                    // can be sent while this one waits for its event.
                    _semaphore.Release();
                }

                if (transportResult.IsSuccessStatusCode)
                {
                    AppState appState = await transportResult.ResultToAppState();
                    ResourceState rs = appState.State as ResourceState;
                    // The PUT response carries the serial the controller assigned to this command,
                    // and results from the subscription are matched against it.
                    Resource serialResource = rs.Resources.Where<Resource>((Resource x) => x.TypeName.Equals("paint-command-serial")).FirstOrDefault<Resource>();
                    string serialId = serialResource.GetResourceProperty("serial").Value;
                    TaskCompletionSource<CommandResult> tsc = new TaskCompletionSource<CommandResult>();
                    var dictionary = _commandsAwaitingResult;
                    bool lockTaken = false;
                    try
                    {
                        // The check of _latest_resultList and the registration of the waiter
                        // happen under the lock the callback uses. This covers a result event that
                        // arrives between the PUT response and the registration.
                        Monitor.Enter(dictionary, ref lockTaken);
                        CommandResult commandResult = _latest_resultList.Where(x => x.Serial == serialId).FirstOrDefault();

                        if(commandResult != null)
                        {
                            return commandResult;
                        }

                        _commandsAwaitingResult.Add(serialId, tsc);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(dictionary);
                        }
                    }
                    // There is one timer, so each registration moves the deadline of every pending
                    // waiter to 20 s from now.
                    _timer.Change(20000, Timeout.Infinite);
                    return await tsc.Task;
                }
            }
            finally
            {
                // The outer finally disposes the transport result on every exit after the PUT,
                // including the early return of a result that had already arrived and exceptions
                // while parsing.
                if (transportResult != null)
                {
                    transportResult.Dispose();
                }
            }
            return new CommandResult(CommandResultCode.CommandFailed);
        }

        /// <summary>
        /// Whitelisted ids never need mastership; other ids need it only while RAPID mastership is
        /// not held.
        /// </summary>
        private bool NeedToRequestMaster(int id)
        {
            if(CommandIsWhitelist(id))
            {
                return false;
            }

            return ! HasMaster();
        }
        private bool CommandIsWhitelist(int id)
        {
            return _commandWhitelist.Contains(id);
        }

        /// <summary>
        /// Id 1 requests RAPID mastership and any other id (only 2 reaches here) releases it;
        /// success maps to Ok and failure to CommandFailed.
        /// </summary>
        private async Task<CommandResult> RunMasterCommands(int id)
        {
            bool successful = false;
            if(id == 1)
            {
                successful = await RequestMaster();
            }
            else
            {
                successful = await ReleaseMaster();
            }

            if(successful)
            {
                return new CommandResult(CommandResultCode.Ok);
            }

            return new CommandResult(CommandResultCode.CommandFailed);
        }

        private MastershipResource GetRapidMastershipResource()
        {
            return _mastershipDomain.Rapid;
        }
        /// <summary>
        /// Only the first call does any work, and it disposes the two semaphores and the timer only
        /// when disposing is true; every later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_semaphore != null)
                    {
                        _semaphore.Dispose();
                        _semaphore = null;
                    }

                    if (_semaphoreSetupEvnet != null)
                    {
                        _semaphoreSetupEvnet.Dispose();
                        _semaphoreSetupEvnet = null;
                    }

                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
                this._disposed = true;
            }
        }
        /// <summary>
        /// The caller must hold the lock on _commandsAwaitingResult. Entries are walked from the
        /// highest index down with Skip(i) rather than foreach, because they are removed during the
        /// walk. Each waiter whose serial appears in resultList is removed and completed, and the
        /// timer stops once nothing is pending.
        /// </summary>
        private void CheckCommandsWaitingForResult(List<CommandResult> resultList)
        {
            for (int i = _commandsAwaitingResult.Count - 1; i >= 0; --i)
            {
                var item = _commandsAwaitingResult.Skip(i).FirstOrDefault();
            
                var commandResult = resultList.Where(x => x.Serial == item.Key).FirstOrDefault();
                if (commandResult  != null)
                {
                    _commandsAwaitingResult.Remove(item.Key);
                    item.Value.SetResult(commandResult);
                }
            }

            if (_commandsAwaitingResult.Count == 0)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Timer callback: cancels every pending waiter, whatever its age, so each awaiting
        /// ExecuteCommandAsync ends with a TaskCanceledException, and then stops the timer.
        /// </summary>
        private void CheckForOldCommandResult(object state)
        {
            lock (this._commandsAwaitingResult)
            {
                for (int i = this._commandsAwaitingResult.Count - 1; i >= 0; --i)
                {
                    var item = this._commandsAwaitingResult.Skip(i).FirstOrDefault();
                    this._commandsAwaitingResult.Remove(item.Key);
                    item.Value.SetCanceled();
                }
            }

            this._timer.Change(-1, -1);
        }

        private void FireChangedEvent(List<CommandResult> resultList)
        {
            if (_changed != null)
            {
                _changed(this, new CommandChangedEventArgs(resultList));
            }
        }

        /// <summary>
        /// Fetches and caches the command resource, then the form resource its action link points
        /// to. Each is requested only while still null, so later setup attempts reuse them.
        /// </summary>
        private async Task GetActions()
        {
            if (_selfResource == null)
            {
                AppState appState = await _transport.GetAppStateAsync(_url);
                _selfResource = appState.State as ResourceState;
            }

            if (_formResource == null)
            {
                AppState appState2 = await _transport.GetAppStateAsync(_selfResource.Action.Href);
                _formResource = (appState2.State as FormResourceState);
            }
        }
        private async Task<List<CommandResult>> GetResults()
        {
            var resultList = new List<CommandResult>();
            using (TransportResult transportResult = await Transport.GetAsync(_url))
            {
                if (transportResult.IsSuccessStatusCode)
                {
                    AppState appState = await transportResult.ResultToAppState();
                    ResourceState rs = appState.State as ResourceState;
                    foreach (var resource in (from x in rs.Resources
                                              where x.TypeName.Equals("command", StringComparison.OrdinalIgnoreCase)
                                              select x))
                    {

                        resultList.Add(new CommandResult(resource));
                    }
                }

                return resultList;
            }
        }

        private async Task RemoveEvent(CancellationToken token)
        {
            try
            {
                await _transport.RemoveSubscription(_httpEventSubscription, token);
            }
            catch (Exception e)
            {
                Logger.LogException(e);

                throw;
            }
        }

        /// <summary>
        /// Waits 500 ms, then reads the subscription resource from field "1" of the "subscribe"
        /// form and registers SubscriptionCallBack for it. The token is checked between steps and
        /// passed to AddSubscription, so the 20 s limit set in SetupEventThread applies throughout.
        /// </summary>
        private async Task SetupEvent(CancellationToken token)
        {
            await Task.Delay(500);
            token.ThrowIfCancellationRequested();

            await GetActions();

            token.ThrowIfCancellationRequested();

            var resultEventSubscribeFormItem = _formResource.GetForm("subscribe").GetFormField("1") as InputFormField;

            _httpEventSubscription = new HttpEventSubscription(resultEventSubscribeFormItem.Value, SubscriptionCallBack);

            await _transport.AddSubscription(_httpEventSubscription, token);
        }

        /// <summary>
        /// Notifications with no "commandresult-entry" resources are ignored. Otherwise the batch
        /// replaces _latest_resultList and completes matching waiters under the lock, and the
        /// changed event is raised only after the lock is released.
        /// </summary>
        private void SubscriptionCallBack(AppState data)
        {
            ResourceState rs = data.State as ResourceState;
            var list = from x in rs.Resources
                       where x.TypeName == "commandresult-entry"
                       select x;
            if (list.Count<Resource>() > 0)
            {
                var resultList = new List<CommandResult>();
                foreach (Resource resource in list)
                {
                    resultList.Add(new CommandResult(resource));
                }
                lock (_commandsAwaitingResult)
                {
                    _latest_resultList = resultList;

                    CheckCommandsWaitingForResult(resultList);
                }

                FireChangedEvent(resultList);
            }
        }

        /// <summary>
        /// Returns whether the RAPID mastership release succeeded; a failure is only logged at
        /// debug level, never thrown.
        /// </summary>
        private async Task<bool> ReleaseMaster()
        {
            bool released = false;
            MastershipResource mastershipRapid = GetRapidMastershipResource();

            released = await mastershipRapid.Release();
            if (!released)
            {
                Logger.LogDebugMessage("Command", "Could not release master", Severity.Debug);

                return released;
            }

            return released;
        }

        private event EventHandler<CommandChangedEventArgs> _changed;

        private async Task<bool> RequestMaster()
        {
            MastershipResource mastershipRapid = GetRapidMastershipResource();

            return await mastershipRapid.Request();
        }
        /// <summary>
        /// Answers from the Holdmastership flag of the mastership domain's Rapid resource.
        /// </summary>
        private bool HasMaster()
        {
            MastershipResource mastershipRapid = GetRapidMastershipResource();

            return mastershipRapid.Holdmastership;
        }
    }

}
