/*
 * Keeps a local copy of controller files under a folder named after the system id inside the temp
 * directory; the folder is emptied and recreated on construction. Add copies a stream into a new
 * uniquely named file and records the key-to-path pair in a locked dictionary. GetStream opens a
 * cached file read-only, and GetToTemp copies it to a separate temp file. Invalidate, which also
 * runs when the connection drops, forgets every key and deletes the cached files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.Configuration;

namespace Internal
{
	/// <summary>
	/// Manages caching of files within the system. Updated upon controller-side file
	/// modifications.
	/// </summary>
	internal class FileCache : ControllerBoundObject
	{
		/// <summary>
		/// Used both as the copy buffer size and as the FileStream buffer size.
		/// </summary>
		private const int DefaultFileBufferSize = 512;

		public FileCache( ControllerInternal ctrl )
			 : base( ctrl )
		{
			// Any folder already there for this system id is deleted, so the cache never starts
			// with files from an earlier run.
			this._root = GetRootPath( ctrl.Info.SystemId );
		}

		public void Add( string key, FileInfo file )
		{
			using ( FileStream file2 = file.OpenRead() )
			{
				this.Add( key, file2 );
			}
		}

		public void Add( string key, Stream stream )
		{
			using ( FileStream destination = CreateUniqueStream() )
			{
				CopyStream( stream, destination );

				lock ( this._map )
				{
					// Dictionary.Add throws ArgumentException on a duplicate key, and by that
					// point the data has already been copied to disk.
					this._map.Add( key, destination.Name );
				}
			}
		}

		public Stream GetStream( string key )
		{
			string path = null;
			lock ( this._map )
			{
				if ( this._map.ContainsKey( key ) )
				{
					path = this._map[key];
				}
			}

			if ( path == null )
			{
				return null;
			}

			// The file is opened outside the lock; the result is null either when the key is
			// unknown or when opening fails.
			return CreateReadonlyStream( path );
		}

		public FileInfo GetToTemp( string key )
		{
			string path = null;
			lock ( this._map )
			{
				if ( this._map.ContainsKey( key ) )
				{
					path = this._map[key];
				}
			}

			if ( path == null )
			{
				return null;
			}

			// The copy goes to a new file in the system temp path, so the caller can keep it after
			// Invalidate deletes the cache files.
			return CopyToTemp( path );
		}

		public void Invalidate()
		{
			// Clearing the map and deleting the files under one lock keeps Add and the lookups
			// from registering or resolving a key partway through; files that cannot be deleted
			// are traced and skipped.
			lock ( this._map )
			{
				this._map.Clear();

				string[] files = Directory.GetFiles( this._root );
				foreach ( string file in files )
				{
					TryDeleteFile( file );
				}
			}
		}

		public override void HandleConnectionChanged( bool connected )
		{
			base.HandleConnectionChanged( connected );
			if ( !connected )
			{
				this.Invalidate();
			}
		}

		private static FileInfo CopyToTemp( string path )
		{
			FileInfo info;
			// Read share mode lets other readers hold the file open at the same time.
			using ( FileStream source = new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.Read, DefaultFileBufferSize ) )
			{
				info = CopyStreamToTemp( source );
			}

			return info;
		}

		private static FileInfo CopyStreamToTemp( Stream source )
		{
			FileInfo info;
			using ( TempFileStream file = new TempFileStream() )
			{
				CopyStream( source, file );
				info = new FileInfo( file.Name );
			}

			return info;
		}

		private static Stream CreateReadonlyStream( string path )
		{
			Stream stream = null;
			try
			{
				stream = new ROStream( new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.Read ) );
			}
			catch ( Exception e )
			{
				CapiDebug.TraceException( e, "[FileCache.CreateStream]" );
			}

			return stream;
		}

		private FileStream CreateUniqueStream()
		{
			FileStream tempFile = null;
			while ( tempFile == null )
			{
				// If a file is created between the existence check and the open, CreateNew throws,
				// the exception is traced, and the loop tries again with a fresh GUID.
				string tempFileName = Path.Combine( this._root, GuidToString( Guid.NewGuid() ) );
				if ( !File.Exists( tempFileName ) )
				{
					try
					{
						tempFile = new FileStream( tempFileName, FileMode.CreateNew, FileAccess.Write, FileShare.None );
					}
					catch ( Exception e )
					{
						CapiDebug.TraceException( e, "[FileCache.GetUniqueStream]" );
						tempFile = null;
					}
				}
			}

			return tempFile;
		}

		private static string GetRootPath( Guid systemId )
		{
			// Reads the temp environment variable directly rather than calling Path.GetTempPath,
			// and throws if it is not defined.
			string tempEnv = Environment.GetEnvironmentVariable( "temp" );
			if ( tempEnv == null )
			{
				throw new InvalidOperationException( "The environment variable temp must be defined" );
			}

			string folder = Path.Combine( tempEnv, GuidToString( systemId ) );
			if ( Directory.Exists( folder ) )
			{
				Directory.Delete( folder, true );
			}

			Directory.CreateDirectory( folder );

			return folder;
		}

		private static string GuidToString( Guid id )
		{
			// The B format gives a GUID in braces with hyphens, which is used as a file or folder
			// name.
			return id.ToString( "B" );
		}

		private static void CopyStream( Stream source, Stream destination )
		{
			byte[] buffer = new byte[DefaultFileBufferSize];
			// Copies from the source's current position until Read returns 0, in chunks of up to
			// 512 bytes, then flushes the destination.
			int current = source.Read( buffer, 0, buffer.Length );

			while ( current > 0 )
			{
				destination.Write( buffer, 0, current );
				current = source.Read( buffer, 0, buffer.Length );
			}

			destination.Flush();
		}

		private static bool TryDeleteFile( string path )
		{
			bool retVal = false;
			try
			{
				File.Delete( path );
				retVal = true;
			}
			catch ( Exception e )
			{
				CapiDebug.TraceException( e, "[FileCache.TryDelete()]" );
			}

			return retVal;
		}

		/// <summary>
		/// Forwards reads, seeks and Close to the wrapped stream, while CanWrite is false and every
		/// write or length change throws InvalidOperationException.
		/// </summary>
		private class ROStream : Stream
		{
			private Stream _stream;

			public ROStream( Stream stream )
			{
				this._stream = stream;
			}

			public override bool CanRead
			{
				get { return this._stream.CanRead; }
			}

			public override bool CanSeek
			{
				get { return this._stream.CanSeek; }
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override long Length
			{
				get { return this._stream.Length; }
			}

			public override long Position
			{
				get { return this._stream.Position; }
				set { this._stream.Position = value; }
			}

			public override IAsyncResult BeginRead( byte[] buffer, int offset, int count, AsyncCallback callback, object state )
			{
				return this._stream.BeginRead( buffer, offset, count, callback, state );
			}

			public override IAsyncResult BeginWrite( byte[] buffer, int offset, int count, AsyncCallback callback, object state )
			{
				throw new InvalidOperationException();
			}

			public override void Close()
			{
				this._stream.Close();
			}

			public override int EndRead( IAsyncResult asyncResult )
			{
				return this._stream.EndRead( asyncResult );
			}

			public override void EndWrite( IAsyncResult asyncResult )
			{
				throw new InvalidOperationException();
			}

			public override System.Runtime.Remoting.ObjRef CreateObjRef( Type requestedType )
			{
				return this._stream.CreateObjRef( requestedType );
			}

			public override bool Equals( object obj )
			{
				return this._stream.Equals( obj );
			}

			public override void Flush()
			{
				this._stream.Flush();
			}

			public override int GetHashCode()
			{
				return this._stream.GetHashCode();
			}

			public override object InitializeLifetimeService()
			{
				return this._stream.InitializeLifetimeService();
			}

			public override int Read( byte[] buffer, int offset, int count )
			{
				return this._stream.Read( buffer, offset, count );
			}

			public override int ReadByte()
			{
				return this._stream.ReadByte();
			}

			public override long Seek( long offset, SeekOrigin origin )
			{
				return this._stream.Seek( offset, origin );
			}

			public override void SetLength( long value )
			{
				throw new InvalidOperationException();
			}

			public override string ToString()
			{
				return this._stream.ToString();
			}

			public override void Write( byte[] buffer, int offset, int count )
			{
				throw new InvalidOperationException();
			}

			public override void WriteByte( byte value )
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// FileMode.Create overwrites any existing file with the generated name, and FileShare.None
		/// keeps other handles out while the stream is open.
		/// </summary>
		private class TempFileStream : FileStream
		{
			public TempFileStream()
				 : base( TempFileNameHelper.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, FileCache.DefaultFileBufferSize )
			{
			}
		}

		private string _root;
		/// <summary>
		/// Maps each cache key to the full path of its file under _root; the dictionary is also the
		/// lock that guards every access.
		/// </summary>
		private Dictionary<string, string> _map = new Dictionary<string, string>();
	}

	internal static class TempFileNameHelper
	{
		public static string GetTempFileName()
		{
			// Joins the system temp path with a GUID in 32 hex digits and a .tmp extension.
			string retVal = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".tmp" );

			return retVal;
		}
	}
}
