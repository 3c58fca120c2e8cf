/*
 * Represents one mastership domain, such as rapid, and caches its hold flag, last holder uid,
 * location, alias and application as strings. The cache starts with defaults and is refreshed only
 * when a subscription event or ForceUpdate delivers an msh-resource-value resource. Each refresh
 * overwrites all five values, resetting any missing one to its default, and then raises the change
 * event. Request and Release post an action to the resource's self link and report success by HTTP
 * status.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace DRAVEVIO.Robotics.RobApi2.Paint.Mastership
{
    public sealed class MastershipResource : ResourceBase<MastershipResourceEventArgs>
    {
        private Resource _resource;
        /// <summary>
        /// Copied from the resource's instance name in the constructor. It serves as Name and as
        /// the last segment of the subscription path.
        /// </summary>
        private string _instanceName = string.Empty;
        /// <summary>
        /// These starting values are also restored on each refresh when a property is missing: hold
        /// flag '0', uid '-1', and empty text for the other three.
        /// </summary>
        private string _holdmastershipValue = "0";
        private string _uidValue = "-1";
        private string _locationValue = string.Empty;
        private string _aliasValue = string.Empty;
        private string _applicationValue = string.Empty;
        /// <summary>
        /// Set when the object is created. ForceUpdate measures its 20 ms interval against this
        /// time.
        /// </summary>
        private DateTime _lastUpdate = DateTime.Now;


        internal MastershipResource(RwsTransport transport, Resource resource) : base(transport)
        {
            _resource = resource;
            _instanceName = _resource.InstanceName;
        }

        public string Name => _instanceName;
        /// <summary>
        /// Property  to control if client should try to get mastership automatically. If the property is set to 1, the client never returns the mastership.
        /// (mastership/<resource id>.holdmastership) :
        /// </summary>
        public bool Holdmastership
        {
            // Only the exact string '1' counts as true. '0', empty text or any other value reads
            // as false.
            get
            {
                try
                {
                    return _holdmastershipValue == "1";
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }
        }
        /// <summary>
        /// Read-only property. The last instance that got mastership.	 
        /// (mastership/<resource id>.uid) : 
        /// </summary>
        public int Uid
        {
            // Parses the cached uid text, so the default '-1' yields -1. Text that is not an
            // integer makes the parse throw, and that exception is logged and rethrown.
            get
            {
                try
                {
                    return int.Parse(_uidValue);
                }
                catch (Exception e)
                {
                    // We get here when we failed to parse
                    Logger.LogException(e);
                    throw;
                }
            }
        }
        /// <summary>
        /// Used to store the location of the system (IP address in our case). If the client has not set this with the mastership/<id>/set/info RWS will NOT set it by it self.:	 
        /// (mastership/<resource id>.rap.loc) :
        /// </summary>
        public string Location
        {
            get
            {
                try
                {
                    return _locationValue;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Empty until a refresh finds an alias property on the resource.
        /// </summary>
        public string Alias
        {
            get
            {
                try
                {
                    return _aliasValue;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Empty until a refresh finds an application property on the resource.
        /// </summary>
        public string Application
        {
            get
            {
                try
                {
                    return _applicationValue;
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Fetches the current state and sends it through the same path as a subscription event.
        /// The values are therefore updated, and the change event raised, on the worker task that
        /// path starts. Nothing is fetched unless more than 20 ms have passed since _lastUpdate.
        /// </summary>
        public async Task ForceUpdate()
        {
            if ((DateTime.Now - _lastUpdate).TotalMilliseconds > 20)
            {
                SubscriptionCallBack(await GetAppStateAsync());
            }
        }

        /// <summary>
        /// Blocks on the asynchronous fetch through Result, and logs and rethrows if it fails. The
        /// as-cast yields null when the state is not a ResourceState.
        /// </summary>
        private ResourceState SetupResourceState()
        {
            try
            {
                var task = GetAppStateAsync();
                var appState = task.Result;
                return appState.State as ResourceState;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Applies only when some resource has type msh-resource-value. Values are then read from
        /// the first such resource.
        /// </summary>
        protected override void SubscriptionCallBack(AppState data)
        {
            var resourceState = (ResourceState) data.State;
            // A deferred query, evaluated once by Count and again by FirstOrDefault inside the
            // task.
            var resources = resourceState.Resources.Where(r => r.TypeName.Equals("msh-resource-value", StringComparison.OrdinalIgnoreCase));
            if (resources.Count() > 0)
            {
                Logger.LogDebugMessage("SubscriptionCallBack", $" {GetType().Name} -> {resources.Count()}", Severity.DebugLevel2);
                // The values are written and the event raised on a worker task. Any exception
                // there is logged and does not reach the subscription caller.
                Task.Run(() =>
                {
                    try
                    {
                        // Only the first matching resource is read, even when the event holds
                        // several.
                        var resource = resources.FirstOrDefault();
                        if (resource != null)
                        {
                            // holdmastership
                            if (resource.HasResourceProperty("holdmastership"))
                            {
                                // All five values follow the same pattern: copy the property when
                                // present, otherwise reset it to its starting default. A refresh
                                // therefore never keeps a value left over from an earlier event.
                                _holdmastershipValue = resource.GetResourceProperty("holdmastership").Value;
                            }
                            else
                            {
                                _holdmastershipValue = "0";
                            }

                            // uid
                            if (resource.HasResourceProperty("uid"))
                            {
                                _uidValue = resource.GetResourceProperty("uid").Value;
                            }
                            else
                            {
                                _uidValue = "-1";
                            }

                            // location
                            if (resource.HasResourceProperty("location"))
                            {
                                _locationValue = resource.GetResourceProperty("location").Value;
                            }
                            else
                            {
                                _locationValue = string.Empty;
                            }

                            // alias
                            if (resource.HasResourceProperty("alias"))
                            {
                                _aliasValue = resource.GetResourceProperty("alias").Value;
                            }
                            else
                            {
                                _aliasValue = string.Empty;
                            }

                            // application
                            if (resource.HasResourceProperty("application"))
                            {
                                _applicationValue = resource.GetResourceProperty("application").Value;
                            }
                            else
                            {
                                _applicationValue = string.Empty;
                            }
                            // Raised once per refresh, after all five values have been written
                            // from the same resource.
                            FireChangedEvent();
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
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
            // Self.Href is read without a null check, so the resource must carry a self link.
            // Request and Release append their action query to this URL.
            return _resource.Self.Href;
        }

        protected override Task<string> GetSubscribeUrl(CancellationToken token = new CancellationToken())
        {
            // Subscribes by domain name rather than by the self link GetUrl uses: Name 'rapid'
            // gives /rw/mastership/rapid.
            return Task.Run(() => { return $"/rw/mastership/{Name}"; });
        }

        /// <summary>
        /// Request the mastership.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        public async Task<bool> Request()
        {
            // Empty body, because the action travels in the query string.
            List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
            using (var res = await Transport.PostAsync(GetUrl() + "?action=request", postData))
            {
                // On a 400 response, the body is searched for the error code tied to the
                // held-by-someone-else warning, and that warning is logged. The result still comes
                // only from the status check below.
                if (res.HttpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    var content = await res.HttpResponseMessage.Content.ReadAsStringAsync();
                    if (content.Contains("0xc004841a;"))
                    {
                        Logger.LogMessage(Severity.Warning, "Mastership", "Requested resource is held by someone else.");
                    }
                }
                // Any non-success status, including the 400 case above, returns false.
                return res.IsSuccessStatusCode;
            }
        }

        /// <summary>
        /// Release the mastership
        /// </summary>
        /// <returns>True if operation is successful, false otherwise.</returns>
        public async Task<bool> Release()
        {
            List<KeyValuePair<string, string>> postData = new List<KeyValuePair<string, string>>();
            // The same empty-body post as Request but with action=release. Only the success status
            // is reported, and the body is not inspected.
            using (var result = await Transport.PostAsync(GetUrl() + "?action=release", postData))
            {
                return result.IsSuccessStatusCode;
            }
        }
    }

    /// <summary>
    /// Carries the resource itself, so handlers read its current values rather than a snapshot.
    /// </summary>
    public class MastershipResourceEventArgs : EventArgs
    {
        public MastershipResource MastershipResource { get; private set; }

        internal MastershipResourceEventArgs(MastershipResource mastershipResource)
        {
            this.MastershipResource = mastershipResource;
        }
    }
}
