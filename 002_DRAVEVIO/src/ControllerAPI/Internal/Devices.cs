/*
 * Creates device streams on a controller. Every stream is addressed under the controller URL with
 * "/STREAMS" appended, and that URL is computed once in the constructor.
 */
using DRAVEVIO.Robotics.Controllers;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    class Devices : ControllerBoundObject
    {
        DRAVEVIO.Robotics.Url _url;

        public Devices(ControllerInternal controller)
            : base(controller)
        {
            DRAVEVIO.Robotics.Url controllerUrl = controller.Url;
            this._url = DRAVEVIO.Robotics.Url.Append(controllerUrl, "/STREAMS", false);
        }

        public Adapters.DeviceStream CreateStream(string name, DeviceAccess access, int flags)
        {
            // Each call creates a new DeviceStream and passes name, access and flags through
            // unchanged.
            return new Adapters.DeviceStream(this.ControllerInternal, this._url, name, access, flags);
        }
    }
}
