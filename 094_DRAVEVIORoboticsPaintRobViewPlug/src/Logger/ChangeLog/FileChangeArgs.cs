/*
 * Data object for one file change, holding the change type, stream size, new and old paths and a
 * cache id. The file name is taken from the path once, in the constructor, and no value can be
 * changed afterwards.
 */
using System.IO;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.ChangeLog
{
    /// <summary>
    /// Contains data about file change.
    /// </summary>
    public class FileChangeArgs
    {        
        private FileChangeType _changeType;
        private long _streamSize;
        private string _path;
        /// <summary>
        /// Previous path of the file, kept as passed and possibly null.
        /// </summary>
        private string _oldPath;
        private string _name;
        private string _cacheId;

        #region Constructor
        /// <summary>
        /// Name is derived here, for example "dir/sub/file.txt" gives "file.txt"; a null path gives
        /// a null name, and a path ending in a separator gives an empty one.
        /// </summary>
        public FileChangeArgs(FileChangeType changeType, long streamSize, string path, string oldPath, string cacheId)
        {
            _changeType = changeType;
            _cacheId = cacheId;          
            _streamSize = streamSize;
            _path = path;
            _name = System.IO.Path.GetFileName(path);
            _oldPath = oldPath;
        }
        
        #endregion

        #region Properties
        public FileChangeType ChangeType
        {
            get
            {
                return _changeType;
            }
        }

        public string CacheId
        {
            get
            {
                return _cacheId;
            }
        }


        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
        }

        public string OldPath
        {
            get
            {
                return _oldPath;
            }
        }

        /// <summary>
        /// Size as passed by the creator; the class does not check it against the file.
        /// </summary>
        public long StreamSize
        {
            get
            {
                return _streamSize;
            }
        }
        
        #endregion

    }
}
