/*
 * Keeps a git-backed local cache in step with the remote file service: each file fetched by the
 * base class gets its version recorded, and a full update ends with a stage and commit.
 */
using DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Local;
using System.IO;

namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    class GitLocalUpdater : LocalCacheUpdater2
    {
        internal GitFileService cacheFileService;
        public GitLocalUpdater(FileService fileservice, GitFileService cacheFileService, string replicaId, string root)
            : base(fileservice, cacheFileService, replicaId, root)
        {
            this.cacheFileService = cacheFileService;
        }

        public override void UpdateCache() 
        {
            base.UpdateCache();
            // Called once base.UpdateCache returns, so the commit covers every change of that
            // pass.
            cacheFileService.StageAndCommitAllIfNotDoneAlready();            
            
        }
        
        protected override void RunGetAction(FileSystemInfo fileSystemInfo)
        {
            
            // Serializes the disk write with other code locking this object; the version save
            // below runs outside the lock.
            lock (cacheFileService._lockGitOperations)
            {
                base.RunGetAction(fileSystemInfo);
            }

            string relativePath = GitFileServiceOperations.GitPath(_root, fileSystemInfo.Path);
            string absolutePath = FileSystemPath.ConvertToLowerUnixPath(_root);

            if (absolutePath.Contains(":"))
            {
                absolutePath = absolutePath.Substring(1);
            }

            // Trimming the leading '/' keeps Path.Combine from treating the path as rooted and
            // dropping _root.
            FileAttributes attr = File.GetAttributes(Path.Combine(_root, fileSystemInfo.Path.TrimStart('/'))); 

            // Only files get a saved version.
            if ((attr & FileAttributes.Directory) != FileAttributes.Directory)
                cacheFileService.SaveFileVersionIfNeeded(relativePath,false);            
        }
    }
}
