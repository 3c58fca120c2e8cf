/*
 * Browses the controller's device tree and reads single device properties through Robot Web
 * Services /rw/devices endpoints. GetDeviceChildren lists the children of a path and gives each
 * one a type and a full slash-joined path. GetDeviceData and TryGetDeviceData read a property by
 * listing its parent device and picking the property by name; the first throws when it fails and
 * the second returns null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobDevicesRWS : IRobDevices
    {
        RobControllerConnectionRWS _conn;

        public RobDevicesRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public async Task<RobDeviceObject[]> GetDeviceChildren(string deviceUrl, bool includeData = false)
        {
            // Slashes are trimmed so that an empty or "/" argument lists the root, and child paths
            // are built without doubled separators.
            deviceUrl = deviceUrl.Trim('/');
            string url = "/rw/devices/" + deviceUrl;
            IRwsResponse response = await _conn.RwsClient.TryGetAsync(url).ConfigureAwait(false);

            // The SYS_CTRL_E_NO_DATA code is passed to ThrowOnError together with the response
            // error.
            RwsHelper.ThrowOnError(response.Error, url, null, RobHResult.SYS_CTRL_E_NO_DATA);

            // Check if this item is a property
            if (response.Items.Count == 1 && !response.Items[0].Links.Any())
            {
                return Array.Empty<RobDeviceObject>();
            }

            // Search-link items are skipped. ParseDeviceObjectType throws on any other item type
            // it does not know, so one unexpected item fails the whole listing.
            return response.Items.Where(item => item.Type != "dev-search-li")
                .Select(item => new RobDeviceObject(item.Title, ParseDeviceObjectType(item.Type), includeData ? item["value"] : null,
                    string.IsNullOrEmpty(deviceUrl) ? item.Title : deviceUrl + '/' + item.Title))
                .ToArray();
        }

        private static RobDeviceObjectType ParseDeviceObjectType(string type)
        {
            switch (type)
            {
                case "dev-id-li":
                    return RobDeviceObjectType.Device;
                case "dev-propint-li":
                    return RobDeviceObjectType.IntProperty;
                case "dev-propstr-li":
                    return RobDeviceObjectType.StringProperty;
                case "dev-proptid-li":
                    return RobDeviceObjectType.TextIdProperty;
                default:
                    throw new ArgumentException(nameof(type));
            }
        }

        public async Task<string> GetDeviceData(string deviceUrl)
        {
            deviceUrl = deviceUrl.Trim('/');
            // The property is taken by its name from the listing of its own device, so properties
            // with the same name under different devices are told apart.
            string property = deviceUrl.Substring(deviceUrl.LastIndexOf('/') + 1);
            // For "a/b/prop" this lists "/rw/devices/a/b". With no slash, LastIndexOf returns -1,
            // Math.Max turns it into 0, and the root listing "/rw/devices/" is searched for the
            // whole string.
            var response = await _conn.RwsClient.GetAsync("/rw/devices/" + deviceUrl.Substring(0, Math.Max(0, deviceUrl.LastIndexOf('/')))).ConfigureAwait(false);
            // Titles are compared case-insensitively, and the first match wins.
            var item = response.Items.FirstOrDefault(i => string.Equals(i.Title, property, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                throw new RobApiException(RobHResult.SYS_CTRL_E_UNRESOLVED_URL, "Property not found");
            return item["value"];
        }

        public async Task<string> TryGetDeviceData(string deviceUrl)
        {
            deviceUrl = deviceUrl.Trim('/');
            string property = deviceUrl.Substring(deviceUrl.LastIndexOf('/') + 1);
            var response = await _conn.RwsClient.TryGetAsync("/rw/devices/" + deviceUrl.Substring(0, Math.Max(0, deviceUrl.LastIndexOf('/')))).ConfigureAwait(false);
            // Any transport or controller error is treated as not found, and null is returned
            // instead of an exception.
            var item = response.Error != null ? null : response.Items.FirstOrDefault(i => string.Equals(i.Title, property, StringComparison.OrdinalIgnoreCase));
            if (item == null)
                return null;
            // The property is taken from its own device's listing, as in the throwing variant.
            return item["value"];
        }
    }
}
