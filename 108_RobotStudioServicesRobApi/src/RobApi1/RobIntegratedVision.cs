/*
 * Wraps the controller's integrated vision commands, each sent with an empty URL and identified by
 * command name. Most setters and the camera count first check the RobotWare version through
 * IsSupported and, if too old, return a faulted task instead of sending. Camera info replies are
 * parsed by UnpackCameraInfo into RobCameraInfo, or into RobCameraInfo2 with a user name on
 * RobotWare 6 and later. CamerasRefreshed is raised only when OnCamerasRefreshed is called, with
 * the connection as the sender.
 */
using RobotStudio.Services.RobApi.Internal;
using System;
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RobApi1
{
  public class RobIntegratedVision : IRobIntegratedVision
  {
    private const string Url = "";
    private RobControllerConnectionRobApi1 _conn;

    internal RobIntegratedVision(RobControllerConnectionRobApi1 conn)
    {
      _conn = conn;
    }

    public event EventHandler CamerasRefreshed;

    public void OnCamerasRefreshed()
    {
      // Nothing happens when no handler is attached.
      if (CamerasRefreshed != null)
        CamerasRefreshed(_conn, EventArgs.Empty);
    }

    public async Task<RobCameraInfo> GetCameraInfoUsingIndex(uint cameraIndex)
    {
      // The version test here must match the one in UnpackCameraInfo: the "2" command is paired
      // with RobCameraInfo2, which reads Username from the reply.
      var command = _conn.CheckVersion(6, 0, 0) ? "IVCameraInfoUsingIndex2" : "IVCameraInfoUsingIndex";
      string args = string.Format("-CameraIdx {0}", cameraIndex);
      var info = await _conn.SendCommand<RobCameraInfo>("Get", Url, command, args, UnpackCameraInfo).ConfigureAwait(false);
      // The requested index is assigned after parsing, overriding any cameraIdx taken from the
      // reply.
      info.CameraIndex = cameraIndex;
      return info;
    }

    public Task<uint> GetNumberOfCameras()
    {
      var exception = IsSupported();
      if (exception != null)
        return TaskUtils.Fail<uint>(exception);
      string args = string.Empty;
      // The reply starts with "-CameraCount"; the rest is parsed with default integer rules, which
      // allow leading spaces. For example, " 2" gives 2.
      return _conn.SendCommand<uint>("Get", Url, "IVNumberOfCameras", args, s => uint.Parse(s.Substring("-CameraCount".Length)));
    }

    public Task<bool> IsOptionPresent()
    {
      return _conn.Controller.IsOptionPresent("IV");
    }

    public Task SetCameraName(uint cameraIndex, string newName)
    {
      var exception = IsSupported();
      if (exception != null)
        return TaskUtils.Fail(exception);
      string args = string.Format("-Camera {0} -Idx {1}", newName, cameraIndex);
      return _conn.SendCommand("Set", Url, "IVCameraName", args);
    }

    public Task RefreshCameras()
    {
      var exception = IsSupported();
      if (exception != null)
        return TaskUtils.Fail(exception);
      string args = string.Empty;
      return _conn.SendCommand("Set", Url, "IVRefreshCameras", args);
    }

    public Task SetCameraUserCredentials(uint cameraIndex, string userName, string password)
    {
      var exception = IsSupported(6, 0, 0);
      if (exception != null)
        return TaskUtils.Fail(exception);
      // The user name and password are placed into the argument text exactly as given.
      string args = String.Format("-Username {0} -Password {1} -CameraIdx {2}", userName, password, cameraIndex);
      return _conn.SendCommand("Set", Url, "IVUserCredentials", args);
    }

    public Task SetCameraEmulator(string macAddress, string ipAddress, string subnetMask)
    {
      var exception = IsSupported(7, 12, 0);
      if (exception != null)
        return TaskUtils.Fail(exception);
      string args = String.Format("-macAddress {0} -ipAddress {1} -subnetMask {2}", macAddress, ipAddress, subnetMask);
      return _conn.SendCommand("Set", Url, "IVAddEmulator", args);
    }

    /// <summary>
    /// Returns null when the controller meets the version, otherwise the exception to fail with.
    /// The default minimum is 5.15.1; credentials need 6.0.0 and the emulator 7.12.0.
    /// </summary>
    Exception IsSupported(int majorVersion = 5, int minorVersion = 15, int revision = 1)
    {
      return _conn.VerifyVersion(majorVersion, minorVersion, revision);
    }

    RobCameraInfo UnpackCameraInfo(string s)
    {
      // The cast lets both branches share one variable typed as the base class.
      var info = _conn.CheckVersion(6, 0, 0) ? (RobCameraInfo)new RobCameraInfo2() : new RobCameraInfo();
      var dict = Unpack.UnpackProperties(s);
      // Each lookup uses the indexer, so a missing key throws KeyNotFoundException and fails the
      // whole request.
      info.Status = UnpackCameraStatus(dict["Status"]);
      info.MacAddress = dict["macAddress"];
      info.CurrentSettings.DefaultGateway = dict["currDefaultGateway"];
      // DHCP counts as enabled only for the exact text "1"; any other value means false.
      info.CurrentSettings.DHCPEnabled = dict["currIsDHCPEnabled"] == "1";
      info.CurrentSettings.DNSServer = dict["currDNSServer"];
      info.CurrentSettings.DNSSuffix = dict["currDNSSuffix"];
      info.CurrentSettings.HostName = dict["currHostName"];
      info.CurrentSettings.IPAddress = dict["currIPAddress"];
      info.CurrentSettings.SubnetMask = dict["currSubnetMask"];
      info.ConfiguredSettings.DefaultGateway = dict["confDefaultGateway"];
      info.ConfiguredSettings.DHCPEnabled = dict["confIsDHCPEnabled"] == "1";
      info.ConfiguredSettings.DNSServer = dict["confDNSServer"];
      info.ConfiguredSettings.DNSSuffix = dict["confDNSSuffix"];
      info.ConfiguredSettings.HostName = dict["confHostName"];
      info.ConfiguredSettings.IPAddress = dict["confIPAddress"];
      info.ConfiguredSettings.Name = dict["confCameraName"];
      info.ConfiguredSettings.SubnetMask = dict["confSubnetMask"];
      string camName;
      // A reply with cameraName sets the current name. Without it, cameraIdx must be present and
      // fills CameraIndex.
      if (dict.TryGetValue("cameraName", out camName))
        info.CurrentSettings.Name = camName;
      else
        info.CameraIndex = uint.Parse(dict["cameraIdx"]);
      var info2 = info as RobCameraInfo2;
      if (info2 != null)
        info2.UserName = dict["Username"];
      return info;
    }

    /// <summary>
    /// Unrecognised status text maps to Unknown rather than throwing.
    /// </summary>
    RobCameraStatus UnpackCameraStatus(string s)
    {
      switch (s)
      {
        case "Disconnected":
          return RobCameraStatus.Disconnected;
        case "Running":
          return RobCameraStatus.Running;
        case "Program":
          return RobCameraStatus.Program;
        case "Unconfigured":
          return RobCameraStatus.Unconfigured;
        case "Unknown":
          return RobCameraStatus.Unknown;
        default:
          return RobCameraStatus.Unknown;
      }
    }
  }
}
