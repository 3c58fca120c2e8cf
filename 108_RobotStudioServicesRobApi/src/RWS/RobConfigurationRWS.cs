/*
 * Reads and writes controller configuration through the connection's REST client, always
 * requesting version "2.0" and addressing instances as /rw/cfg/{domain}/{type}/instances/{name or
 * id}. Instance attribute reads go through a per-URL cache guarded by one semaphore: a fetch
 * stores the attribute dictionary and schedules its removal about a second later, successful
 * writes patch a cached entry in place, deletes evict it, and loading or resetting configuration
 * clears the whole cache. Other queries (domains, types, instance lists, attribute metadata,
 * validation) go straight to the controller without caching, and saving is handed to another
 * connection's configuration object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using System.Threading;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobConfigurationRWS : IRobConfiguration
    {
        private RobControllerConnectionRWS _conn;

        /// <summary>
        /// Keyed by full instance URL, case-insensitively. An instance read by name and by id has
        /// two different URLs, so it gets two independent entries and a write through one does not
        /// update the other.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _attributesCache = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Used as an async lock with a count of one. Every read or change of _attributesCache
        /// happens while it is held, because Dictionary is not safe for concurrent use.
        /// </summary>
        private SemaphoreSlim _cacheSemaphore = new SemaphoreSlim(1);

        public RobConfigurationRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public RobControllerConnection Connection
        {
            get
            {
                return _conn;
            }
        }

        /// <summary>
        /// The id or name is formatted by interpolation, so ("dom", "typ", 42UL) gives
        /// "/rw/cfg/dom/typ/instances/42". The same string is used as the cache key.
        /// </summary>
        private string InstanceUrl(string domain, string type, object nameOrId)
        {
            return $"/rw/cfg/{domain}/{type}/instances/{nameOrId}";
        }

        /// <summary>
        /// Creation and lookup are two separate requests: the instance is created under the given
        /// name, then read back by that name to learn its id. ulong.Parse throws if "instanceid" is
        /// missing or not numeric.
        /// </summary>
        public async Task<ulong> CreateDefaultInstance(string cfgDomain, string type, string instanceName)
        {
            await _conn.RwsClient.PostAsync("/rw/cfg/" + cfgDomain + "/" + type + "/instances/create-default", "name=" + instanceName, "2.0").ConfigureAwait(false);
            var resp = await _conn.RwsClient.GetSingleAsync(InstanceUrl(cfgDomain, type, instanceName), "2.0").ConfigureAwait(false);

            return ulong.Parse(resp["instanceid"]);
        }

        public Task DeleteInstance(string cfgDomain, string type, string instanceName)
        {
            return DeleteInstanceInt(cfgDomain, type, instanceName);
        }

        public Task DeleteInstance(string cfgDomain, string type, ulong instanceId)
        {
            return DeleteInstanceInt(cfgDomain, type, instanceId);
        }

        /// <summary>
        /// Eviction runs only after the DELETE succeeds, since a failing request throws first.
        /// RemoveFromCache is not awaited, so the eviction is fire-and-forget.
        /// </summary>
        public async Task DeleteInstanceInt(string cfgDomain, string type, object nameOrId)
        {
            var url = InstanceUrl(cfgDomain, type, nameOrId);
            await _conn.RwsClient.DeleteAsync(url, "2.0").ConfigureAwait(false);
            RemoveFromCache(url, 0);
        }

        /// <summary>
        /// Returns a server error as a RobApiResult instead of throwing, and evicts the cached
        /// entry only on success.
        /// </summary>
        public async Task<RobApiResult> TryDeleteInstance(string cfgDomain, string type, string instanceName)
        {
            var url = InstanceUrl(cfgDomain, type, instanceName);
            var resp = await _conn.RwsClient.TryDeleteAsync(url, "2.0").ConfigureAwait(false);
            if (resp.Error != null)
            {

                return new RobApiResult(resp.Error.ErrorCode, resp.Error.Message);
            }

            RemoveFromCache(url, 0);
            return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
        }

        /// <summary>
        /// The semaphore is held across the network request, so concurrent attribute reads,
        /// including reads of different instances, run one at a time. With cached false the
        /// controller is always queried and the fresh result replaces any cached entry.
        /// </summary>
        private async Task<Dictionary<string, string>> GetInstanceAttributes(string cfgDomain, string type, string instanceName, bool cached = true, bool throwOnError = true)
        {
            await _cacheSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                var url = InstanceUrl(cfgDomain, type, instanceName);
                Dictionary<string, string> ret;
                if (!cached || !_attributesCache.TryGetValue(url, out ret))
                {
                    var resp = await _conn.RwsClient.TryGetAsync(url, "2.0").ConfigureAwait(false);

                    if (resp.Error != null)
                    {
                        if (throwOnError)
                        {
                            RwsHelper.ThrowOnError(resp.Error, url, null, null);
                        }

                        return null;
                    }

                    // The response must hold exactly one item. Otherwise it either throws or
                    // returns null, depending on throwOnError.
                    if (resp.Items.Count != 1)
                    {
                        if (throwOnError)
                        {
                            throw new InvalidOperationException();
                        }

                        return null;
                    }

                    // Each sub-item's title becomes a key and its "value" field the value. Two
                    // titles that differ only in case would make ToDictionary throw.
                    ret = resp.Items[0].SubItems
                        .ToDictionary(
                            x => x.Title,
                            x => x?["value"],
                            StringComparer.OrdinalIgnoreCase
                        );

                    _attributesCache[url] = ret;
                    // The entry expires about a second after it is fetched. The scheduled removal
                    // waits for the semaphore held here, so it can only run after this call
                    // releases it.
                    RemoveFromCache(url, 1000);
                }

                return ret;
            }
            finally
            {
                _cacheSemaphore.Release();
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it or observe its exceptions. With a delay of 0
        /// it skips Task.Delay and only waits for the lock.
        /// </summary>
        private async void RemoveFromCache(string url, int delay)
        {
            if (delay > 0)
            {
                await Task.Delay(delay).ConfigureAwait(false);
            }
            await _cacheSemaphore.WaitAsync().ConfigureAwait(false);
            _attributesCache.Remove(url);
            _cacheSemaphore.Release();

        }

        /// <summary>
        /// GetInstanceAttributes is called with throwOnError left true, so failures surface as
        /// exceptions before the lookup. The attribute name is matched case-insensitively.
        /// </summary>
        public async Task<string> GetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true)
        {
            var attribs = await GetInstanceAttributes(cfgDomain, type, instanceName, allowCache).ConfigureAwait(false);

            if (!attribs.TryGetValue(attrib, out var val))
            {
                throw new RobApiException(RobHResult.SYS_CTRL_E_CFG_ATTRIBUTE_INVALID, "Attribute does not exist in type.");
            }

            return val;
        }

        /// <summary>
        /// Uses the invariant culture, so "1.5" converts to a double 1.5 whatever the machine
        /// locale. Conversion exceptions from Convert.ChangeType propagate.
        /// </summary>
        public async Task<T> GetAttributeValue<T>(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true)
        {
            return (T)Convert.ChangeType(await GetAttributeValue(cfgDomain, type, instanceName, attrib, allowCache).ConfigureAwait(false), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns null both when the instance cannot be read and when the attribute is absent, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public async Task<string> TryGetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, bool allowCache = true)
        {
            var attribs = await GetInstanceAttributes(cfgDomain, type, instanceName, allowCache, false).ConfigureAwait(false);
            if (attribs == null)
            {
                return null;
            }

            attribs.TryGetValue(attrib, out var val);
            return val;
        }

        /// <summary>
        /// missingValue covers only a null result. A present value that cannot convert to T still
        /// throws.
        /// </summary>
        public async Task<T> TryGetAttributeValue<T>(string cfgDomain, string type, string instanceName, string attrib, T missingValue, bool allowCache = true)
        {
            var val = await TryGetAttributeValue(cfgDomain, type, instanceName, attrib, allowCache).ConfigureAwait(false);
            if (val == null)
            {
                return missingValue;
            }

            return (T)Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
        }

        public async Task<string[]> GetConfigDomainNames()
        {
            var resp = await _conn.RwsClient.GetAsync("/rw/cfg", "2.0").ConfigureAwait(false);
            return resp.Items.Select(item => item.Title).ToArray();
        }

        public async Task<string[]> GetConfigDomainTypeNames(string cfgDomain)
        {
            var resp = await _conn.RwsClient.GetAsync("/rw/cfg/" + cfgDomain, "2.0").ConfigureAwait(false);
            return resp.Items.Select(i => i.Title).ToArray();
        }

        /// <summary>
        /// The load mode is mapped to its action-type string before posting. The cache is cleared
        /// after a successful load, since the load may change any instance.
        /// </summary>
        public async Task LoadFromController(string srcFile, RobCfgLoadMode loadMode)
        {
            srcFile = RwsHelper.FixPath(srcFile, true);
            var mode = CfgLoadModeToString(loadMode);

            await _conn.RwsClient.PostAsync("/rw/cfg/load", $"filepath={srcFile}&action-type={mode}", "2.0").ConfigureAwait(false);
            await _cacheSemaphore.WaitAsync();
            _attributesCache.Clear();
            _cacheSemaphore.Release();
        }

        /// <summary>
        /// Passes the call to RobApi1Connection's configuration and leaves the attribute cache
        /// untouched.
        /// </summary>
        public Task SaveToController(string domain, string ctrlPath, RobCfgSaveMode mode)
        {
            return _conn.RobApi1Connection.Configuration.SaveToController(domain, ctrlPath, mode);
        }

        /// <summary>
        /// Clears the cache only after the reset request succeeds.
        /// </summary>
        public async Task ResetCfgDomain(string domain)
        {
            await _conn.RwsClient.PostAsync("/rw/cfg/" + domain + "/reset", null, "2.0");
            await _cacheSemaphore.WaitAsync();
            _attributesCache.Clear();
            _cacheSemaphore.Release();
        }


        /// <summary>
        /// Overloads without a number send 1 as the number.
        /// </summary>
        public Task SetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, Object value)
        {
            return SetAttributeValueInt(cfgDomain, type, instanceName, attrib, 1, value);
        }

        public Task SetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, int number, Object value)
        {
            return SetAttributeValueInt(cfgDomain, type, instanceId, attrib, number, value);
        }

        public Task SetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, Object value)
        {
            return SetAttributeValueInt(cfgDomain, type, instanceId, attrib, 1, value);
        }

        public Task<RobApiResult> TrySetAttributeValue(string cfgDomain, string type, string instanceName, string attrib, Object value)
        {
            return TrySetAttributeValueInt(cfgDomain, type, instanceName, attrib, 1, value);
        }

        public Task<RobApiResult> TrySetAttributeValue(string cfgDomain, string type, ulong instanceId, string attrib, int number, Object value)
        {
            return TrySetAttributeValueInt(cfgDomain, type, instanceId, attrib, number, value);
        }

        /// <summary>
        /// Booleans are upper-cased because Convert.ToString gives "True" or "False", so true is
        /// sent as "TRUE". The body has the form attrib=[value,number]; for example attrib "Speed",
        /// value 2.5 and number 1 give "Speed=[2.5,1]".
        /// </summary>
        private async Task SetAttributeValueInt(string cfgDomain, string type, Object instanceNameOrId, string attrib, int number, Object value)
        {
            var strValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is bool)
            {
                strValue = strValue.ToUpperInvariant();
            }

            var url = InstanceUrl(cfgDomain, type, instanceNameOrId);

            await _conn.RwsClient.PostAsync(url,
                $"{attrib}=[{strValue},{number}]",
                "2.0");

            // Patches only an entry that is already cached, so the next cached read sees the new
            // value without a refetch. An instance that is not cached is not added.
            await _cacheSemaphore.WaitAsync().ConfigureAwait(false);
            if (_attributesCache.TryGetValue(url, out var attrs))
            {
                attrs[attrib] = strValue;
            }
            _cacheSemaphore.Release();

        }

        /// <summary>
        /// Same encoding as SetAttributeValueInt, but a server error is returned as a result and
        /// the cache is left unchanged.
        /// </summary>
        private async Task<RobApiResult> TrySetAttributeValueInt(string cfgDomain, string type, Object instanceNameOrId, string attrib, int number, Object value)
        {
            var strValue = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is bool)
            {
                strValue = strValue.ToUpperInvariant();
            }

            var url = InstanceUrl(cfgDomain, type, instanceNameOrId);
            var resp = await _conn.RwsClient.TryPostAsync(url,
                $"{attrib}=[{strValue},{number}]",
                "2.0").ConfigureAwait(false);
            if (resp.Error != null)
            {            
                return new RobApiResult(resp.Error.ErrorCode, resp.Error.Message);
            }

            await _cacheSemaphore.WaitAsync().ConfigureAwait(false);
            if (_attributesCache.TryGetValue(url, out var attrs))
            {
                attrs[attrib] = strValue;
            }
            _cacheSemaphore.Release();

            return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
        }

        /// <summary>
        /// The event payload is discarded and the callback receives only the connection. The
        /// notification does not clear the attribute cache.
        /// </summary>
        public Task<uint> SubscribeOnChange(Action<RobControllerConnection> callback)
        {
            return _conn.Subscribe("/rw/cfg",
                     _ =>
                     callback(_conn));
        }
        
        /// <summary>
        /// Posts the same file path and mode form as LoadFromController to the validate endpoint
        /// and returns the "domain" field of the first response item.
        /// </summary>
        public async Task<string> ValidateFileOnController(string srcFile, RobCfgLoadMode loadMode)
        {
            srcFile = RwsHelper.FixPath(srcFile, true);
            var mode = CfgLoadModeToString(loadMode);

            var resp = await _conn.RwsClient.PostAsync("/rw/cfg/validate", $"filepath={srcFile}&action-type={mode}", "2.0").ConfigureAwait(false);

            return resp.Items[0]["domain"];
        }

        public Task<RobApiResult> ValidateInstanceAdd(string domain, string type, string instanceName)
        {
            return this.ValidateInstances(domain, type, new[] { instanceName }, RobValidateOperation.ValidateAdd);
        }

        public Task<RobApiResult> ValidateInstanceDelete(string domain, string type, string instanceName)
        {
            return this.ValidateInstances(domain, type, new[] { instanceName }, RobValidateOperation.ValidateDelete);
        }

        /// <summary>
        /// The operation is sent as its integer value and the names are comma-joined inside
        /// brackets, so { "a", "b" } becomes instances=[a,b].
        /// </summary>
        public async Task<RobApiResult> ValidateInstances(string domain, string type, string[] instanceNames, RobValidateOperation op)
        {
            var post = $"operation={(int)op}&cfgdomain={domain}&cfgtype={type}&instances=[{String.Join(",", instanceNames)}]";
            var resp = await _conn.RwsClient.TryPostAsync("/rw/cfg/validate-instances", post, "2.0").ConfigureAwait(false);

            if (resp.Error != null)
            {
                return new RobApiResult(resp.Error.ErrorCode, resp.Error.Message);
            }

            return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
        }

        public async Task<string[]> GetInstanceNames(string domain, string type)
        {
            var resp = await _conn.RwsClient.GetAsync("/rw/cfg/" + domain + "/" + type + "/instances", "2.0").ConfigureAwait(false);

            // Unnamed instances are listed by their "instanceid" instead, and Distinct drops
            // repeated entries.
            return resp.Items.Select(item => string.IsNullOrEmpty(item.Title) ? item["instanceid"] : item.Title).Distinct().ToArray();
        }

        public async Task<string[]> TryGetInstanceNames(string domain, string type)
        {
            var instances = await TryGetInstances(domain, type).ConfigureAwait(false);

            return instances.Select(i => i.Name).ToArray();
        }

        /// <summary>
        /// Any value other than Add, AddWithReset or Replace throws ArgumentException.
        /// </summary>
        private string CfgLoadModeToString(RobCfgLoadMode loadMode)
        {
            switch (loadMode)
            {
                case RobCfgLoadMode.Add:
                    return "add";
                case RobCfgLoadMode.AddWithReset:
                    return "add-with-reset";
                case RobCfgLoadMode.Replace:
                    return "replace";
                default:
                    throw new ArgumentException("loadMode");
            }
        }

        /// <summary>
        /// Passes the domain-invalid, type-invalid and unresolved-URL codes to
        /// RwsHelper.ThrowOnError along with any response error.
        /// </summary>
        public async Task<RobCfgInstance[]> TryGetInstances(string domain, string type)
        {
            var url = "/rw/cfg/" + domain + "/" + type + "/instances";
            var resp = await _conn.RwsClient.TryGetAsync(url, "2.0").ConfigureAwait(false);
            RwsHelper.ThrowOnError(resp.Error, url,
                                   null,
                                   RobHResult.SYS_CTRL_E_CFG_DOMAIN_INVALID, RobHResult.SYS_CTRL_E_CFG_TYPE_INVALID, RobHResult.SYS_CTRL_E_UNRESOLVED_URL);

            return resp.Items.Select((i) => ParseCfgInstance(i)).ToArray();
        }

        private static RobCfgInstance ParseCfgInstance(IRwsResponseItem item)
        {
            // Failed parses are ignored, so a missing or non-numeric id becomes 0 and an
            // unparsable read-only flag becomes false.
            ulong.TryParse(item["instanceid"], out var instId);
            bool.TryParse(item["rdonly"], out var rdonly);
            var attribs = item.SubItems.ToDictionary(s => s.Title, s => s["value"], StringComparer.OrdinalIgnoreCase);
            return new RobCfgInstance(instId, attribs, rdonly);
        }

        public async Task<RobCfgAttribute[]> TryGetAttributes(string domain, string type)
        {
            var url = "/rw/cfg/" + domain + "/" + type + "/attributes";
            var resp = await _conn.RwsClient.TryGetAsync(url, "2.0").ConfigureAwait(false);
            RwsHelper.ThrowOnError(resp.Error, url,
                                   null,
                                   RobHResult.SYS_CTRL_E_CFG_DOMAIN_INVALID, RobHResult.SYS_CTRL_E_CFG_TYPE_INVALID, RobHResult.SYS_CTRL_E_UNRESOLVED_URL);


            return resp.Items.Select(i => ParseCfgAttribute(i)).ToArray();
        }

        private static RobCfgAttribute ParseCfgAttribute(IRwsResponseItem item)
        {
            // Each Data value is cast to string, which throws InvalidCastException for a
            // non-string value. Keys differing only in case would throw on insert.
            var dict = item.Data.ToDictionary(kvp => kvp.Key, kvp => (string)kvp.Value, StringComparer.OrdinalIgnoreCase);
            return new RobCfgAttribute(item.Title, dict);
        }
    }

}
