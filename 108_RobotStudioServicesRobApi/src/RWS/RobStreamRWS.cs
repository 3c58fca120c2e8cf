/*
 * Implements the device-stream interface by passing every call unchanged, including the optional
 * timeout, to the DeviceStream of the connection's RobApi1 connection, so no RWS request is made
 * here. Open returns a handle that Read, Write and Close then take, and that handle is passed
 * through without checks.
 */
using System.Threading.Tasks;

namespace RobotStudio.Services.RobApi.RWS
{
    internal class RobStreamRWS : IRobStream
    {
        private RobControllerConnectionRWS _conn;
        public RobStreamRWS(RobControllerConnectionRWS conn)
        {
            _conn = conn;
        }

        public Task Close(uint handle, int? timeout = null)
        {
            return _conn.RobApi1Connection.DeviceStream.Close(handle, timeout);
        }

        public Task<uint> Open(string name, RobOpenStreamFlags oflag, uint mode, int? timeout = null)
        {
            return _conn.RobApi1Connection.DeviceStream.Open(name, oflag, mode, timeout);
        }

        public Task<byte[]> Read(uint handle, uint bytesToRead, int? timeout = null)
        {
            return _conn.RobApi1Connection.DeviceStream.Read(handle, bytesToRead, timeout);
        }

        public Task<uint> Write(uint handle, byte[] data, int? timeout = null)
        {
            return _conn.RobApi1Connection.DeviceStream.Write(handle, data, timeout);
        }
    }
}
