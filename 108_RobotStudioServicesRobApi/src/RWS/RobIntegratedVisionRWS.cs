/*
 * Gives access to the integrated vision cameras on the controller through /rw/vision: counting
 * cameras, reading each camera's network and status details by index, renaming cameras, setting
 * credentials and emulator addresses, and asking for a refresh. ParseCameraInfo maps the flat
 * response fields onto configured and current settings objects and parses the status text. The
 * refresh-completed event is raised from outside through OnCamerasRefreshed, with the connection
 * as sender.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobIntegratedVisionRWS : IRobIntegratedVision
    {
        RobControllerConnectionRWS _conn;

        public RobIntegratedVisionRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public Task RefreshCameras()
        {
            return _conn.RwsClient.PostAsync("/rw/vision/refresh");
        }

        public event EventHandler CamerasRefreshed;
        // This is a method because we cannot override events.
        public void OnCamerasRefreshed()
        {
            // The connection is the sender, not this object.
            CamerasRefreshed?.Invoke(_conn, EventArgs.Empty);
        }

        public async Task<RobCameraInfo> GetCameraInfoUsingIndex(uint cameraIndex)
        {
            var res = await _conn.RwsClient.GetSingleAsync($"/rw/vision/{cameraIndex}/info").ConfigureAwait(false);
            var info = ParseCameraInfo(res);
            // The response is not used for the index, so the index that was asked for is set after
            // parsing.
            info.CameraIndex = cameraIndex;
            return info;
        }

        private RobCameraInfo ParseCameraInfo(IRwsResponseItem item)
        {
            // The nested initializers without "new" set properties on the ConfiguredSettings and
            // CurrentSettings objects that already exist on the new instance, so those objects
            // must be non-null after construction.
            var info = new RobCameraInfo2
            {
                ConfiguredSettings =
                {
                    DefaultGateway = item["conf-default-gateway"],
                    DHCPEnabled = item["conf-is-dhcp-enabled"] == "1",
                    DNSServer = item["conf-dns-server"],
                    DNSSuffix = item["conf-dns-suffix"],
                    HostName = item["conf-host-name"],
                    IPAddress = item["conf-ip-address"],
                    Name = item["conf-camera-name"],
                    SubnetMask = item["conf-subnet-mask"],
                },
                CurrentSettings =
                {
                    DefaultGateway = item["curr-default-gateway"],
                    DHCPEnabled = item["curr-is-dhcp-enabled"] == "1",
                    DNSServer = item["curr-dns-server"],
                    DNSSuffix = item["curr-dns-suffix"],
                    HostName = item["curr-host-name"],
                    IPAddress = item["curr-ip-address"],
                    SubnetMask = item["curr-subnet-mask"],
                    Name = item["camera-name"],
                },
                MacAddress = item["mac-address"],
                Status = ParseCameraStatus(item["status"]),
                UserName = item["user-name"],
            };

            return info;
        }

        private RobCameraStatus ParseCameraStatus(string s)
        {
            // Matching is exact and case-sensitive, and any other text throws, so a new status
            // string from the controller makes the camera info call fail.
            switch (s)
            {
                case "Disconnected":
                    return RobCameraStatus.Disconnected;
                case "Program":
                    return RobCameraStatus.Program;
                case "Running":
                    return RobCameraStatus.Running;
                case "Unconfigured":
                    return RobCameraStatus.Unconfigured;
                case "Unknown":
                    return RobCameraStatus.Unknown;
                default:
                    throw new ArgumentException("Unknown camera status");
            }
        }

        public async Task<uint> GetNumberOfCameras()
        {
            var res = await _conn.RwsClient.GetAsync("/rw/vision").ConfigureAwait(false);
            // The count is read from the field of the same name on the item titled
            // "number-of-cameras", and Single throws unless exactly one such item exists.
            return uint.Parse(res.Items.Single(x => x.Title == "number-of-cameras")["number-of-cameras"]);
        }

        public Task<bool> IsOptionPresent()
        {
            return _conn.Controller.IsOptionPresent("IV");
        }

        public Task SetCameraName(uint cameraIndex, string newName)
        {
            return _conn.RwsClient.PostAsync($"/rw/vision/{cameraIndex}/name", "name=" + newName);
        }

        public Task SetCameraUserCredentials(uint cameraIndex, string userName, string password)
        {
            // Credentials are percent-encoded in the form body, so '&' or '=' in them stay part
            // of their values.
            return _conn.RwsClient.PostAsync($"/rw/vision/{cameraIndex}/user", "user=" + Uri.EscapeDataString(userName ?? string.Empty) + "&password=" + Uri.EscapeDataString(password ?? string.Empty));
        }

        public Task SetCameraEmulator(string macAddress, string ipAddress, string subnetMask)
        {
            // The three values are joined into the form body as they are given.
            return _conn.RwsClient.PostAsync("/rw/vision", "macAddress=" + macAddress + "&ipAddress=" + ipAddress + "&subnetMask=" + subnetMask);
        }
    }
}
