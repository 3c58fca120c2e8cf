using System;
using System.Threading;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    // Wraps a file to be temporary and forces it to be deleted when disposed.
    // Intended to be used for temporary downloaded copies of files.
    internal class TemporaryFile : IDisposable
    {
        /// <summary>
        /// The file is not deleted here; ownership passes to this object and ends at Dispose.
        /// </summary>
        public TemporaryFile(System.IO.FileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException();

            _file = file;
        }

        public System.IO.FileInfo File
        {
            get { return _file; }
        }

        public void Dispose()
        {
            // Try to delete the file.
            // Don't let errors prevent disposal.

            for (int itry = 0; itry < 3; itry++)
            {
                // Up to three attempts, with 100 ms pauses between them, because another handle
                // may still be holding the file.
                if (itry > 0)
                    Thread.Sleep(100);

                try
                {
                    _file.Delete();
                    break;
                }
                catch
                {
                }
            }
        }

        private System.IO.FileInfo _file;
    }
}
