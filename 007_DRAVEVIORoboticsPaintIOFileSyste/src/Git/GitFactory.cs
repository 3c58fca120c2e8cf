namespace DRAVEVIO.Robotics.Paint.IO.FileSystem.Cache.Git
{
    /// <summary>
    /// Creates git-backed local caches; they are kept in the list of <see cref="CacheFactory"/>.
    /// </summary>
    public class GitFactory
    {
        private static GitFactory _current;

        private GitFactory()
        {
        }

        public static GitFactory Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new GitFactory();
                }
                return _current;
            }
        }

        /// <summary>
        /// A git cache of the file service in the local folder root. It starts updating on
        /// <see cref="CacheFileService.Start"/>.
        /// </summary>
        public CacheFileService CreateLocalCache(FileService fileService, string name, string root, bool test)
        {
            GitFileService gitFileService = new GitFileService(fileService, name, root, CacheType.Local, false, test);
            CacheFactory.Current.Add(gitFileService);
            return gitFileService;
        }

        public CacheFileService GetCacheFileService(string name)
        {
            return CacheFactory.Current.GetCacheFileService(name);
        }
    }
}
