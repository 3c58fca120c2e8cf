using System;
using System.ComponentModel;
using System.Resources;
using System.Security.Permissions;
using System.Security;
using System.Xml.Serialization;

using DRAVEVIO.Robotics.Controllers.Internal.Util;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
  /// <summary>
  /// The Devices class is used for opening a DeviceStream on the controller.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]	// Make invisible for general usage (VB-users don't see this currently)
  internal class Devices : ControllerBoundObject
  {
    private Url _url;
    /// <summary>
    /// Creates an instance of the Devices class.
    /// </summary>
    /// <param name="controller">The controller</param>
    public Devices(Controller controller) :
      base(controller) {
        // The base URL is built once, and every stream opened through this object lives under
        // /STREAMS.
        _url = Url.Append(controller.Url, "/STREAMS");
    }

    /// <summary>
    /// Every call returns a new stream. This object keeps no reference to it, so the caller owns
    /// it.
    /// </summary>
    public Adapters.DeviceStream CreateStream(String name, DeviceAccess access, Int32 flags) {
      Adapters.DeviceStream stream = new Adapters.DeviceStream(this._url, name, access, flags);
      return stream;
    }
  }
}
