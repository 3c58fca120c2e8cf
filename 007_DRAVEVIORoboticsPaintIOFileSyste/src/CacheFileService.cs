namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Net.Sockets;

	/// <summary>
	/// <para>Responsible for communications with a <see cref="Replica"/> and 
	/// initializing the <see cref="IReplica"/> to start updating and watching replica file system.
	/// </para>
	/// <para>
	/// Objects of this class are created using the <see cref="CacheFactory.CreateCacheFileService()"/> method.  <br/>
	/// Simple usage: <br />
	/// <code>
	/// CacheFactory factory = CacheFactory.Current;
	/// CacheFileService fileservice = factory.CreateReplicaFileService(new TcpFileService(...), CacheType.Local);
	/// 
	/// try
	/// {
	///     var dir = fileservice.GetDir(@"C:\programdata\DRAVEVIO"), ...);
	/// }
	/// catch (Exception ex)
	/// {
	///   Console.WriteLine(ex.Message);
	/// }
	/// </code>
	/// </para>
	/// </summary>
	/// <seealso cref="CacheFactory"/>
	public class CacheFileService : FileService
	{
		/// <summary>
		/// Occurs when a number of bytes have been sent from the ReplicaFileService. Useful for showing a progress bar for file transfers
		/// </summary>
		public override event System.EventHandler<ByteTransferredEventArgs> ByteTransferred
		{
			// The forwarding handler on the wrapped service is attached only on the first
			// subscription, so many subscribers cost one hook on the remote side.
			add
			{
				// The delegate is combined outside the lock, so only the subscriber count is
				// serialized, not the delegate itself.
				m_byteTransferred += value;
				lock(this)
				{
					if(this.connectedToEventCount == 0)
					{
						m_fileService.ByteTransferred += new EventHandler<ByteTransferredEventArgs>(m_fileService_ByteTransferred);
					}
					connectedToEventCount++;
				}
			}
			remove
			{
				m_byteTransferred -= value;
				lock(this)
				{
					// Each remove lowers the count even when the handler was never added, so an
					// unmatched remove can leave the count out of step with the wrapped service's
					// subscription.
					connectedToEventCount--;
					if(this.connectedToEventCount == 0)
					{
						// A fresh delegate for the same instance method compares equal, so this
						// detaches the handler that was attached on the first add.
						m_fileService.ByteTransferred -= new EventHandler<ByteTransferredEventArgs>(m_fileService_ByteTransferred);
					}
				}
			}
		}
		private event System.EventHandler<ByteTransferredEventArgs> m_byteTransferred;
		private int connectedToEventCount = 0;
		/// <summary>
		/// Non-null only while GetFile or Put is running here; progress events are forwarded only
		/// while it is set.
		/// </summary>
		private string m_fileBeingTransferred;
		/// <summary>
		/// Occurs when a cache has been invalidated.
		/// </summary>
		public event EventHandler<CacheInvalidatedEventArgs> CacheInvalidated;

		/// <summary>
		/// Transfers started by the updater leave the field null, so their progress is kept from
		/// subscribers.
		/// </summary>
		void m_fileService_ByteTransferred(object sender, ByteTransferredEventArgs e)
		{
			if(m_byteTransferred != null)
			{
				// only show changes for transfer initialized in this class. 
				// The transfer initialized by the updater should be transparent
				if(this.m_fileBeingTransferred != null)
				{
					m_byteTransferred(sender, e);
				}
			}
		}
		/// <summary>
		/// Notifing of any error that occurred within the Cache (while updating the cache)
		/// </summary>
		public event EventHandler<CacheUpdateExceptionEventArgs> CacheUpdateException;
		/// <summary>
		/// Before the cache is about to be updated
		/// </summary>
		public event EventHandler<CacheBeforeStartEventArgs> CacheUpdateBeforeStart;
		/// <summary>
		/// After the cache is has been updated but before any files are started to be copied.
		/// </summary>
		public event EventHandler<CacheUpdateStartEventArgs> CacheUpdateStart;
		/// <summary>
		/// After the cache has been updated.
		/// </summary>
		public event EventHandler<CacheUpdateCompletedEventArgs> CacheUpdateComplete;
		/// <summary>
		/// Start of update for an individual file
		/// </summary>
		public event EventHandler<CacheFileUpdateStartEventArgs> CacheFileUpdateStart;
		/// <summary>
		/// End of update for an individual file
		/// </summary>
		public event EventHandler<CacheFileUpdateCompleteEventArgs> CacheFileUpdateComplete;
		/// <summary>
		/// Raises the <see cref="CacheUpdateException"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheUpdateExceptionEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheUpdateException(CacheUpdateExceptionEventArgs e)
		{
			if(CacheUpdateException != null)
			{
				CacheUpdateException(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="CacheFileUpdateComplete"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheFileUpdateCompleteEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheFileUpdateComplete(CacheFileUpdateCompleteEventArgs e)
		{
			if(CacheFileUpdateComplete != null)
			{
				CacheFileUpdateComplete(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="CacheFileUpdateStart"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheFileUpdateStartEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheFileUpdateStart(CacheFileUpdateStartEventArgs e)
		{
			if(CacheFileUpdateStart != null)
			{
				CacheFileUpdateStart(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="CacheUpdateComplete"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheUpdateCompletedEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheUpdateComplete(CacheUpdateCompletedEventArgs e)
		{
			if(CacheUpdateComplete != null)
			{
				CacheUpdateComplete(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="CacheUpdateStart"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheUpdateStartEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheUpdateStart(CacheUpdateStartEventArgs e)
		{
			if(CacheUpdateStart != null)
			{
				CacheUpdateStart(this, e);
			}
		}
		/// <summary>
		/// Raises the <see cref="CacheUpdateBeforeStart"/> event.
		/// </summary>
		/// <param name="e">A <see cref="CacheBeforeStartEventArgs"/> that contains the event data.</param>
		protected internal void OnCacheUpdateBeforeStart(CacheBeforeStartEventArgs e)
		{
			if(CacheUpdateBeforeStart != null)
			{
				CacheUpdateBeforeStart(this, e);
			}
		}
		/// <summary>
		/// The underlying FileService
		/// </summary>
		protected FileService m_fileService = null;
		/// <summary>
		/// The underlying cache
		/// </summary>
		private ICache m_cache;
		/// <summary>
		/// The replica ID
		/// </summary>
		protected string m_ReplicaId;
		/// <summary>
		/// A list of directories that are filtered in the replica/cache
		/// </summary>
		private List<string> m_exclusionFilter = new List<string>();
		/// <summary>
		/// Locks the cache update; none of the shown methods take it.
		/// </summary>
		private object lockCacheUpdate = new object();
        protected bool _test;

		/// <summary>
		/// Initializes a new instance of the <see cref="CacheFileService"/> class.
		/// </summary>
		/// <param name="fileService">The underlying <see cref="FileService"/>.</param>
		/// <param name="replicaId">The replica identifier.</param>
		/// <param name="root">The directory to run the replica/cache on</param>
		/// <param name="cacheType">Type of the cache to use.</param>
		internal CacheFileService(FileService fileService, string replicaId, string root, CacheType cacheType, bool start, bool test) 
		{
			// The test flag has to be set before anything reads IsOffline, because test mode
			// forces online behaviour.
			this._test = test;
			// The root and replica id are stored before CreateCache, because the cache is built
			// from these fields.
			m_root = root;
			m_ReplicaId = replicaId;
			// Validation runs after the fields are assigned, so a failing call still leaves them
			// set on the object that is thrown away.
			CheckArguments(fileService, replicaId);
			this.m_fileService = fileService;
			// Only CacheType.Local creates a cache; any other type leaves m_cache null, and later
			// calls through it throw.
			this.CreateCache(cacheType);
			// A root change on the remote side invalidates the whole mirror.
			m_fileService.RootChanged += new EventHandler<RootChangedEventArgs>(m_fileService_RootChanged);
			if (start)
			{
				m_cache.Start();
			}
		}

		/// <summary>
		/// Gets the replica.
		/// </summary>
		/// <value>The replica <see cref="FileService"/> that is used.</value>
		internal FileService FileService
		{
			get { return m_fileService; }
		}

        /// <summary>
        /// Gets a value indicating whether the service runs in test mode.
        /// </summary>
        /// <value><c>true</c> if in test mode; otherwise, <c>false</c>.</value>
        internal bool Test
        {
            get { return _test; }
        }

		internal string Root
		{
			get { return m_root; }
		}

		/// <summary>
		/// This is a wrapping overload that always starts the cache and never runs in test mode.
		/// </summary>
		internal CacheFileService(CacheFileService fileService, string replicaId, string root, CacheType cacheType)
			: this((FileService)fileService, replicaId, root, cacheType, true, false)
		{
		}
		/// <summary>
		/// add/Remove/Get the <see cref="System.String"/> collection where each string represents a directory that should be excluded from the replica/cache
		/// </summary>
		/// <value>The exclusion filter.</value>
		public List<string> GetExclusionFilter
		{
			get { return m_exclusionFilter; }
			// The setter replaces the list without notifying the cache, so exclusions set this way
			// are not passed to m_cache.AddExclusionFilter.
			set { m_exclusionFilter = value; }
		}

		/// <summary>
		/// Turn on or off debug messages
		/// </summary>
		/// <example> <code>
		/// CacheFileService fileService= /* initialize the CachFileService. */;
		/// fileService.ShowDebugMessages = true;
		/// </code>
		/// </example>
		public bool ShowDebugMessages
		{
			get { return Log.ShowDebugMessages; }
			set { Log.ShowDebugMessages = value; }
		}
		/// <summary>
		/// Gets or sets the cache.
		/// </summary>
		/// <value>The cache.</value>
		internal ICache Cache
		{
			get
			{
				return m_cache;
			}
			set
			{
				this.m_cache = value;
			}
		}

		/// <summary>
		/// Creates the cache.
		/// </summary>
		/// <param name="cacheType">Type of the cache to use.</param>
		internal virtual void CreateCache(CacheType cacheType)
		{
			if (cacheType == CacheType.Local)
			{
				m_cache = new DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local.LocalCache(m_fileService, this, m_ReplicaId, m_root);
			}
		}

		/// <summary>
		/// Gets the cache id.
		/// </summary>
		/// <value>The cache id.</value>
		public string CacheId
		{
			get { return m_cache.ReplicaId; }
			internal set { m_ReplicaId = value; }
		}

        /// <summary>
        /// Gets  the update time.
        /// </summary>
        public TimeSpan TimeToRun
        {
            get { return m_cache.TimeToRun; }
        }

		/// <summary>
		/// Checks the arguments.
		/// </summary>
		/// <param name="fileService">The file service.</param>
		/// <param name="replicaId">The replica id.</param>
		private static void CheckArguments(FileService fileService, string replicaId)
		{
			if (fileService == null)
			{
				// An ArgumentException is thrown for a null service rather than an
				// ArgumentNullException.
				throw new ArgumentException("fileService argument can not be null");
			}
			if ((replicaId == null) || (replicaId.Length == 0))
			{
				throw new ArgumentException("replicaId argument can not be null or empty");
			}
		}

		/// <summary>
		/// Handles the RootChanged event of the m_fileService control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void m_fileService_RootChanged(object sender, RootChangedEventArgs e)
		{
			Invalidate("Root changed", e.NewRoot);
		}

		/// <summary>
		/// Gets the type of the communication.
		/// </summary>
		/// <value>The type of the communication.</value>
		/// <example>returns "Replica"</example>
		public override string CommunicationType
		{
			get { return "Replica - " + m_fileService.CommunicationType; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is connected.
		/// </summary>
		/// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
		public override bool Connected
		{
			get { return m_fileService.Connected; }
		}

		/// <summary>
		/// Gets the directories and files in the directory given by 'path'.
		/// </summary>
		/// <param name="path">The path of the directory.</param>
		/// <returns>A collection of the replica directories and files</returns>
		/// <example>
		/// The below returns a list of each directory and file in the replica "C:/programdata/DRAVEVIO" directory on the robot. The cache needs to be setup as "C:/programdata" on the robot.<br />
		/// <code lang="cs">
		/// CacheFileService c_fileservice = /* (initialize cache - not shown here) */;
		/// Collection&lt;FileSystemInfo&gt; files = c_fileservice.GetDir("C:/programdata/DRAVEVIO");
		/// </code>
		/// <code lang="vb">
		/// Dim c_fileservice as CacheFileService
		/// ' (initialize cache - not shown here)
		/// Dim files as Collection(Of FileSystemInfo) = c_fileservice.GetDir("C:/programdata/DRAVEVIO")
		/// </code>
		/// </example>
		public override Collection<FileSystemInfo> GetDir(string path)
		{
			// Excluded paths look empty instead of throwing, which keeps directory listings
			// working across excluded folders.
			if (InExclusionFilter(path))
			{
				return new Collection<FileSystemInfo>();
			}
			// This validity check is only logged; the mirror is used whether it is valid or not.
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "GetDir({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, cacheValid);

			// When offline, the mirror answers without trying the remote side.
			if (IsOffline)
			{
				return m_cache.GetDir(path);
			}
			else
			{
				try
				{
					return m_fileService.GetDir(path);
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						return m_cache.GetDir(path);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the directories and files in the directory given by 'path'+ 'searchPattern'.
		/// </summary>
		/// <param name="path">The path of the directory.</param>
		/// <param name="searchPattern">The search pattern of the files. ie "*.cfg".</param>
		/// <returns>A collection of the replica directories and files</returns>
		/// <example>
		/// The below returns a list of every  configuration file (.cfg file is specified below) in the replica "C:/programdata/DRAVEVIO" directory on the robot. The cache needs to be setup as "C:/programdata" on the robot.<br />
		/// <code lang="cs">
		/// CacheFileService c_fileservice = /* (initialize cache - not shown here) */;
		/// Collection&lt;FileSystemInfo&gt; files = c_fileservice.GetDir("C:/programdata/DRAVEVIO", "*.cfg");
		/// </code>
		/// <code lang="vb">
		/// Dim c_fileservice as CacheFileService
		/// ' (initialize cache - not shown here)
		/// Dim files as Collection(Of FileSystemInfo) = c_fileservice.GetDir("C:/programdata/DRAVEVIO", "*.cfg")
		/// </code>
		/// </example>
		public override Collection<FileSystemInfo> GetDir(string path, string searchPattern)
		{
			if (InExclusionFilter(path))
			{
				return new Collection<FileSystemInfo>();
			}
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "GetDir({0}, {1}) on cacheId: {2}, CacheValid = {3}", path, searchPattern, CacheId, cacheValid);
			if (IsOffline)
			{
				return m_cache.GetDir(path, searchPattern);
			}
			else
			{
				try
				{
					return m_fileService.GetDir(path, searchPattern);
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						return m_cache.GetDir(path, searchPattern);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the directories and files in the directory given by 'path'+'searchPattern' and 'searchOption'.
		/// </summary>
		/// <param name="path">The path of the directory.</param>
		/// <param name="searchPattern">The search pattern of the files. ie "*.cfg".</param>
		/// <param name="searchOption">The search option.</param>
		/// <returns>A collection of the replica directories and files</returns>
		/// <example>
		/// The below returns a list of every .cfg file in the replica "C:/programdata/DRAVEVIO" directory, and any directories and files under that directory on the robot. <br />
		/// The cache needs to be setup as "C:/programdata" on the robot.<br />
		/// <code lang="cs">
		/// CacheFileService c_fileservice = /* (initialize cache - not shown here) */;
		/// Collection&lt;FileSystemInfo&gt; files = c_fileservice.GetDir("C:/programdata/DRAVEVIO", "*.cfg", SearchOption.AllDirectories);
		/// </code>
		/// <code lang="vb">
		/// Dim c_fileservice as CacheFileService
		/// ' (initialize cache - not shown here)
		/// Dim files as Collection(Of FileSystemInfo) = c_fileservice.GetDir("C:/programdata/DRAVEVIO", "*.cfg", SearchOption.AllDirectories)
		/// </code>
		/// </example>
		public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
		{
			if (InExclusionFilter(path))
			{
				return new Collection<FileSystemInfo>();
			}
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "GetDir({0}, {1}, {2}) on cacheId: {3}, CacheValid = {4}", path, searchPattern, searchOption, CacheId, cacheValid);
			if (IsOffline)
			{
				return m_cache.GetDir(path, searchPattern, searchOption);
			}
			else
			{
				try
				{
					return m_fileService.GetDir(path, searchPattern, searchOption);
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						return m_cache.GetDir(path, searchPattern, searchOption);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes a file.
		/// </summary>
		/// <param name="path">The file to be deleted in the replica.</param>
		public override void DeleteFile(string path)
		{
			// Writes into excluded folders are rejected, because the mirror could never reflect
			// them.
			if (InExclusionFilter(path))
			{
				throw new CacheException(string.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
			}
			Log.DebugMessage(CacheId, "DeleteFile({0}) on cacheId:{1}", path, CacheId);
			// The remote write comes first; if it throws, the mirror is not invalidated.
			m_fileService.DeleteFile(path);
			Invalidate("Delete file", path);
		}

		/// <summary>
		/// Gets a value indicating whether the specified file exists.
		/// </summary>
		/// <param name="path">The file.</param>
		/// <returns><c>true</c> if file exists; otherwise, <c>false</c>.</returns>
		public override bool FileExists(string path)
		{
			if (InExclusionFilter(path))
			{
				// Excluded paths report that nothing exists there, even if the remote file does.
				return false;
			}
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "FileExists({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, cacheValid);
			if (IsOffline)
			{
				return m_cache.FileExists(path);
			}
			else
			{
				try
				{
					return m_fileService.FileExists(path);
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						return m_cache.FileExists(path);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Creates a directory.
		/// </summary>
		/// <param name="path">The directory to create path</param>
		public override void CreateDirectory(string path)
		{
			if (InExclusionFilter(path))
			{
				throw new CacheException(string.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
			}
			Log.DebugMessage(CacheId, "CreateDirectory({0}) on cacheId:{1}", path, CacheId);
			m_fileService.CreateDirectory(path);
			Invalidate("Create directory", path);
		}

		/// <summary>
		/// Deletes a directory.
		/// </summary>
		/// <param name="path">The directory to delete path</param>
		public override void DeleteDirectory(string path)
		{
			if (InExclusionFilter(path))
			{
				throw new CacheException(string.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
			}
			Log.DebugMessage(CacheId, "DeleteDirectory({0}) on cacheId:{1}", path, CacheId);
			m_fileService.DeleteDirectory(path);
			Invalidate("Delete directory", path);
		}

		/// <summary>
		/// Gets a value indicating whether the specified directory exists.
		/// </summary>
		/// <param name="path">The directory to check.</param>
		/// <returns><c>true</c> if directory exists; otherwise, <c>false</c>.</returns>
		public override bool DirectoryExists(string path)
		{
			if (InExclusionFilter(path))
			{
				return false;
			}
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "DirectoryExists({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, cacheValid);

			if (IsOffline)
			{
				return m_cache.DirectoryExists(path);
			}
			else
			{
				try
				{
					return m_fileService.DirectoryExists(path);
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						return m_cache.DirectoryExists(path);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Renames a specified file to a new location and file name.
		/// </summary>
		/// <param name="oldPath">The file to rename.</param>
		/// <param name="newPath">The new name of directory or file.</param>
		public override void Rename(string oldPath, string newPath)
		{
			// Moving into or out of an excluded folder is refused as well, otherwise a file would
			// slip past the filter.
			if (InExclusionFilter(oldPath) || InExclusionFilter(newPath))
			{
				throw new CacheException(string.Format("either oldPath:{0} or newPath:{1} is in the exclusion filter, operation is not allowed", oldPath, newPath));
			}
			Log.DebugMessage(CacheId, "Rename({0}, {1}) on cacheId:{2}", oldPath, newPath, CacheId);
			m_fileService.Rename(oldPath, newPath);
			// Only the old path is passed on in the event, but Invalidate clears the whole mirror
			// anyway.
			Invalidate("Rename", oldPath);
		}

		/// <summary>
		/// Renames a directory.
		/// </summary>
		/// <param name="oldPath">The directory to rename.</param>
		/// <param name="newPath">The new name of the directory.</param>
		public override void RenameDir(string oldPath, string newPath)
		{
			if (InExclusionFilter(oldPath) || InExclusionFilter(newPath))
			{
				throw new CacheException(string.Format("either oldPath:{0} or newPath:{1} is in the exclusion filter, operation is not allowed", oldPath, newPath));
			}
			Log.DebugMessage(CacheId, "Rename({0}, {1}) on cacheId:{2}", oldPath, newPath, CacheId);
			m_fileService.RenameDir(oldPath, newPath);
			Invalidate("Rename", oldPath);
		}

		/// <summary>
		/// Gets a file .
		/// </summary>
		/// <param name="path">The path to the file to get.</param>
		/// <returns>The file if it exists otherwise null.</returns>
		public override Stream GetFile(string path)
		{
			if (InExclusionFilter(path))
			{
				// Excluded files return null, the same as a missing file.
				return null;
			}
			// This marks the transfer as started here, so its progress events reach subscribers.
			m_fileBeingTransferred = path;
			Stream s = null;
			bool cacheValid = IsCacheValid(path);
			Log.DebugMessage(CacheId, "GetFile({0}) on cacheId: {1}, CacheValid = {2}", path, CacheId, cacheValid);
			if (IsOffline)
			{
				s = m_cache.Get(path);
			}
			else
			{
				try
				{
					s = m_fileService.GetFile(path);                    
				}
				catch (SocketException)
				{
					// when the cache has been updated once , we can work offline (use the cache)
					if (m_cache.IsUpdateCompletedOnce || IsOffline)
					{
						// This early return, like an exception, leaves m_fileBeingTransferred set,
						// so later updater transfers would be reported too.
						return m_cache.Get(path);
					}
					throw;
				}
			}
			m_fileBeingTransferred = null;
			return s;
		}

		/// <summary>
		/// Puts a file into replica.
		/// </summary>
		/// <param name="path">The destination path of the file including the file name.</param>
		/// <param name="stream">The file contents in the format of a <see cref="Stream"/>.</param>
		public override void Put(string path, Stream stream)
		{
			if (InExclusionFilter(path))
			{
				throw new CacheException(string.Format("Path:{0} is in the exclusion filter, operation is not allowed", path));
			}
			// If Put throws, the marker stays set for the same reason.
			m_fileBeingTransferred = path;
			Log.DebugMessage(CacheId, "Put({0}, {1}) on cacheId:{2}", path, "Stream", CacheId);
			m_fileService.Put(path, stream);
			Invalidate("Put", path);
			m_fileBeingTransferred = null;
		}

		/// <summary>
		/// Checks the path to see if it is in the exclusion filter.
		/// </summary>
		/// <param name="path">The path to check.</param>
		/// <returns><c>true</c> if it is in exclusion filter; otherwise, return <c>false</c>.</returns>
		private bool InExclusionFilter(String path)
		{
			foreach (String filterIn in m_exclusionFilter)
			{
				// A filter entry matches its own directory and everything below it.
				if (FileSystemPath.InPath(filterIn, path, SearchOption.AllDirectories))
				{
					Log.DebugMessage(CacheId, "Path: {0} is in exclusion filter on CacheId:{1}", path, CacheId);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether the last cache is valid.
		/// </summary>
		/// <returns><c>true</c> if the last cache is valid; otherwise, return <c>false</c>.</returns>
		public bool IsCacheValid()
		{
			bool valid = m_cache.IsValid;
			return valid;
		}

		/// <summary>
		/// Determines whether the last cache is valid.
		/// </summary>
		/// <returns><c>true</c> if the last cache is valid; otherwise, return <c>false</c>.</returns>
		protected bool IsCacheValid(String path)
		{
			bool cacheValid = IsCacheValid();
			// A valid cache still counts as invalid for excluded paths; an invalid cache stays
			// invalid.
			return cacheValid ? !InExclusionFilter(path) : cacheValid;
		}

		/// <summary>
		/// Updates the cache.
		/// </summary>
		public virtual void UpdateCache()
		{
			Log.DebugMessage(CacheId, "UpdateCache on CacheId:{0}", CacheId);
			m_cache.UpdateCache();
		}
		/// <summary>
		/// Starts the cache synchronize operation.
		/// </summary>
		public virtual void Start()
		{
			Log.DebugMessage(CacheId, "Start on CacheId:{0}", CacheId);
            m_cache.Start();
        }

		/// <summary>
		/// Stops the cache synchronize operation.
		/// </summary>
		public virtual void Stop()
		{
			Log.DebugMessage(CacheId, "Stop on CacheId:{0}", CacheId);
            m_cache.Stop();
        }

		/// <summary>
		/// Pauses the cache synchronize operation.
		/// </summary>
		public void Pause()
		{
			Log.DebugMessage(CacheId, "Pause on CacheId:{0}", CacheId);
			m_cache.Pause();
		}

		internal void DeleteCache()
		{
			m_cache.DeleteCache();
		}

		/// <summary>
		/// Adds a directory to exclusion filter. A directory in this list will not be cached to local directory.
		/// </summary>
		/// <param name="directory">The directory.</param>
		public void AddExclusionFilter(string directory)
		{
			Log.DebugMessage(CacheId, "AddExclusionFilter on CacheId:{0} with directory:{1}", CacheId, directory);
			this.m_exclusionFilter.Add(directory);

			// The filter is kept both here, for the request checks, and in the cache, so the
			// updater skips that directory.
			m_cache.AddExclusionFilter(directory);
		}

		/// <summary>
		/// returns true if a cache update is in progress.
		/// </summary>
		public bool IsUpdating
		{
			get
			{
				return m_cache.IsUpdating;
			}
		}

		/// <summary>
		/// Returns the number of seconds until next cachupdate
		/// </summary>
		public int NextUpdate
		{
			get
			{
				return m_cache.NextUpdate;
			}
		}

		private bool IsOffline
		{
			// NextUpdate == -1 means no further update is scheduled, which is taken as offline;
			// test mode is never offline.
			get { return (_test ? false : NextUpdate == -1); }
		}

		private void Invalidate(string reason, string path)
		{
			// The cache is invalidated before subscribers are told, so handlers already see it as
			// invalid.
			m_cache.Invalidate();
			if (CacheInvalidated != null)
			{
				CacheInvalidated(this, new CacheInvalidatedEventArgs(path, reason));
			}
		}

	}
}
