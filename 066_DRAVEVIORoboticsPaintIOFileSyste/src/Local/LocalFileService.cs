using System;
using System.Collections.ObjectModel;
using System.IO;
 
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Local
{
	///<summary>
	///Local filesystem implementation
	///</summary>
	public class LocalFileService : FileService
	{
		#region Private fields
		private DirectoryInfo m_rootFullPath;
		#endregion


		///<summary>
		///C'tor
		///</summary>
		public LocalFileService(string root )  
		{
			// m_root is kept exactly as passed; it is resolved to an absolute path only lazily in
			// RootFullPath when listing results are built.
			m_root = root;
		}


		#region FileService implementation
		///<summary>
		///The communication type, always returns "LOCAL"
		///</summary>
		public override string CommunicationType { get { return "LOCAL"; } }
		///<summary>
		///Always true since the local disk is always available
		///</summary>
		public override bool Connected { get { return true; } }
		
		///<summary>
		///see <see cref="FileService.GetDir"/>
		///</summary>
		public override Collection<FileSystemInfo> GetDir( string path ) 
		{ 
			return GetDir( path, null );
		}
		
		///<summary>
		///see <see cref="FileService.GetDir"/>
		///</summary>
		public override Collection<FileSystemInfo> GetDir(string path, string searchPattern)
		{
			// if the searchPattern is an empty string then we need to clear it so we get the files/directories and not just the path
			if (searchPattern != null && searchPattern.Length == 0)
			{
				// An empty pattern is turned into null so the pattern-free GetDirectories/GetFiles
				// overloads are used and the full listing comes back.
				searchPattern = null;
			}

			// retrieve the data 
			if (CheckValidPath(path))
			{
				// Directories are added before files, so callers see folders first in the returned
				// collection. An invalid path returns null rather than an empty collection.
				Collection<FileSystemInfo> fileSystemInfo = new Collection<FileSystemInfo>();
				string fullPath = GetFullPath(path);
				FindDirectories(fileSystemInfo, fullPath, searchPattern);
				FindFiles(fileSystemInfo, fullPath, searchPattern);
				return fileSystemInfo;
			}
			return null;
		}


		///<summary>
		///see <see cref="FileService.DeleteFile"/>
		///</summary>
		public override void DeleteFile( string path, string userName, string userComment )
		{
			// The existence check makes deleting a missing file a silent no-op instead of an
			// error.
			if ( CheckValidPath( path ) && File.Exists( GetFullPath( path ) ) )
			{
				// Remove a single file
				File.Delete( GetFullPath( path ) );
			}
		}


		///<summary>
		///see <see cref="FileService.FileExists"/>
		///</summary>
		public override bool FileExists( string path ) 
		{ 
			return ( CheckValidPath( path ) && File.Exists( GetFullPath( path ) ) );
		}

		///<summary>
		///see <see cref="FileService.CreateDirectory"/>
		///</summary>
		public override void CreateDirectory(string path, string userName, string userComment)
		{
			if (CheckValidPath(path))
			{
				// Create a directory
				Directory.CreateDirectory(GetFullPath(path));
			}
		}

		///<summary>
		///see <see cref="FileService.DeleteDirectory"/>
		///</summary>
		public override void DeleteDirectory(string path, string userName, string userComment)
		{
			// The recursive flag removes the whole tree, including non-empty folders; a missing
			// directory is ignored.
			if (CheckValidPath(path) && Directory.Exists(GetFullPath(path)))
			{
				//Remove 
				Directory.Delete(GetFullPath(path), true);
			}
		}


		///<summary>
		///see <see cref="FileService.DirectoryExists"/>
		///</summary>
		public override bool DirectoryExists( string path ) 
		{
			return ( CheckValidPath( path ) && Directory.Exists( GetFullPath( path ) ) );
		}

		///<summary>
		///see <see cref="FileService.Rename"/>
		///</summary>
		public override void Rename( string oldPath, string newPath, string userName, string userComment )
		{
			if ( CheckValidPath( oldPath ) && CheckValidPath( newPath ) )
			{
				// Only files are moved; a directory or a missing source is silently skipped.
				// File.Move throws if the target already exists.
				if ( FileExists( oldPath ) )
					File.Move( GetFullPath( oldPath ), GetFullPath( newPath ) );
			}
		}

		///<summary>
		///see <see cref="FileService.GetFile"/>
		///</summary>
		public override Stream GetFile( string path ) 
		{
			if ( CheckValidPath( path ) )
			{

				// A path ending in a separator has no file name, so it is treated as a folder and
				// yields null.
				if (Path.GetFileName(path).Length == 0)
				{
					return null;
				}
				
				if ( FileExists( path ) )
				{
					// The whole file is copied into memory, so the caller receives a stream that
					// does not hold the file open. Its position is reset to the start before it is
					// returned.
					MemoryStream outputStream = new MemoryStream();
					FileStream localFile = null;
					try
					{
						localFile = File.Open( GetFullPath( path ), FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
						byte[] buffer = new byte[255];

						int   bytesRead = 0;
						long  bytesTotal = 0;
						while ( ( bytesRead = localFile.Read( buffer, 0, 255 ) ) > 0 )
						{
							bytesTotal += bytesRead;
							outputStream.Write( buffer, 0, bytesRead );

							// Progress is raised after every chunk with the running total, for
							// example 255, 510, 600 for a 600-byte file.
							FireByteTransferedEvent( path, bytesTotal );
						}

						outputStream.Seek( 0, SeekOrigin.Begin);
					}
					finally
					{
						if ( localFile != null)
							localFile.Close();
					}
					return outputStream;
				}
			}
			return null;
		}

		///<summary>
		///see <see cref="FileService.Put"/>
		///</summary>
		public override void Put( string path, Stream stream ) 
		{
			if ( CheckValidPath( path ) )
			{
				FileStream localFile = null;
				try
				{
					// File.Create truncates any existing file, so a null stream leaves an empty
					// file at the path.
					localFile = File.Create( GetFullPath( path ) );

					if ( stream != null )
					{
						// The source is rewound so the whole stream is written even if it was
						// already read; this requires a seekable stream.
						stream.Seek( 0, SeekOrigin.Begin );

						byte[] buffer = new byte[255];
						int bytesRead = 0;
						long bytesTotal = 0;
						while( ( bytesRead = stream.Read( buffer, 0, 255 ) ) > 0 )
						{
							bytesTotal += bytesRead;
							localFile.Write( buffer, 0, bytesRead );
							FireByteTransferedEvent( path, bytesTotal );
						}
						localFile.Flush();
					}
				}
				finally
				{
					if ( localFile != null )
						localFile.Close();
				}
			}
		}
		#endregion FileService implementation

		#region Helper Functions
		void FireByteTransferedEvent( string fileName, long total )
		{
			this.OnByteTransferred( new ByteTransferredEventArgs( fileName, total ) );
		}

		/// <summary>
		/// Find files based upon the searchPattern specified
		/// </summary>
		/// <param name="fileSystemInfo">The collection of files to update</param>
		/// <param name="fullPath">the fullpath to the directory to look for files</param>
		/// <param name="searchPattern">the pattern to use in our search</param>
		void FindFiles(Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
		{
			string[] files = null;
			if (searchPattern == null)
			{
				files = Directory.GetFiles(fullPath);
			}
			else
			{
				files = Directory.GetFiles(fullPath, searchPattern);
			}

			foreach (string file in files)
			{
				FileInfo fi = new FileInfo(file);
				fileSystemInfo.Add(ConvertToFileSystemInfo(fi));
			}
		}
		
		/// <summary>
		/// Find directories based upon the searchPattern specified
		/// </summary>
		/// <param name="fileSystemInfo">The collection of directories to update</param>
		/// <param name="fullPath">The fullpath to the directory to look for directories</param>
		/// <param name="searchPattern">the pattern to use</param>
		void FindDirectories(Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
		{
			string[] directories = null;
			if (searchPattern == null)
			{
				directories = Directory.GetDirectories(fullPath);
			}
			else
			{
				directories = Directory.GetDirectories(fullPath, searchPattern);
			}

			foreach (string directory in directories)
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(directory);
				fileSystemInfo.Add(ConvertToFileSystemInfo(directoryInfo));
			}
		}

		private string RootFullPath
		{
			get
			{
				if (m_rootFullPath == null)
				{
					// Resolved once and cached; the relative paths in listings depend on m_root
					// staying unchanged after first use.
					m_rootFullPath = new DirectoryInfo(m_root);
				}
				return m_rootFullPath.FullName;
			}
		}

		private FileSystemInfo ConvertToFileSystemInfo(DirectoryInfo dirInfo)
		{
			// The root prefix is cut out of the full name to give a root-relative path, for
			// example C:\root\a\b becomes \a\b. Replace removes every occurrence of the prefix,
			// not only the leading one.
			return new FileSystemInfo(0, 
									  dirInfo.Name, 
									  dirInfo.FullName.Replace(RootFullPath, ""), 
									  dirInfo.LastWriteTime, 
									  true);
		}

		private FileSystemInfo ConvertToFileSystemInfo(FileInfo fileInfo )
		{
			return new FileSystemInfo(fileInfo.Length,
									  fileInfo.Name,
									  fileInfo.FullName.Replace(RootFullPath, ""),
									  fileInfo.LastWriteTime,
									  false);
		}

		///<summary>
		///Get the full path
		///</summary>
		/// <param name="path">representing a relative path</param>
		/// <returns>the full path</returns>
		private string GetFullPath( string path )
		{
			// A null path or "/" maps to the root itself.
			if (path == null || path == "/")
			{
				return m_root;
			}
			
			// A single leading slash or backslash is stripped; otherwise Path.Combine would treat
			// the path as rooted and discard m_root.
			if ( path.StartsWith( "/" ) || path.StartsWith( "\\" ) )
				path = path.Substring( 1 );

			return Path.Combine(m_root, path);
		}
		#endregion
	}
}
