/*
 * Wraps one open device stream on a controller behind a numeric handle. The constructor opens the
 * stream, Read and Write pass the handle on, and Close releases the stream and zeroes the handle.
 * Each call blocks on the connection's task and rethrows any failure through
 * ExceptionManager.Create.
 */
using System;
using System.Linq;
using DRAVEVIO.Robotics.Controllers;
using System.IO;
using DRAVEVIO.Robotics.Controllers.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
    class DeviceStream : Adapter
    {
        /// <summary>
        /// Handle returned by Open; 0 means closed, and Close relies on that to skip a second
        /// close.
        /// </summary>
        uint _fd;

        internal DeviceStream(ControllerInternal ctrl, DRAVEVIO.Robotics.Url url, string name, DRAVEVIO.Robotics.Controllers.DeviceAccess access, int flags)
            : base(ctrl, url)
        {
            try
            {
                // The access enum goes through int to reach the uint the call expects, and the raw
                // flags integer is cast straight to RobOpenStreamFlags.
                _fd = Connection.DeviceStream.Open(name, (RobOpenStreamFlags)(flags), (uint)(int)access).Result;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public void Close()
        {
            try
            {
                if (_fd != 0)
                {
                    Connection.DeviceStream.Close(_fd).Wait();
                    _fd = 0;
                }
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        /// <summary>
        /// Asks for count bytes, then copies at most the smaller of what arrived, count, and the
        /// room left after offset. With a 10-byte buffer, offset 8 and 5 bytes received, 2 are
        /// copied. The return value is the number received, not the number copied, and a null
        /// buffer or negative offset skips the copy.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                byte[] val = Connection.DeviceStream.Read(_fd, (uint)(count)).Result;
                if (buffer != null && offset >= 0)
                {
                    int copied = Math.Min(Math.Min(val.Length, count), buffer.Length - offset);
                    if (copied > 0)
                    {
                        Array.Copy(val, 0, buffer, offset, copied);
                    }
                }
                return val.Length;         
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }
        }
        public int Write(byte[] buffer, int offset, int count)
        {
            try
            {
                // Sends count bytes of buffer, starting at offset.
                uint val = Connection.DeviceStream.Write(_fd, buffer.Skip(offset).Take(count).ToArray()).Result;
                return (int)val;
            }
            catch (Exception ex)
            {
                throw DRAVEVIO.Robotics.ExceptionManager.Create(ex);
            }

        }


    }
}
