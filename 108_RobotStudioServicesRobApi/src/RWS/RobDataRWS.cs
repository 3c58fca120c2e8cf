/*
 * Reads and writes controller values that are addressed by paths such as /RAPID/..., /CONFIG/...,
 * /IOSYSTEM/IOSIGNALS/... and /DEVICES/..., and turns each path into the matching Robot Web
 * Services request. The public get and set methods add a leading slash, take the first path
 * segment through GetUrlDomain, and pick a domain-specific handler from it. Each handler takes a
 * throwOnError flag: the plain variants pass true and raise RobApiException on controller errors,
 * while the Try variants pass false and return null or a RobApiResult that carries the error code.
 * RAPID paths whose symbol part starts with "%$" are sent to the active UI instruction endpoint
 * instead of RAPID symbol data. All requests go through the shared connection's RwsClient,
 * Configuration, Devices or IO services.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;


namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobDataRWS : IRobData
    {
        RobControllerConnectionRWS _conn;

        public RobDataRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public Task<string> GetValue(string url)
        {
            return GetValue(url, true);
        }

        public Task SetValue(string url, string value, bool log)
        {
            return SetValue(url, value, log, true);
        }

        /// <summary>
        /// Unknown domains are never thrown here, even when throwOnError is true; they come back as
        /// a SYS_CTRL_E_UNRESOLVED_URL result. A URL with no second slash still throws from
        /// GetUrlDomain.
        /// </summary>
        private Task<RobApiResult> SetValue(string url, string value, bool log, bool throwOnError)
        {
            if (!url.StartsWith("/"))
                url = "/" + url;

            string urlDomain = GetUrlDomain(url);

            switch (urlDomain)
            {
                case "RAPID":
                    return SetRapidData(url, value, throwOnError);
                case "UIINSTR":
                    return SetUiInstructionData(url, value, throwOnError);
                case "CONFIG":
                    return SetConfigData(url, value, throwOnError);
                case "IOSYSTEM":
                    return SetSignalData(url, value, throwOnError);
                default:
                    return Task.FromResult(new RobApiResult(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, ""));
            }
        }

        private async Task<RobApiResult> SetSignalData(string signalUrl, string value, bool throwOnError)
        {
            // The prefix is matched case-insensitively, and the rest of the URL becomes the signal
            // name. For example "/iosystem/iosignals/do1" gives "do1", which is posted as
            // "lvalue=<value>" to /rw/iosystem/signals/do1/set-value.
            if (!signalUrl.StartsWith("/IOSYSTEM/IOSIGNALS/", StringComparison.OrdinalIgnoreCase))
            {
                var error = new RobApiResult(RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED, "Invalid URL");
                return throwOnError ? throw new RobApiException(error, error.Data) : error;
            }

            string signalName = signalUrl.Substring("/IOSYSTEM/IOSIGNALS/".Length);
            string url = "/rw/iosystem/signals/" + signalName + "/set-value";
            string payload = "lvalue=" + value;

            IRwsResponse response = await _conn.RwsClient.TryPostAsync(url, payload).ConfigureAwait(false);
            if (throwOnError)
            {
                RwsHelper.ThrowOnError(response.Error, url, payload);
            }
            return new RobApiResult(response.Error?.ErrorCode ?? RobHResult.SYS_CTRL_S_OK, response.Error?.Message ?? string.Empty);
        }

        private async Task<RobApiResult> SetConfigData(string configUrl, string value, bool throwOnError)
        {
            // Empty entries are dropped, so "/CONFIG/MOC/ARM/rob1/upper" splits into 5 parts and
            // split[0] is always the "CONFIG" segment. The number of parts decides the action: 3
            // creates an instance, 4 deletes one, and 5 sets an attribute.
            string[] split = configUrl.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            switch (split.Length)
            {
                case 3: // /CONFIG/domain/type
                    // With three parts there is no instance segment, so the value is used as the
                    // name of the new default instance.
                    return await CreateDefaultConfigInstance(split[1], split[2], value, throwOnError).ConfigureAwait(false);
                case 4: // /CONFIG/domain/type/instance
                    // A four-part URL means delete, and it is only accepted with a null or empty
                    // value so that a set with data cannot remove an instance by mistake.
                    if (!string.IsNullOrEmpty(value))
                    {
                        var error = new RobApiResult(RobHResult.SYS_CTRL_E_INVALIDARG, "Value should be empty to delete the instance.");
                        return throwOnError ? throw new RobApiException(error, error.Data) : error;
                    }
                    return await DeleteConfigInstance(split[1], split[2], split[3], throwOnError).ConfigureAwait(false);
                case 5: // /CONFIG/domain/type/instance/attribute
                    return await SetConfigAttributeValue(split[1], split[2], split[3], split[4], value, throwOnError).ConfigureAwait(false);
            }

            var error2 = new RobApiResult(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid URL");
            return throwOnError ? throw new RobApiException(error2, error2.Data) : error2;
        }

        private async Task<RobApiResult> SetConfigAttributeValue(string cfgDomain, string type, string instanceName, string attributeName, string value, bool throwOnError)
        {
            // The Configuration service does the error handling itself, either by throwing or
            // through its Try variant, so this method only maps the flag onto the matching call.
            if (throwOnError)
            {
                await _conn.Configuration.SetAttributeValue(cfgDomain, type, instanceName, attributeName, value).ConfigureAwait(false);
                return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
            }
            else
            {
                return await _conn.Configuration.TrySetAttributeValue(cfgDomain, type, instanceName, attributeName, value).ConfigureAwait(false);
            }
        }

        private async Task<RobApiResult> CreateDefaultConfigInstance(string cfgDomain, string type, string instanceName, bool throwOnError)
        {
            string url = "/rw/cfg/" + cfgDomain + "/" + type + "/instances/create-default";
            string payload = "name=" + instanceName;

            IRwsResponse response = await _conn.RwsClient.TryPostAsync(url, payload).ConfigureAwait(false);
            if (throwOnError)
            {
                RwsHelper.ThrowOnError(response.Error, url);
            }
            return new RobApiResult(response.Error?.ErrorCode ?? RobHResult.SYS_CTRL_S_OK, response.Error?.Message ?? string.Empty);
        }

        private async Task<RobApiResult> DeleteConfigInstance(string cfgDomain, string type, string instanceName, bool throwOnError)
        {
            if (throwOnError)
            {
                await _conn.Configuration.DeleteInstance(cfgDomain, type, instanceName).ConfigureAwait(false);
                return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
            }
            else
            {
                return await _conn.Configuration.TryDeleteInstance(cfgDomain, type, instanceName).ConfigureAwait(false);
            }
        }

        private async Task<RobApiResult> SetRapidData(string rapidUrl, string value, bool throwOnError)
        {
            // The incoming path keeps its leading "/RAPID" segment, so "/RAPID/T_ROB1/mod/x"
            // becomes "/rw/rapid/symbol/RAPID/T_ROB1/mod/x/data".
            string rapUrl = "/rw/rapid/symbol" + rapidUrl + "/data";
            string payload = "value=" + value;

            var response = await _conn.RwsClient.TryPostAsync(rapUrl, payload).ConfigureAwait(false);
            // When throwOnError is true, ThrowOnError is expected to raise an exception here; the
            // final OK result is reached only when there was no error.
            if (response.Error != null)
            {
                if (throwOnError)
                {
                    RwsHelper.ThrowOnError(response.Error, rapUrl, payload);
                }
                else
                {
                    return new RobApiResult(response.Error.ErrorCode, response.Error.Message);
                }
            }
            return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
        }

        public Task<string> TryGetValue(string url)
        {
            return GetValue(url, false);
        }

        private Task<string> GetValue(string url, bool throwOnError)
        {
            if (!url.StartsWith("/"))
                url = "/" + url;

            string urlDomain = GetUrlDomain(url);

            switch (urlDomain)
            {
                case "RAPID":
                    return GetRapidData(url, throwOnError);
                case "DEVICES":
                    return GetDeviceData(url, throwOnError);
                case "UIINSTR":
                    return GetUiInstructionData(url, throwOnError);
                case "CONFIG":
                    return GetConfigData(url, throwOnError);
                case "IOSYSTEM":
                    return GetSignalData(url, throwOnError);
                default:
                    // In the non-throwing path, an unknown domain falls through to a completed
                    // task with a null result.
                    if (throwOnError)
                        return TaskUtils.Fail<string>(new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid URL"));
                    break;
            }
            return Task.FromResult<string>(null);
        }

        public Task<RobApiResult> TrySetValue(string url, string value, bool log)
        {
            return SetValue(url, value, log, false);
        }

        Task<string> GetDeviceData(string url, bool throwOnError)
        {
            // 9 is the length of "/DEVICES/", so "/DEVICES/a/b/prop" leaves "a/b/prop" for the
            // device service.
            const int prefixLen = 9;
            string path = url.Substring(prefixLen);
            if (throwOnError)
                return _conn.Devices.GetDeviceData(path);
            else
                return _conn.Devices.TryGetDeviceData(path);
        }

        private async Task<string> GetRapidData(string rapidUrl, bool throwOnError)
        {
            string url = "/rw/rapid/symbol" + rapidUrl + "/data";

            IRwsResponse response = await _conn.RwsClient.TryGetAsync(url).ConfigureAwait(false);
            if (response.Error != null)
            {
                if (throwOnError)
                {
                    RwsHelper.ThrowOnError(response.Error, url);
                }
                return null;
            }

            // Single throws if the response holds no "rap-data" item or more than one.
            return response.Items.Single(it => it.Type == "rap-data")["value"];
        }

        private async Task<string> GetUiInstructionData(string stackUrl, bool throwOnError)
        {
            // stackUrl already starts with "/", so it is appended directly after "param".
            string url = "/rw/rapid/uiinstr/active/param" + stackUrl;
            IRwsResponse response = await _conn.RwsClient.TryGetAsync(url).ConfigureAwait(false);
            if (response.Error != null)
            {
                if (throwOnError)
                {
                    RwsHelper.ThrowOnError(response.Error, url);
                }
                return null;
            }
            return response.Items.Single()["value"];
        }

        private async Task<RobApiResult> SetUiInstructionData(string stackUrl, string value, bool throwOnError)
        {
            // Here the leading slashes are trimmed, and a single "/" is added back before the
            // "?action=set" query.
            string url = "/rw/rapid/uiinstr/active/param/" + stackUrl.TrimStart('/') + "?action=set";
            string payload = "value=" + value;
            IRwsResponse response = await _conn.RwsClient.TryPostAsync(url, payload).ConfigureAwait(false);
            if (response.Error != null)
            {
                if (throwOnError)
                {
                    RwsHelper.ThrowOnError(response.Error, url, payload);
                }
                else
                {
                    return new RobApiResult(response.Error.ErrorCode, response.Error.Message);
                }
            }
            return new RobApiResult(RobHResult.SYS_CTRL_S_OK, "");
        }

        private async Task<string> GetConfigData(string url, bool throwOnError)
        {
            // Only the full /CONFIG/domain/type/instance/attribute form is readable. items[1] to
            // items[4] are passed as domain, type, instance and attribute.
            string[] items = url.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length != 5)
                throw new RobApiException(RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED, "Invalid CONFIG URL.");

            if (throwOnError)
            {
                string value = await _conn.Configuration.GetAttributeValue(items[1], items[2], items[3], items[4], true).ConfigureAwait(false);
                // A null attribute value is reported as an unresolved URL in the throwing mode,
                // while the Try call simply returns its own result.
                if (value == null)
                    throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid CONFIG URL.");
                return value;
            }
            else
            {
                return await _conn.Configuration.TryGetAttributeValue(items[1], items[2], items[3], items[4], true).ConfigureAwait(false);
            }
        }

        private async Task<string> GetSignalData(string url, bool throwOnError)
        {
            string[] items = url.Split(new Char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // The path must be exactly /IOSYSTEM/IOSIGNALS/<name>, with the middle segment matched
            // case-insensitively, and the name is taken from items[2].
            if (items.Length != 3 || !string.Equals(items[1], "IOSIGNALS", StringComparison.OrdinalIgnoreCase))
                throw new RobApiException(RobHResult.SYS_CTRL_E_SERVICE_NOT_SUPPORTED, "Invalid IOSYSTEM URL.");
            try
            {
                var data = await _conn.IO.GetIOSignalProperties(items[2]).ConfigureAwait(false);
                // Analog values use "G8" with the invariant culture, so they have at most eight
                // significant digits and always use '.' as the decimal separator.
                return data.LogicalValue.IsDigital ? data.LogicalValue.DigitalValue.ToString() : data.LogicalValue.AnalogValue.ToString("G8", CultureInfo.InvariantCulture);
            }
            catch (RobApiException)
            {
                if (throwOnError)
                    throw;
                else
                    return null;
            }
        }

        private string GetUrlDomain(string url)
        {
            // The search starts at index 1 to skip the leading slash. For "/RAPID/T_ROB1/x", pos
            // is 6 and the domain is "RAPID".
            int pos = url.IndexOf('/', 1);

            if (pos < 0)
                throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Invalid URL.");

            var urlDomain = url.Substring(1, pos - 1);
            if(urlDomain == "RAPID")
            {
                var nextPos = url.IndexOf('/', pos + 1);
                const int startsafterslash = 1;
                // This looks at the segment after the second slash. For "/RAPID/%$abc" that
                // segment starts with "%$", so the domain changes to "UIINSTR".
                if (nextPos != -1 && url.Substring(nextPos + startsafterslash).StartsWith("%$"))
                    urlDomain = "UIINSTR";
            }
            return urlDomain;
        }
    }
}
