using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	/// <summary>
	/// Keeps copies of files in a directory under %temp%, named after the system id, and maps
	/// caller keys to those files. Cleared when the connection drops.
	/// </summary>
	internal class FileCache : ControllerBoundObject
	{
        const int DefaultFileBufferSize = 512;

        string _root;
        Dictionary<string, string> _map = new Dictionary<string, string>();

		public FileCache(Controller ctrl) : base(ctrl)
		{
            _root = GetRootPath(ctrl.Info.SystemId);
		}

        public void Add(string key, FileInfo file)
        {
            using (FileStream stream = file.OpenRead())
            {
                Add(key, stream);
            }
        }

        /// <summary>
        /// The source is copied into a new uniquely named file. A duplicate key makes
        /// Dictionary.Add throw after the copy, leaving the file on disk without a map entry.
        /// </summary>
        public void Add(string key, Stream stream)
        {
            using (FileStream cache = CreateUniqueStream())
            {
                CopyStream(stream, cache);
				lock(_map)
					_map.Add(key, cache.Name);
            }
        }

        /// <summary>
        /// Returns null for an unknown key, or when the file cannot be opened (the error is
        /// traced). The caller owns the returned stream.
        /// </summary>
        public Stream GetStream(string key)
        {
            string path = null;

            lock (_map)
            {
                if (_map.ContainsKey(key))
                {
                    path = _map[key];
                }
            }

            return path == null ? null : CreateReadonlyStream(path);
        }

        /// <summary>
        /// Gives the caller a separate temp-file copy, so it can use the copy without holding the
        /// cache file open.
        /// </summary>
        public FileInfo GetToTemp(string key)
        {
            string path = null;

            lock (_map)
            {
                if (_map.ContainsKey(key))
                {
                    path = _map[key];
                }
            }

            return path == null ? null : CopyToTemp(path);
        }

		/// <summary>
		/// The map is cleared and files are deleted under the same lock, so no lookup can return a
		/// path that is being removed. Files that cannot be deleted are traced and left.
		/// </summary>
		public void Invalidate()
		{
			lock (_map)
			{
				_map.Clear();
				string[] files = Directory.GetFiles(_root);
				foreach (string file in files)
					TryDeleteFile(file);
			}
		}

        public override void HandleConnectionChanged(bool connected)
        {
            base.HandleConnectionChanged (connected);
			if (!connected)
				Invalidate();
        }

        static FileInfo CopyToTemp(string path)
        {
            // FileShare.Read lets other readers keep the cached file open while it is being copied.
            FileStream source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, DefaultFileBufferSize);
            FileInfo info = null;

            using (source)
            {
                info = CopyStreamToTemp(source);
            }

            return info;
        }

        static FileInfo CopyStreamToTemp(Stream source)
        {
            FileInfo info = null;

            // The temp file is closed before returning, so the caller gets a file that is not in
            // use.
            using (TempFileStream dest = new TempFileStream())
            {
                CopyStream(source, dest);
                info = new FileInfo(dest.Name);
            }

            return info;
        }

        static Stream CreateReadonlyStream(string path)
        {
            Stream stream = null;

            try
            {
				stream = new ROStream(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
            }
            catch (Exception e)
            {
                CapiDebug.TraceException(e, "[FileCache.CreateStream]");
            }

            return stream;
        }

        FileStream CreateUniqueStream()
        {
            FileStream stream = null;

            // Retries with new GUID names while the chosen name is taken. CreateNew fails if the name
            // already exists, which covers a file appearing between the check and the open.
            while (stream == null)
            {
                string path = Path.Combine(_root, GuidToString(Guid.NewGuid()));

                if (!File.Exists(path))
                {
                    try
                    {
                        stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None);
                    }
                    catch (Exception e)
                    {
                        CapiDebug.TraceException(e, "[FileCache.GetUniqueStream]");
                        if (!File.Exists(path))
                            throw;
                        stream = null;
                    }
                }
            }

            return stream;
        }

        /// <summary>
        /// Any directory left from an earlier run for this system is deleted with its contents, so
        /// the cache always starts empty.
        /// </summary>
        static string GetRootPath(Guid systemId)
        {
            string temp = Environment.GetEnvironmentVariable("temp");

            if (temp == null)
                throw new InvalidOperationException("The environment variable temp must be defined");

            string path = Path.Combine(temp, GuidToString(systemId));

            if (Directory.Exists(path))
                Directory.Delete(path, true);

            Directory.CreateDirectory(path);
            return path;
        }

        static string GuidToString(Guid id)
        {
            // The "B" format gives the braced form, e.g. {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx},
            // which is used as the file or directory name.
            return id.ToString("B");
        }
        /// <summary>
        /// Copies in 512-byte blocks until Read returns 0, then flushes the destination.
        /// </summary>
        static void CopyStream(Stream source, Stream destination)
        {
            byte[] buffer = new byte[DefaultFileBufferSize];

            int read = source.Read(buffer, 0, buffer.Length);

            while (read > 0)
            {
                destination.Write(buffer, 0, read);
                read = source.Read(buffer, 0, buffer.Length);
            }

            destination.Flush();
        }

        static bool TryDeleteFile(string path)
        {
            bool deleted = false;

            try
            {
                File.Delete(path);
                deleted = true;
            }
            catch (Exception e)
            {
                CapiDebug.TraceException(e, "[FileCache.TryDelete()]");
            }

            return deleted;
        }

		/// <summary>
		/// A read-only stream.
		/// </summary>
		private class ROStream : Stream
		{
			private Stream _stream;
			
			/// <summary>
			/// Creates a new read-only stream that delegates calls to the given underlying stream.
			/// </summary>
			/// <param name="stream">The underlying stream</param>
			public ROStream(Stream stream)
			{
				_stream = stream;
			}
			
			/// <summary>
			/// True if the underlying stream supports reading. Otherwise false.
			/// </summary>
			public override bool CanRead
			{
				get
				{
					return _stream.CanRead;
				}
			}
			
			/// <summary>
			/// True if the underlying stream supports seeking. Otherwise false.
			/// </summary>
			public override bool CanSeek
			{
				get
				{
					return _stream.CanSeek;
				}
			}
			
			/// <summary>
			/// Always false, since this is a read-only stream.
			/// </summary>	
			public override bool CanWrite
			{
				get
				{
					return false;
				}
			}
			
			/// <summary>
			/// The length of the underlying stream.
			/// </summary>
			public override long Length
			{
				get
				{
					return _stream.Length;
				}
			}
			
			/// <summary>
			/// The position within the underlying stream.
			/// </summary>
			public override long Position
			{
				get
				{
					return _stream.Position;
				}
				set
				{
					_stream.Position = value;
				}
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
			{
				return _stream.BeginRead(buffer, offset, count, callback, state);
			}

			/// <summary>
			/// You cannot write to a read-only stream, so this method will always throw an exception.
			/// </summary>
			public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
			{
				throw new InvalidOperationException();
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override void Close()
			{
				_stream.Close();
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override int EndRead(IAsyncResult asyncResult)
			{
				return _stream.EndRead(asyncResult);
			}

			/// <summary>
			/// You cannot write to a read-only stream, so this method will always throw an exception.
			/// </summary>
			public override void EndWrite(IAsyncResult asyncResult)
			{
				throw new InvalidOperationException();
			}
		
			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override System.Runtime.Remoting.ObjRef CreateObjRef(Type requestedType)
			{
				return _stream.CreateObjRef(requestedType);
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override bool Equals(object obj)
			{
				return _stream.Equals(obj);
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override void Flush()
			{
				_stream.Flush();
			}
		
			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override int GetHashCode()
			{
				return _stream.GetHashCode();
			}
		
			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override object InitializeLifetimeService()
			{
				return _stream.InitializeLifetimeService();
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				return _stream.Read(buffer, offset, count);
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override int ReadByte()
			{
				return _stream.ReadByte();
			}

			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override long Seek(long offset, SeekOrigin origin)
			{
				return _stream.Seek(offset, origin);
			}

			/// <summary>
			/// A read-only stream cannot set its length, so this method will always throw an exception. 
			/// </summary>
			public override void SetLength(long value)
			{
				throw new InvalidOperationException();
			}
		
			/// <summary>
			/// Delegates to the underlying stream.
			/// </summary>
			public override String ToString()
			{
				return _stream.ToString();
			}

			/// <summary>
			/// You cannot write to a read-only stream, so this method will always throw an exception. 
			/// </summary>
			public override void Write(byte[] buffer, int offset, int count)
			{
				throw new InvalidOperationException();
			}
			
			/// <summary>
			/// You cannot write to a read-only stream, so this method will always throw an exception.
			/// </summary>
			public override void WriteByte(byte value)
			{
				throw new InvalidOperationException();
			}
		}
      
        /// <summary>
        /// Represents a read/write stream backed by a new temporary file.
        /// </summary>
        private class TempFileStream : FileStream
        {
            /// <summary>
            /// GetTempFileName creates an empty file with a unique name, and Create opens that
            /// file.
            /// </summary>
            public TempFileStream() 
                : base(Path.GetTempFileName(), FileMode.Create, 
					FileAccess.ReadWrite, FileShare.None, FileCache.DefaultFileBufferSize)
            {
            }
        }
	}

    /// <summary>
    /// The exception that is thrown when an error occurs in a file cache.  
    /// </summary>
    [Serializable]
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
    public class FileCacheException : BaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DRAVEVIO.Robotics.Controllers.Internal.FileCacheException"/> class. 
        /// </summary>
        /// <remarks>
        /// This constructor initializes the Message property of the new instance to a system-supplied message that describes the error.
        /// <seealso cref="Exception.Message"/> 
        /// </remarks>
        public FileCacheException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DRAVEVIO.Robotics.Controllers.Internal.FileCacheException"/> class. 
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <remarks>
        /// This constructor initializes the Message property of the new instance using <i>message</i>.
        /// <seealso cref="Exception.InnerException"/>
        /// </remarks>
        public FileCacheException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DRAVEVIO.Robotics.Controllers.Internal.FileCacheException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception. </param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        /// <remarks>
        /// This constructor initializes the Message property of the new instance using message and the <see cref="Exception.InnerException"/> property using inner exception.<p/>
        /// An exception that is thrown as a direct result of a previous exception should include a reference to the previous exception in the <see cref="Exception.InnerException"/> property. The InnerException property will return the same value that is passed into the constructor, or a null reference (Nothing in Visual Basic) if the <see cref="Exception.InnerException"/> was not supplied to the constructor instance.
        /// <seealso cref="Exception.InnerException"/>
        /// </remarks>
        public FileCacheException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DRAVEVIO.Robotics.Controllers.Internal.FileCacheException"/> class.
        /// It is used internally on deserialization of the exception.
        /// </summary> 
        /// <param name="info">The serialization info that holds the serialized 
        /// object data about the exception being thrown. </param>
        /// <param name="context">The streaming context that contains contextual 
        /// information about the source or destination.</param>
        protected FileCacheException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Sets the serialization info with information about the exception.
        /// </summary>
        /// <param name="info">The serialization info that holds the serialized 
        /// object data about the exception being thrown.</param>
        /// <param name="context">The streaming context that contains contextual 
        /// information about the source or destination.</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
