/*
 * Binds a controller to its device streams: it derives one streams URL from the controller's URL
 * and passes it to each DeviceStream it creates.
 */
using System.ComponentModel;

namespace Internal
{
    using Url = DRAVEVIO.Robotics.Url;
    using DRAVEVIO.Robotics.Controllers;

    using Adapters;

    /// <summary>
    /// Device file system class.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    class Devices : ControllerBoundObject
    {
        /// <summary>
        /// Capi URL of the device streams.
        /// </summary>
        Url _url;

        public Devices(ControllerInternal controller)
            : base(controller)
        {
            // For a controller URL U the base becomes U + "/STREAMS"; name, access and flags are
            // passed to the stream unchanged.
            _url = Url.Append(controller.Url, "/STREAMS", false);
        }

        public DeviceStream CreateStream(
            string name, DeviceAccess access, int flags)
        {
            DeviceStream stream = new DeviceStream(_url, name, access, flags);
            return stream;
        }
    }
}
