namespace DRAVEVIO.Robotics.Controllers
{
    using System;
    using System.Globalization;
    using System.IO;
    using DRAVEVIO.Robotics.Controllers.Properties;

    /// <summary>
    /// Represents a stream to the device communication subsystem.
    /// </summary>
    public class DeviceDriverStream : ControllerBoundStream
    {
        /// <summary>
        /// These fields keep the open parameters; access drives CanRead and CanWrite and the checks
        /// in Read and Write.
        /// </summary>
        DeviceAccess access;
        int flags;
        string name;
        global::Adapters.DeviceStream stream;

        /// <summary>
        /// Creates an instance of the DeviceStream class.
        /// </summary>
        /// <param name="controller">The owning controller instance. May not be null.</param>
        /// <param name="name">The name of the device to connect to.</param>
        public DeviceDriverStream(Controller controller, string name)
            : this(controller, name, DeviceAccess.Read)
        {
        }

        /// <summary>
        /// Creates an instance of the DeviceStream class.
        /// </summary>
        /// <param name="controller">The owning controller instance. May not be null.</param>
        /// <param name="name">The name of the device to connect to.</param>
        /// <param name="access">The access the device is opened with.</param>
        public DeviceDriverStream(Controller controller, string name, DeviceAccess access)
            : this(controller, name, access, 0)
        {
        }

        /// <summary>
        /// Creates an instance of the DeviceStream class.
        /// </summary>
        /// <param name="controller">The owning controller instance. May not be null.</param>
        /// <param name="name">The name of the device to connect to.</param>
        /// <param name="access">The access the device is opened with.</param>
        /// <param name="flags">The device specific open flags.</param>
        public DeviceDriverStream(Controller controller, string name, DeviceAccess access, int flags)
            : base(controller)
        {
            this.access = access;
            this.flags = flags;
            this.name = name;
            // The device is opened in the constructor, so a failed open throws before the stream
            // object exists.
            this.stream = InternalController.Devices.CreateStream(this.name,
                this.access, this.flags);
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        public override Boolean CanRead
        {
            // DeviceAccess is tested as flags, so a combined read and write value reports both
            // CanRead and CanWrite.
            get { return (access & DeviceAccess.Read) == DeviceAccess.Read; }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports seeking.
        /// </summary>
        public override Boolean CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports writing.
        /// </summary>
        public override Boolean CanWrite
        {
            get { return (access & DeviceAccess.Write) == DeviceAccess.Write; }
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Gets or sets the position within the current stream.
        /// </summary>
        public override Int64 Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Closes the current stream and releases any resources (such as sockets and file handles) associated with the current stream. Instead of calling this method, ensure that the stream is properly disposed.
        /// </summary>
        public override void Close()
        {
            // Each device call runs inside a CurrentContext scope, which is disposed on exit even
            // when the call throws.
            using (CurrentContext)
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Clears all buffers for this stream and causes any buffered data to be written to the device.
        /// </summary>
        public override void Flush()
        {
            // Only the context is entered here; no data is pushed to the device.
            using (CurrentContext)
            {
            }
        }

        /// <summary>
        /// Reads a block of bytes from the device.
        /// </summary>
        /// <param name="buffer">An array of bytes.
        /// When the method returns, the buffer contains the specified byte array
        /// with the count values at the offset position replaced by the input read from the device.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin
        /// storing the data read from the stream.</param>
        /// <param name="count">The number of bytes to be read from the device.</param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Argument checks run before entering the controller context. A null buffer throws
            // NullReferenceException here, not ArgumentNullException.
            if (offset >= 0 && count >= 0 && (buffer.Length >= offset + count))
            {
                using (CurrentContext)
                {
                    int returnValue = 0;

                    if ((access & DeviceAccess.Read) == DeviceAccess.Read)
                    {
                        // The byte count from the device is returned to the caller.
                        returnValue = stream.Read(buffer, offset, count);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }

                    return returnValue;
                }
            }
            else
            {
                String argumentName = String.Empty, argumentMessage = String.Empty;
                // When both count and offset are negative, count is the one reported.
                if (count < 0)
                {
                    argumentName = "count";
                    argumentMessage = String.Format(CultureInfo.CurrentCulture, Resources.IntArgumentMustBeLargerThen, 0);
                }
                else if (offset < 0)
                {
                    argumentName = "offset";
                    argumentMessage = String.Format(CultureInfo.CurrentCulture, Resources.IntArgumentMustBeLargerThen, 0);
                }
                else
                {
                    argumentName = "buffer";
                    argumentMessage = Resources.BufferToSmall;
                }

                throw new ArgumentException(argumentMessage, argumentName);
            }
        }

        /// <summary>
        /// Seeks to the given offset relative to the specified origin.
        /// </summary>
        /// <param name="offset">The relative index to seek to.</param>
        /// <param name="origin">The origin index used as a base when seeking.</param>
        /// <returns></returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();

        }

        /// <summary>
        /// Sets the length of this stream to the given value.
        /// </summary>
        /// <param name="value">The length of the new stream.</param>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a block of bytes to the device using data from a buffer.
        /// </summary>
        /// <param name="buffer">A byte array containing data to write to the stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer from which to begin copying the bytes to the stream.</param>
        /// <param name="count">The number of bytes to write to the stream.</param>
        /// <exception cref="InvalidOperationException">Thrown if the device can write or the writing operation fails.</exception>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // The same checks as Read: offset and count must be non-negative and offset plus count
            // must fit in the buffer. For example, a 10-byte buffer with offset 8 and count 3 is
            // rejected.
            if (offset >= 0 && count >= 0 && (buffer.Length >= offset + count))
            {
                using (CurrentContext)
                {
                    // A stream opened without Write access throws NotSupportedException, even
                    // though the arguments were valid.
                    if ((access & DeviceAccess.Write) == DeviceAccess.Write)
                    {
                        stream.Write(buffer, offset, count);
                        return;
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
            }
            else
            {
                String argumentName = String.Empty, argumentMessage = String.Empty;
                if (count < 0)
                {
                    argumentName = "count";
                    argumentMessage = String.Format(CultureInfo.CurrentCulture, Resources.IntArgumentMustBeLargerThen, 0);
                }
                else if (offset < 0)
                {
                    argumentName = "offset";
                    argumentMessage = String.Format(CultureInfo.CurrentCulture, Resources.IntArgumentMustBeLargerThen, 0);
                }
                else
                {
                    argumentName = "buffer";
                    argumentMessage = Resources.BufferToSmall;
                }

                throw new ArgumentException(argumentMessage, argumentName);
            }
        }
    }
}
