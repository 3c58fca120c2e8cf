using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// The purpose of this type is to make sure the file is deleted when leaving
    /// the using-block.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", Justification = "This is not what the rule was meant for.")]
    struct FileInfoScope : IDisposable
    {
        /// <summary>
        /// This struct is meant to be used in a using block. A default instance has a null file and
        /// throws on Dispose.
        /// </summary>
        FileInfo _file;

        /// <summary>
        /// A null file is rejected at construction, so Dispose always has a file to delete.
        /// </summary>
        public FileInfoScope(FileInfo file)
        {
            if (file == null)
            {
                throw new InvalidOperationException();
            }
            _file = file;
        }


        public FileInfo File
        {
            get
            {
                return _file;
            }
        }

        /// <summary>
        /// Deletes the file when the scope ends, whether or not the block succeeded.
        /// </summary>
        public void Dispose()
        {
            _file.Delete();
        }
    }
}
