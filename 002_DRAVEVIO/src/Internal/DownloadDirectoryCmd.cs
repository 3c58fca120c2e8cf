using System;
using System.IO;

using Adapters;
using DRAVEVIO.Robotics.Controllers;

namespace Internal
{
    internal class DownloadDirectoryCmd : FileSystemCmd
    {
        #region Private fields

        private string _destination;
        private bool _overwrite;
        private string _source;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadDirectoryCmd"/> class.
        /// </summary>
        /// <param name = "source">The source.</param>
        /// <param name = "destination">The destination.</param>
        /// <param name = "overwrite">If true overwrite the target file.</param>
        public DownloadDirectoryCmd(string source, string destination, bool overwrite)
        {
            _source = source;
            _destination = destination;
            _overwrite = overwrite;
        }

        #endregion

        #region DirectoryExistsCmd implements

        public string Destination
        {
            get
            {
                return _destination;
            }
        }

        public override void Execute(FileSystem filesystem)
        {
            // Only the controller-side source is expanded; the destination stays a local path as
            // given.
            _source = filesystem.ExpandPath(_source);
            FileBrowser browser = filesystem.Browser;
            DemandValidSource(browser);
            DemandValidDestination();
            browser.DownloadDirectory(_source, _destination);
        }

        #endregion

        private void DemandValidDestination()
        {
            // The destination is a local folder. With overwrite set, it is deleted recursively
            // once the source has been found.
            bool destExists = Directory.Exists(_destination);
            if (destExists)
            {
                if (_overwrite)
                {
                    Directory.Delete(_destination, true);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        private void DemandValidSource(FileBrowser browser)
        {
            if (!browser.DirectoryExists(_source))
            {
                throw new DirectoryNotFoundException();
            }
        }
    }
}
