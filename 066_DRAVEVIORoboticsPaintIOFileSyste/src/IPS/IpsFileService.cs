using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;
namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.IPS
{
	/// <summary>
	/// Implements an IpsFileService.
	/// 
	/// The IPS file service is a FileService that wraps a CacheFileService accessing an IPS file share.
	/// It encapsulates that CacheFileService and enhances the FilePath.
	/// </summary>
	public class IpsFileService : CacheFileService
	{
		#region private members
		/// <summary>
		/// A FileService that lives above this one
		/// Used so we can inherit all the functionality the the FileService has
		/// </summary>
		private CacheFileService _cacheFileService;
		/// <summary>
		/// The Cache Id for this service
		/// </summary>
		private string _cacheId;
		/// <summary>
		/// Define to get to our subscription of the CacheFileUpdateComplete event
		/// </summary>
		private EventHandler<CacheFileUpdateCompleteEventArgs> _cacheFileUpdateComplete;
		/// <summary>
		/// A subscription to the CacheFileService's CacheFileUpdateComplete event
		/// </summary>
		public override event EventHandler<CacheFileUpdateCompleteEventArgs> CacheFileUpdateComplete
		{
			// The event subscribes to the inner service only when the first local handler is
			// added, so the inner service holds at most one subscription from this wrapper.
			add
			{
				if (_cacheFileUpdateComplete == null)
				{
					_cacheFileService.CacheFileUpdateComplete += new EventHandler<CacheFileUpdateCompleteEventArgs>(IpsFileService_CacheFileUpdateComplete);
				}
				_cacheFileUpdateComplete += value;
			}
			remove
			{
				// When the last local handler is removed, the inner subscription is dropped as
				// well, so the wrapper no longer receives events.
				_cacheFileUpdateComplete -= value;
				if (_cacheFileUpdateComplete == null)
				{
					_cacheFileService.CacheFileUpdateComplete -= IpsFileService_CacheFileUpdateComplete;
				}
			}
		}

		/// <summary>
		/// Handle the CacheFileUpdateCompleteEvent from our CacheFileService to change the paths if they are within the ips directory
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void IpsFileService_CacheFileUpdateComplete(object sender, CacheFileUpdateCompleteEventArgs e)
		{
			// Only updates inside the ipsdata share are forwarded; others are dropped. The path is
			// rewritten to be share-relative so subscribers see the same paths that this service
			// accepts.
			if (e.FileSystemInfo.Path.StartsWith(_ipsPath))
			{
				CacheFileUpdateCompleteEventArgs args = new CacheFileUpdateCompleteEventArgs(
					new FileSystemInfo(e.FileSystemInfo.Size, e.FileSystemInfo.Name, GetIpsRelativePath(e.FileSystemInfo.Path),
						e.FileSystemInfo.LastModified, e.FileSystemInfo.IsDirectory), e.CacheAction, e.RunTime);
				_cacheFileUpdateComplete(this, args);
			}
		}
		#endregion

		#region private fields
		/// <summary>
		/// The Ips path to be prepended to each path
		/// </summary>
		private readonly string _ipsPath = @"/ipsdata/node1/";
		#endregion

		#region C'tor
		/// <summary>
		/// A c'tor for the IpsFileService
		/// </summary>
		/// <param name="cacheFileService"></param>
		/// <param name="cacheId"></param>
		public IpsFileService(CacheFileService cacheFileService, string cacheId)
		{
			// The wrapped service does all the work; this class only translates paths on the way
			// in and on the way out.
			_cacheId = cacheId;
			_cacheFileService = cacheFileService;
		}
		#endregion

		#region private helper methods
		/// <summary>
		/// Helper method to return the path relative to the Ips production directory
		/// </summary>
		/// <param name="path">A Path on the Controller</param>
		/// <returns>The Path with the Ips file share path appended to it</returns>
		private string GetIpsFullPath(string path)
		{
			// If this is already an ipsPath then don't mess with it
			if (path.Contains(_ipsPath))
			{
				// Contains matches the prefix anywhere in the path, so any path that already
				// includes it is passed through unchanged.
				return path;
			}   
			
            // Leading slashes are trimmed so Path.Combine appends to the prefix instead of
            // replacing it, for example "/job/a.txt" becomes "/ipsdata/node1/job/a.txt".
            return Path.Combine(_ipsPath, path.TrimStart(new char[] { '/' }));
		}

		/// <summary>
		/// This method changes a full Ips path to a relative one by removing the _ipsPath from the path
		/// </summary>
		/// <param name="path">Path to split</param>
		/// <returns>The partial path</returns>
		private string GetIpsRelativePath(string path)
		{
			if (path.StartsWith(_ipsPath))
			{
				// The prefix is replaced with "/", for example "/ipsdata/node1/job/a.txt" becomes
				// "/job/a.txt". Replace also rewrites any later repeat of the prefix.
				path = path.Replace(_ipsPath, @"/");
			}
			return path;
		}

		/// <summary>
		/// Splits all the paths in the supplied FileSystemInfo instances
		/// </summary>
		/// <param name="fileInfos">A collection of FileSystemInfo instances</param>
		/// <returns>A collection of FileSystemInfo instances with modified file paths</returns>
		private Collection<FileSystemInfo> ChangeToIpsRelativePaths(Collection<FileSystemInfo> fileInfos)
		{
			// The entries are changed in place and the same collection is returned. A null listing
			// from the inner service would throw here.
			foreach (FileSystemInfo fileInfo in fileInfos)
			{
				fileInfo.ChangePath(GetIpsRelativePath(fileInfo.Path));
			}
			return fileInfos;
		}
		#endregion
		#region Overridden abstract methods
		
		/// <summary>
		/// Used to identify the service
		/// </summary>
		public override string CommunicationType
		{
			get { return "IPS - " + _cacheFileService.CommunicationType; }
		}


		/// <summary>
		/// Determines if the service is connected
		/// </summary>
		public override bool Connected
		{
			get { return _cacheFileService.Connected; }
		}


		/// <summary>
		/// See <see cref="FileService.GetDir"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override Collection<FileSystemInfo> GetDir(string path)
		{
			// The path is mapped into the share on the way in, and the results are mapped back to
			// share-relative paths.
			return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path)));
		}

		/// <summary>
		/// See <see cref="FileService.GetDir"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="searchPattern"></param>
		/// <returns></returns>
		public override Collection<FileSystemInfo> GetDir(string path, string searchPattern)
		{
			return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern));
		}

		/// <summary>
		/// See <see cref="FileService.GetDir"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="searchPattern"></param>
		/// <param name="searchOption"></param>
		/// <returns></returns>
		public override Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
		{
			return ChangeToIpsRelativePaths(_cacheFileService.GetDir(GetIpsFullPath(path), searchPattern, searchOption));
		}

		/// <summary>
		/// See <see cref="FileService.DeleteFile"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void DeleteFile(string path, string userName, string userComment)
		{
			_cacheFileService.DeleteFile(GetIpsFullPath(path), userName, userComment);
		}

		/// <summary>
		/// See <see cref="FileService.FileExists"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override bool FileExists(string path)
		{
			return _cacheFileService.FileExists(GetIpsFullPath(path));
		}

		/// <summary>
		/// See <see cref="FileService.CreateDirectory"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void CreateDirectory(string path, string userName, string userComment)
		{
			_cacheFileService.CreateDirectory(GetIpsFullPath(path), userName, userComment);
		}

		/// <summary>
		/// See <see cref="FileService.DeleteDirectory"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void DeleteDirectory(string path, string userName, string userComment)
		{
			_cacheFileService.DeleteDirectory(GetIpsFullPath(path), userName, userComment);
		}


		/// <summary>
		/// See <see cref="FileService.DirectoryExists"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override bool DirectoryExists(string path)
		{
			return _cacheFileService.DirectoryExists(GetIpsFullPath(path));
		}

		/// <summary>
		/// See <see cref="FileService.Rename"/>
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="newPath"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void Rename(string oldPath, string newPath, string userName, string userComment)
		{
			_cacheFileService.Rename(GetIpsFullPath(oldPath), GetIpsFullPath(newPath), userName, userComment);
		}

		/// <summary>
		/// See <see cref="FileService.RenameDir"/>
		/// </summary>
		/// <param name="oldPath"></param>
		/// <param name="newPath"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void RenameDir(string oldPath, string newPath, string userName, string userComment)
		{
			_cacheFileService.RenameDir(GetIpsFullPath(oldPath), GetIpsFullPath(newPath), userName, userComment);
		}

		/// <summary>
		/// See <see cref="FileService.GetFile"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override Stream GetFile(string path)
		{
			return _cacheFileService.GetFile(GetIpsFullPath(path));
		}

		/// <summary>
		/// See <see cref="FileService.Put"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="stream"></param>
		public override void Put(string path, Stream stream)
		{
			_cacheFileService.Put(GetIpsFullPath(path), stream);
		}

		/// <summary>
		/// See <see cref="FileService.Put"/>
		/// </summary>
		/// <param name="path"></param>
		/// <param name="stream"></param>
		/// <param name="userName"></param>
		/// <param name="userComment"></param>
		public override void Put(string path, Stream stream, string userName, string userComment)
		{
			_cacheFileService.Put(GetIpsFullPath(path), stream, userName, userComment);
		}

		/// <summary>
		/// See <see cref="CacheFileService.GetDirCached"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override Collection<FileSystemInfo> GetDirCached(string path)
        {
            // Unlike GetDir, the cached listing is returned without converting the paths back, so
            // its entries keep the full ipsdata paths.
            return _cacheFileService.GetDirCached(GetIpsFullPath(path));
        }

		/// <summary>
		/// See <see cref="CacheFileService.GetFileFromCache"/>
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		public override Stream GetFileFromCache(string path)
        {
            return _cacheFileService.GetFileFromCache(GetIpsFullPath(path));
        }

		/// <summary>
		/// See <see cref="CacheFileService.GetExclusionFilter"/>
		/// </summary>
		public override List<string> GetExclusionFilter
        {
            get { return _cacheFileService.GetExclusionFilter;  }
            // The setter ignores assignments; the filter list belongs to the wrapped service.
            set {}
        }

		/// <summary>
		/// Shows Debug Messages
		/// Returns false
		/// </summary>
		public override bool ShowDebugMessages
		{
			// Always false, and setting it has no effect.
			get { return false; }
			set { }
		}

		/// <summary>
		/// The Cache Id associated with this service
		/// </summary>
		public override string CacheId
		{
			get { return _cacheId; }
		}

		/// <summary>
		/// The time it took for the cache service to run
		/// </summary>
		public override TimeSpan TimeToRun
		{
			get { return _cacheFileService.TimeToRun;  }
		}

		/// <summary>
		/// See <see cref="CacheFileService.IsCacheValid"/>
		/// </summary>
		/// <returns></returns>
		public override bool IsCacheValid()
        {
            // Cache state, start, stop, update and delete all belong to the wrapped service. The
            // lifecycle overrides below are no-ops so this wrapper never drives the shared cache.
            return _cacheFileService.IsCacheValid();
        }

		/// <summary>
		/// Does nothing for the IPS File Service as the parent should be doing this
		/// </summary>
		public override void UpdateCache()
		{ }

		/// <summary>
		/// Does nothing for the Ips file service as the parent should do this
		/// </summary>
		public override void Start()
		{ }

		/// <summary>
		/// Does nothing for the Ips file service as the parent should do this
		/// </summary>
		public override void Stop()
		{ }

		/// <summary>
		/// Does nothing for the Ips file service as the parent should do this
		/// </summary>
		public override void Pause()
		{ }

		/// <summary>
		/// Does nothing for the Ips File Service as the parent should do this
		/// </summary>
		internal override void DeleteCache()
		{ }

		/// <summary>
		/// Tell the parent to add the directory
		/// </summary>
		/// <param name="directory"></param>
		public override void AddExclusionFilter(string directory)
		{
			// Exclusions are added to the wrapped service's filter, so they affect every user of
			// that cache.
			_cacheFileService.AddExclusionFilter(directory);
		}

		/// <summary>
		/// See <see cref="CacheFileService.IsUpdating"/>
		/// </summary>
		public override bool IsUpdating
		{
			get { return _cacheFileService.IsUpdating;  }
		}
		
		/// <summary>
		/// See <see cref="CacheFileService.NextUpdate"/>
		/// </summary>
		public override int NextUpdate
		{
			get { return _cacheFileService.NextUpdate;  }
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Handles our disposal 
		/// </summary>
		public override void Dispose()
		{
			// Only the event subscription is released; the wrapped service is not disposed because
			// it is shared and not owned here.
			if (_cacheFileService != null)
			{
				_cacheFileService.CacheFileUpdateComplete -= IpsFileService_CacheFileUpdateComplete;
			}
		}
		#endregion
	}
}
