/*
 * Represents one mastership resource on the controller and tracks who holds it. Change data
 * arrives as an AppState through the SubscriptionCallBack override. That method copies
 * holdmastership, uid, location, alias and application from the first msh-resource-value resource
 * into string fields on a pool thread, then raises the changed event. The typed properties read
 * those fields, so they show defaults until a notification or ForceUpdate has been processed.
 * Request and Release post actions to the resource's own href and return success as a bool.
 */
namespace DRAVEVIO.Robotics.RobApi2.Mastership
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Parser;

    public sealed class MastershipResource : ResourceBase<MastershipResourceEventArgs>
    {
        /// <summary>
        /// Parsed entry from the mastership list; its InstanceName becomes Name, and its Self href
        /// is the base URL for Request and Release.
        /// </summary>
        private Resource _resource;
        private Lazy<ResourceState> _resourceState;
        private string _instanceName = string.Empty;
        #region Mastership Properties

        /// <summary>
        /// Raw strings from notifications; the callback resets a field to these same values when
        /// the property is absent, so Holdmastership reads false and Uid reads -1.
        /// </summary>
        private string _holdmastershipValue = "0";
        private string _uidValue = "-1";
        private string _locationValue = string.Empty;
        private string _aliasValue = string.Empty;
        private string _applicationValue = string.Empty;

        #endregion

        private DateTime _lastUpdate = DateTime.Now;

        internal MastershipResource(RwsTransport transport, Resource resource) : base(transport)
        {
            _resource = resource;
            _instanceName = _resource.InstanceName;
            // A thread-safe Lazy runs the blocking SetupResourceState at most once, and only when
            // its Value is first read.
            _resourceState = new Lazy<ResourceState>(SetupResourceState, isThreadSafe: true);
        }

        public string Name
        {
            get
            {
                return _instanceName;
            }
        }

        public bool Holdmastership
        {
            get
            {
                try
                {
                    // Only the exact string "1" counts as held; any other text, such as "true",
                    // reads as false.
                    return _holdmastershipValue == "1";
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        public int Uid
        {
            get
            {
                try
                {
                    // Parsed on every read; a non-numeric uid throws FormatException, which is
                    // logged and rethrown to the caller.
                    return int.Parse(_uidValue);
                }

                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        public string Location
        {
            get
            {
                try
                {
                    return _locationValue;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        public string Alias
        {
            get
            {
                try
                {
                    return _aliasValue;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        public string Application
        {
            get
            {
                try
                {
                    return _applicationValue;
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                    throw;
                }
            }
        }

        #region public methods
        /// <summary>
        /// Fetches the current state and passes it through SubscriptionCallBack, so the fields
        /// update as if a notification had arrived.
        /// </summary>
        public async Task ForceUpdate()
        {
            // _lastUpdate is set only when the object is constructed, so calls within 20 ms of
            // construction do nothing.
            if ((DateTime.Now - _lastUpdate).TotalMilliseconds > 20)
            {
                SubscriptionCallBack(await GetAppStateAsync());
            }
        }

        #endregion

        #region private methods

        private ResourceState SetupResourceState()
        {
            try
            {
                // Blocks on the async fetch; if the state is not a ResourceState, the cast yields
                // null and does not throw.
                return (GetAppStateAsync().Result.State as ResourceState);
            }
            catch(Exception ex)
            {
                Logger.LogException(ex);
                throw;
            }
        }

        #endregion

        #region override methods

        /// <summary>
        /// Reacts only to msh-resource-value resources, then reads the first msh-resource-value
        /// resource in the state.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
            // This deferred query is enumerated here by Count and again by FirstOrDefault on the
            // pool thread, both times over the same resource list.
            ResourceState resourceState = (data.State as ResourceState);
            var resoures = resourceState.Resources.Where(r => r.TypeName.Equals("msh-resource-value", StringComparison.OrdinalIgnoreCase));

            if (resoures.Count() > 0)
            {
                Logger.LogDebugMessage("SubscriptionCallBack", string.Format(" {0} -> {1}", GetType().Name, resoures.Count()), Severity.DebugLevel2);

                // The fields are written on a thread-pool thread, so the callback returns before
                // they change; exceptions there are logged and not propagated.
                System.Threading.ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        var res = resoures.FirstOrDefault();
                        if (res != null)
                        {
                            // Each property is either copied or reset to its default, so a value
                            // missing from a later notification does not keep its earlier content.
                            if (res.HasResourceProperty("holdmastership"))
                            {
                                _holdmastershipValue = res.GetResourceProperty("holdmastership").Value;
                            }
                            else
                            {
                                _holdmastershipValue = "0";
                            }

                            if (res.HasResourceProperty("uid"))
                            {
                                _uidValue = res.GetResourceProperty("uid").Value;
                            }
                            else
                            {
                                _uidValue = "-1";
                            }

                            if (res.HasResourceProperty("location"))
                            {
                                _locationValue = res.GetResourceProperty("location").Value;
                            }
                            else
                            {
                                _locationValue = string.Empty;
                            }

                            if (res.HasResourceProperty("alias"))
                            {
                                _aliasValue = res.GetResourceProperty("alias").Value;
                            }
                            else
                            {
                                _aliasValue = string.Empty;
                            }

                            if (res.HasResourceProperty("application"))
                            {
                                _applicationValue = res.GetResourceProperty("application").Value;
                            }
                            else
                            {
                                _applicationValue = string.Empty;
                            }

                            // Raised only after all five fields have been written.
                            FireChangedEvent();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(ex);
                    }
                });
            }
        }

        protected override MastershipResourceEventArgs GetEventArgs()
        {
            return new MastershipResourceEventArgs(this);
        }

        protected override string GetUrl()
        {
            return _resource.Self.Href;
        }

        /// <summary>
        /// Subscribes by instance name; for example, a resource named Rapid gives
        /// /rw/mastership/Rapid.
        /// </summary>
        protected override async Task<string> GetSubscribeUrl(CancellationToken token = default(CancellationToken))
        {
            return await Task.Run(() =>
            {
                return "/rw/mastership/" + Name;
            });
        }
        #endregion


        #region Request mastership
        /// <summary>
        /// Posts action=request with an empty form to the resource href and returns whether the
        /// reply had a success status.
        /// </summary>
        public async Task<bool> Request()
        {
            var data = new System.Collections.Generic.Dictionary<string, string>();

            using (var res = await Transport.PostAsync(GetUrl() + "?action=request", data))
            {
                // A 400 reply whose body contains the checked code is logged as held by someone
                // else; the method still returns false.
                if (res.HttpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await res.HttpResponseMessage.Content.ReadAsStringAsync();
                    if (content.Contains("0xc004841a;"))
                    {
                        Logger.LogMessage(Severity.Warning, "Mastership", "Requested resource is held by someone else.");
                    }
                }
                return res.IsSuccessStatusCode;
            }

        }
        #endregion

        #region Release mastership
        /// <summary>
        /// Same as Request, but with action=release and no special handling of errors.
        /// </summary>
        public async Task<bool> Release()
        {
            var data = new System.Collections.Generic.Dictionary<string, string>();
            using (var res = await Transport.PostAsync(GetUrl() + "?action=release", data))
            {
                return res.IsSuccessStatusCode;
            }
        }

        #endregion
    }

    /// <summary>
    /// Gives handlers the changed MastershipResource itself, so they read its current properties.
    /// </summary>
    public class MastershipResourceEventArgs : EventArgs
    {

        internal MastershipResourceEventArgs(MastershipResource mastershipResource)
        {
            MastershipResource = mastershipResource;
        }

        public MastershipResource MastershipResource { get; private set; }
    }
}
