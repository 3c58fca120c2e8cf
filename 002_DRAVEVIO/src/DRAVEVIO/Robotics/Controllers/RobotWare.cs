using System;
using DRAVEVIO.Robotics.Controllers.Internal;

namespace DRAVEVIO.Robotics.Controllers
{
    /// <summary>
    /// The RobotWare (controller software) a controller runs.
    /// </summary>
    public class RobotWare
    {
        internal RobotWare(Version version, string name)
        {
            Version = version;
            Name = name;
        }

        public Version Version { get; private set; }

        /// <summary>
        /// The version as the controller names it, e.g. "6.15.00".
        /// </summary>
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name ?? Version.ToString();
        }
    }
}

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// Knows the RobotWare of the connected controller; it is read again after each reconnect.
    /// </summary>
    internal sealed class RobotWareManager : ControllerBoundObject
    {
        private RobotWare _current;

        public RobotWareManager(ControllerInternal controller)
            : base(controller)
        {
        }

        public RobotWare Current
        {
            get
            {
                if (_current == null)
                {
                    var info = ControllerInternal.Connection.ControllerInfo;
                    _current = new RobotWare(info.RobotWareVersion, info.VersionName);
                }
                return _current;
            }
        }

        public override void HandleConnectionChanged(bool connected)
        {
            _current = null;
        }
    }
}
