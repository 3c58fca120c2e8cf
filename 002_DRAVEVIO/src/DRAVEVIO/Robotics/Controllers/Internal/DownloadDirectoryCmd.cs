/*
 * Downloads a controller directory to a local path. Only the source is expanded through the
 * FileSystem; the destination is used as a local path exactly as given. With overwrite set, an
 * existing local directory is deleted before the download; without it, an existing directory makes
 * Execute throw.
 */
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    class DownloadDirectoryCmd : FileSystemCmd
    {
        private string _destination;
        private bool _overwrite;
        private string _source;


        public DownloadDirectoryCmd(string source, string destination, bool overwrite)
        {
            _source = source;
            _destination = destination;
            _overwrite = overwrite;
        }

        public string Destination
        {
            get
            {
                return _destination;
            }
        }


        /// <summary>
        /// The source is checked before the local destination is cleared or rejected, so a
        /// missing source leaves the old local directory in place.
        /// </summary>
        public override void Execute(FileSystem filesystem)
        {
            _source = filesystem.ExpandPath(_source);
            Adapters.FileBrowser browser = filesystem.Browser;
            DemandValidSource(browser);
            DemandValidDestination();
            browser.DownloadDirectory(_source, _destination);
        }


        private void DemandValidDestination()
        {
            bool dirExists = Directory.Exists(_destination);
            if (dirExists)
            {
                if (_overwrite)
                {
                    // Recursive delete: the whole existing local tree, files and subdirectories,
                    // is gone before the download begins.
                    Directory.Delete(_destination, true);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }


        private void DemandValidSource(Adapters.FileBrowser browser)
        {
            if (!browser.DirectoryExists(_source))
            {
                // A missing source is reported as DirectoryNotFoundException, unlike the
                // InvalidOperationException for an existing destination.
                throw new DirectoryNotFoundException();
            }
        }
    }
}
