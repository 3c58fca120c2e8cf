/*
 * Exposes one replica file through IFile, sending every read and write to the shared replica
 * object by this file's Path. Change notification is lazy: the replica-wide FileChanged event is
 * subscribed only while at least one local handler is attached, and each replica event is
 * forwarded only when its path matches this file. The temp-file helpers keep a copy in a per-cache
 * folder under the system temp directory. CreateTempFile fills that copy from the replica, and
 * SaveTempFile pushes it back through Write.
 */
using System;
using System.IO;
using System.Text;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using FileSystemInfo = DRAVEVIO.Robotics.Paint.IO.FileSystem.FileSystemInfo;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Replica
{
    /// <summary>
    /// An implementation of IFile.
    /// </summary>
    internal class File : FileServiceInfo, IFile
    {
        /// <summary>
        /// A reference to the main class in the Replica (the DRAVEVIO.Robotics.Paint.RobView.Replica.Replica class).
        /// </summary>
        protected IReplicaBase _robViewReplica;

        /// <summary>
        /// Local subscribers. OnFileChanged invokes them, and only after the path filter in
        /// m_robViewReplica_FileChanged has passed.
        /// </summary>
        private event EventHandler<FileChangedEventArgs> _fileChanged;

        /// <summary>
        /// Number of add calls minus remove calls. The forwarding handler is attached to the
        /// replica while this is above zero.
        /// </summary>
        private int _connectedToEventCount;

        private bool _createdOnRobot = false;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="fileSystemInfo"></param>
        /// <param name="robViewReplica"></param>
        /// <param name="replicaId"></param>
        internal File(FileSystemInfo fileSystemInfo, IReplicaBase robViewReplica, string replicaId, bool createdOnRobot = true)
            : base(fileSystemInfo, replicaId)
        {
            _robViewReplica = robViewReplica;
            _createdOnRobot = createdOnRobot;
        }

        private void m_robViewReplica_FileChanged(object sender, FileChangedEventArgs e)
        {
            // The replica raises this for changes to any file, so the path comparison keeps other
            // files' changes from reaching this file's subscribers.
            if (FileSystemPath.ComparePath(Path, e.FileServiceInfo.Path))
            {
                OnFileChanged(e);
            }
        }

        /// <summary>
        /// Raises when the file has changed
        /// </summary>
        protected void OnFileChanged(FileChangedEventArgs e)
        {
            if (_fileChanged != null)
            {
                _fileChanged(this, e);
            }
        }

        #region IFile implementation

        /// <see cref="IFile.FileChanged"/>
        public event EventHandler<FileChangedEventArgs> FileChanged
        {
            add
            {
                _fileChanged += value;
                // The lock keeps the counter check and update atomic, so concurrent adds cannot
                // attach the forwarding handler twice and removes cannot detach it early.
                lock (this)
                {
                    if (_connectedToEventCount == 0)
                    {
                        // Only the first subscriber attaches the handler. For example, three
                        // subscribers give a count of 3 with one replica handler.
                        _robViewReplica.FileChanged += new EventHandler<FileChangedEventArgs>(m_robViewReplica_FileChanged);
                    }

                    _connectedToEventCount++;
                }                
            }
            remove
            {
                _fileChanged -= value;
                lock (this)
                {
                    _connectedToEventCount--;
                    if (_connectedToEventCount == 0)
                    {
                        // The new delegate compares equal to the one added earlier because it has
                        // the same target and method, so this detaches that handler.
                        _robViewReplica.FileChanged -= new EventHandler<FileChangedEventArgs>(m_robViewReplica_FileChanged);
                    }                    
                }
            }
        }

        /// <see cref="IFile.Write"/>
        public void Write(Stream stream)
        {
            // Hands the caller's stream to the replica to be saved under this file's Path.
            _robViewReplica.Save(Path, stream);
        }

        /// <see cref="IFile.GetReadStream"/>
        public Stream GetReadStream()
        {
            return _robViewReplica.Get(Path);
        }

        /// <see cref="IFile.GetWriteStream"/>
        public Stream GetWriteStream()
        {
            // Unlike GetReadStream, writing goes through a ReplicaStream bound to both the replica
            // and this file.
            return new ReplicaStream(_robViewReplica, this);
        }

        /// <see cref="IFile.CreateTempFile"/>
        public string CreateTempFile()
        {
            string path = GetTempFileName();
            FileStream fs = null;
            Stream sr = null;
            try
            {
                // File.Create overwrites any earlier temp copy with the same path.
                fs = System.IO.File.Create(path);                
                sr = GetReadStream();

                // The buffer is sized from the read stream's Length, so that stream must report a
                // length, and the whole file is held in memory.
                byte[] buffer = new byte[sr.Length];

                int total = 0, read;
                // Read may return fewer bytes than asked, so the loop continues until the buffer
                // is full or Read returns 0. For example, with a length of 10, reads of 6 and then
                // 4 give a total of 10.
                while (total < buffer.Length && (read = sr.Read(buffer, total, buffer.Length - total)) > 0)
                {
                    total += read;
                }

                fs.Write(buffer, 0, total);

                fs.Flush();
            }
            finally
            {
                // Both streams are closed even if copying throws, and the path is returned only on
                // success.
                if (fs != null)
                    fs.Close();

                if (sr != null)
                    sr.Close();
            }


            return path;
        }


        /// <see cref="IFile.GetPathToTempFile"/>
        public string GetPathToTempFile()
        {
            // Computes the path without copying anything, although GetTempFileName still creates
            // the cache folder.
            return GetTempFileName();
        }

        /// <see cref="IFile.SaveTempFile"/>
        public void SaveTempFile()
        {
            string path = GetTempFileName();
            FileStream fs = null;
            try
            {
                // OpenOrCreate with read access means a missing temp copy is created empty, and
                // Write then receives an empty stream.
                fs = System.IO.File.Open(path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);
                Write(fs);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <see cref="IFile.ReadToEnd"/>
        public string ReadToEnd()
        {
            string returnValue = null;

            StreamReader sr = null;
            try
            {
                // Bytes are decoded with code page 1252. Closing the reader also closes the
                // replica read stream.
                sr = new StreamReader(GetReadStream(), Encoding.GetEncoding(1252));
                returnValue = sr.ReadToEnd();
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
            return returnValue;
        }

        /// <summary>
        /// This method implements the IFile.ToString() method. The string representation of an IFile object.
        /// </summary>
        /// <returns>The string representation of an IFile object.</returns>
        public override string ToString()
        {
            return Name;
        }

        #endregion IFile implementation

        private string GetTempFileName()
        {
            // For example, a temp path of C:\Temp\, CacheId abc and Name prog.txt give
            // C:\Temp\abc\prog.txt.
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), _robViewReplica.CacheId);
            if (!System.IO.Directory.Exists(tempPath))
                System.IO.Directory.CreateDirectory(tempPath);
            
            
            tempPath = System.IO.Path.Combine(tempPath, Name);

            return tempPath;
        }


    }


    

}
