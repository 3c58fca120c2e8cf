/*
 * Serves directory listings, existence checks and file reads from a local folder that a
 * LocalCacheUpdater2 keeps filled from a FileService. Callers pass slash-rooted paths such as
 * /dir/f.txt. GetFullPath maps them into the root folder, and CreateRelativePath maps disk paths
 * back, so listing results can be passed straight into further calls. The one-argument GetDir,
 * FileExists and Get hold the updater's LockObject, the same object GetCacheLockObject returns.
 * Deleting the cache walks the folder depth-first and raises a static event for each directory and
 * file before removing it.
 */
using System;using System.Threading;
using System.IO;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local
{
    /// <summary>
    /// Carries a path that DeleteDirectory is handling; Scanning is true for a directory about to
    /// be listed and false for a file about to be deleted.
    /// </summary>
    public class LocalCacheDeletionPathEventArgs : EventArgs
    {
        private string _path;
        private bool _scanning;

        public LocalCacheDeletionPathEventArgs(string path, bool scanning)
        {
            _scanning = scanning; 
            _path = path;
        }

        public bool Scanning
        {
            get{ return _scanning; }
        } 

        public string Path
        {
            get{ return _path;}
        }
    }

    public class LocalCache : ICache
    {
        private FileService m_fileService;
        private string m_replicaId;
        LocalCacheUpdater2 m_cacheUpdater;
        private string m_Root;
        // Events
        public static event EventHandler<LocalCacheDeletionPathEventArgs> LocalCacheDeletionPath;

        public LocalCache(FileService fileService, CacheFileService cacheFileService, string replicaId, string root)
        {
            m_replicaId = replicaId;

            m_Root = root;

            m_fileService = fileService;
            CreateCacheDir(); 
            // CreateUpdater is virtual and runs inside this constructor, so an override executes
            // before a derived class's constructor body and cannot rely on that class's fields.
            m_cacheUpdater = CreateUpdater(fileService, cacheFileService, replicaId, root);

            // add special exclusion filters
            m_cacheUpdater.AddExclusionFilter("/.git");
            m_cacheUpdater.AddExclusionFilter("/.gitignore");
        }


        /// <summary>
        /// The updater that mirrors the file service into the cache folder.
        /// </summary>
        internal virtual LocalCacheUpdater2 CreateUpdater(FileService fileService, CacheFileService cacheFileService, string replicaId, string root)
        {
            return new LocalCacheUpdater2(fileService, cacheFileService, replicaId, root);
        }

        public void Invalidate()
        {
            m_cacheUpdater.Invalidate();
        }

        public object GetCacheLockObject()
        {
            return m_cacheUpdater.LockObject;
        }

        private string CachePath
        {
            get{ return m_Root;}
        }

        public bool IsValid
        {
            get { return m_cacheUpdater.IsValid; }
        }

        public string ReplicaId
        {
            get{ return m_replicaId;}
        }
        
        public System.Collections.ObjectModel.Collection<FileSystemInfo> GetDir(string path)
        {
            // Only this overload takes the lock; the two- and three-argument overloads do not.
            lock(m_cacheUpdater.LockObject)
                return GetDir(path, null);
        }
        
        public System.Collections.ObjectModel.Collection<FileSystemInfo> GetDir(string path, string searchPattern)
        {
            // An empty pattern means no filter, the same as null.
            if(searchPattern != null && searchPattern.Length == 0)
                searchPattern = null;

            System.Collections.ObjectModel.Collection<FileSystemInfo> fileSystemInfo = new System.Collections.ObjectModel.Collection<FileSystemInfo>();  
            string fullPath = GetFullPath(path);
            // Directories are listed before files, and both use the same pattern.
            FindDirectories(fileSystemInfo, fullPath, searchPattern);            
            FindFiles(fileSystemInfo, fullPath, searchPattern);
            return fileSystemInfo;
        }
        
        public System.Collections.ObjectModel.Collection<FileSystemInfo> GetDir(string path, string searchPattern, SearchOption searchOption)
        {
            if(searchOption == SearchOption.TopDirectoryOnly)
                return GetDir(path, searchPattern);

            System.Collections.ObjectModel.Collection<FileSystemInfo> result = new System.Collections.ObjectModel.Collection<FileSystemInfo>();

            // The unfiltered listing drives the recursion, so subfolders are searched even when
            // their own names do not match. With pattern *.txt and a folder a, files under a are
            // still found.
            System.Collections.ObjectModel.Collection<FileSystemInfo> subDirs = GetDir(path);

            AddRange(result, GetDir(path, searchPattern));

            foreach(FileSystemInfo dir in subDirs)
            {
                if(dir.IsDirectory)
                {
                    // dir.Path is the relative path from CreateRelativePath, which GetFullPath
                    // turns back into the disk folder.
                    AddRange(result, GetDir(dir.Path, searchPattern, searchOption));
                }
            }

            return result;
        }

        private void AddRange(System.Collections.ObjectModel.Collection<FileSystemInfo> fileSystemInfo, System.Collections.ObjectModel.Collection<FileSystemInfo> collection)
        {
            foreach(FileSystemInfo f in collection)
            {
                fileSystemInfo.Add(f);
            }
        }

        public bool FileExists(string path)
        {
            lock(m_cacheUpdater.LockObject)
                return File.Exists(GetFullPath(path));
        }
        
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(GetFullPath(path));
        }
        
        public Stream Get(string path)
        {
            lock(m_cacheUpdater.LockObject)
            {
                string fullPath = GetFullPath(path);
                // A directory is turned away with IOException, and a missing file makes File.Open
                // throw.
                if(Directory.Exists(fullPath))
                {
                    throw new IOException("path is directory not a file");
                }

                // The whole file is copied into memory and the copy is rewound, so the caller gets
                // a stream independent of the file handle and of the lock.
                MemoryStream stream = new MemoryStream(); 

                FileStream file = null;
                //try to open the file 
                try
                {
                    file = File.Open(fullPath, FileMode.Open, FileAccess.Read , FileShare.Read);
                    byte[] buffer = new byte[file.Length];
                    file.Read(buffer, 0, buffer.Length);

                    stream.Write(buffer, 0, buffer.Length);
                    stream.Seek(0,SeekOrigin.Begin);
                } 
                finally
                {
                    if(file != null)
                    {
                        file.Close();
                    }
                }

                return stream;
            }
        }

        public void UpdateCache()
        {
            // Locks the updater object itself, which serializes UpdateCache calls; the readers use
            // LockObject instead.
            lock(m_cacheUpdater)
            {
                m_cacheUpdater.UpdateCache();
            }
        }

        public void Start()
        {
            m_cacheUpdater.Start();
        }

        public void Stop()
        {
            m_cacheUpdater.Stop();
        }
        
        public void DeleteCache()
        {
            if(System.IO.Directory.Exists(CachePath))
            {
                DeleteDirectory(CachePath);
            }
        }

        /// <summary>
        /// Deletes depth-first: the folder is announced, its files are announced and deleted, and
        /// its subfolders are removed recursively. Last, the now-empty folder is deleted without
        /// recursion. For root containing f and sub/g, events come in the order root, f, sub, g.
        /// </summary>
        public static void DeleteDirectory(string target_dir)
        {
            if (LocalCacheDeletionPath != null)
            {
                LocalCacheDeletionPath.Invoke(null, new LocalCacheDeletionPathEventArgs(target_dir, true));
            }

            string[] files = System.IO.Directory.GetFiles(target_dir);
            string[] dirs = System.IO.Directory.GetDirectories(target_dir);

            foreach (string file in files)
            {
                if (LocalCacheDeletionPath != null)
                {
                    LocalCacheDeletionPath.Invoke(null, new LocalCacheDeletionPathEventArgs(file, false));
                }
                // Clears read-only and other attributes, because File.Delete refuses read-only
                // files.
                File.SetAttributes(file, FileAttributes.Normal);
                System.IO.File.Delete(file);
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            System.IO.Directory.Delete(target_dir, false);
        }

        public void AddExclusionFilter(string directory)
        {
            m_cacheUpdater.AddExclusionFilter(directory);
        }

        public void Pause()
        {
            m_cacheUpdater.Pause();
        }

        internal void CreateCacheDir()
        {
            try
            {
                if(!Directory.Exists(CachePath))
                {
                    Directory.CreateDirectory(CachePath);
                }
            }
            catch(IOException e)
            {
                
                // Retries every 300 ms for as long as the message says the path is in use; any
                // other IOException is swallowed and construction goes on.
                if(e.Message.StartsWith("The process cannot access the file"))
                {
                    Thread.Sleep(300);
                    CreateCacheDir();
                }
                
            }
        }
        
        private void FindFiles(System.Collections.ObjectModel.Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
        {
            if(fileSystemInfo != null)
            {
                string[] files = null;

                if(searchPattern == null)
                {
                    files = Directory.GetFiles(fullPath);
                }
                else
                {
                    files = Directory.GetFiles(fullPath, searchPattern);
                }
                
                foreach(string file in files)
                {
                    FileInfo fi = new FileInfo(file);

                    fileSystemInfo.Add(ConvertToFileSystemInfo(fi));

                }
            }


        }
        
        private void FindDirectories(System.Collections.ObjectModel.Collection<FileSystemInfo> fileSystemInfo, string fullPath, string searchPattern)
        {
            string[] dirs = null;

            if(searchPattern == null)
            {
                dirs = Directory.GetDirectories(fullPath);
            }
            else
            {
                dirs = Directory.GetDirectories(fullPath, searchPattern);
            }
            
            foreach(string dir in dirs)
            {
                DirectoryInfo di = new DirectoryInfo(dir);
                fileSystemInfo.Add(ConvertToFileSystemInfo(di));
            }
        }

        private FileSystemInfo ConvertToFileSystemInfo(DirectoryInfo dirInfo)
        {
            // Directories are reported with size 0 and the directory flag set; files carry their
            // length.
            return new FileSystemInfo(0, dirInfo.Name, CreateRelativePath(dirInfo.FullName), dirInfo.LastWriteTime, true);
        }

        private FileSystemInfo ConvertToFileSystemInfo(FileInfo fileInfo)
        {
            return new FileSystemInfo(fileInfo.Length, fileInfo.Name, CreateRelativePath(fileInfo.FullName), fileInfo.LastWriteTime, false);
        }

        /// <summary>
        /// Keeps everything after the first path segment equal to the cache root's last folder
        /// name, compared case-sensitively. With root folder Rep1 and disk path ...\Rep1\dir\f.txt,
        /// the result is /dir/f.txt. The root itself gives /, and if no segment matches, the index
        /// ends past the last part, which also gives /.
        /// </summary>
        private string CreateRelativePath(string fullPath)
        {
            string[] splitedCachedPath = FileSystemPath.SplitPath(CachePath);
            string cacheRootFolder = splitedCachedPath[splitedCachedPath.Length -1];
            
            string[] parts = FileSystemPath.SplitPath(fullPath);
            int cacheRootIndex = 0;

            for(cacheRootIndex = 0; cacheRootIndex < parts.Length; cacheRootIndex ++)
            {
                if(parts[cacheRootIndex] == cacheRootFolder)
                {
                    // Steps past the matching segment before breaking, so the root name itself is
                    // left out.
                    cacheRootIndex ++;
                    break;
                }
                else
                {
                    continue;
                }
            }

            string relativePath = "/";
            for(int i = cacheRootIndex; i < parts.Length; i++)
            {
                relativePath = relativePath + parts[i]+ "/";
            }

            // Drops the trailing slash unless the result is just /.
            relativePath = relativePath.Length > 1 ? relativePath.Substring(0, relativePath.Length-1) : relativePath;
            return relativePath;

        }

        private string GetFullPath(string path)
        {
            // Null and / both mean the cache root.
            if(path != null && path != @"/")
            {
                // One leading separator is removed, because Path.Combine returns the second
                // argument unchanged when it is rooted.
                if(path.StartsWith("/") || path.StartsWith(@"\"))
                {
                    path = path.Substring(1);
                }
                return Path.Combine(CachePath, path);
            }
            else
            {
                return CachePath;
            }
        }

        /// <summary>
        /// These status properties pass straight through to the updater.
        /// </summary>
        public TimeSpan TimeToRun
        {
            get
            {
                return m_cacheUpdater.TimeToRun;
            }            
        }

        public bool IsUpdating
        {
            get
            {
                return m_cacheUpdater.IsUpdating;
            }
        }

        public int NextUpdate
        {
            get
            {
                return m_cacheUpdater.NextUpdate;
            }
        }

        public bool IsUpdateCompletedOnce
        {

            get
            {
                return m_cacheUpdater.IsUpdateCompletedOnce;
            }
        }
    }


}
