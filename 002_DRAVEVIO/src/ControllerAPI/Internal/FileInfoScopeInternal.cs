/*
 * Ties a file's lifetime to a using scope, so that disposing this struct deletes the wrapped file
 * from disk.
 */
using System;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    internal struct FileInfoScopeInternal : IDisposable
    {
        private System.IO.FileInfo _file;

        public FileInfoScopeInternal(System.IO.FileInfo file)
        {
            // Null is rejected with InvalidOperationException, so instances built through this
            // constructor always hold a file for Dispose to delete.
            if (file == null)
            {
                throw new InvalidOperationException();
            }

            _file = file;
        }

        public System.IO.FileInfo File
        {
            get { return _file; }
        }

        public void Dispose()
        {
            _file.Delete();
        }
    }
}
