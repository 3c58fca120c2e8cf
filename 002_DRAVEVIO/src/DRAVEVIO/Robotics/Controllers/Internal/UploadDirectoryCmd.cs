/*
 * Copies a local directory to the controller. An existing destination causes an error unless
 * overwrite is set; with overwrite set, the destination is deleted first.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;
    using System.IO;

    internal class UploadDirectoryCmd : FileSystemCmd
    {
        private string _destination;
        private bool _overwrite;
        private string _source;

        public UploadDirectoryCmd(string source, string destination, bool overwrite)
        {
            this._destination = destination;
            this._source = source;
            this._overwrite = overwrite;
        }

        public override void Execute(FileSystem filesystem)
        {
            this._destination = filesystem.ExpandPath(this._destination);
            // The local source is checked before the destination is touched, so a missing source
            // never causes an existing destination to be deleted.
            this.DemandValidSource();
            Adapters.FileBrowser browser = filesystem.Browser;
            this.DemandValidDestination(browser);
            browser.UploadDirectory(this._source, this._destination);
        }

        private void DemandValidDestination(Adapters.FileBrowser browser)
        {
            // If the destination exists and overwrite is false, this throws
            // InvalidOperationException. If it exists and overwrite is true, it is removed
            // recursively. If it is absent, nothing happens here.
            bool flag = browser.DirectoryExists(this._destination);
            if (flag && (!this._overwrite))
            {
                throw new InvalidOperationException();
            }
            if (flag)
            {
                browser.RemoveDirectoryW(this._destination, true);
            }
        }

        private void DemandValidSource()
        {
            if (!Directory.Exists(this._source))
            {
                throw new DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// Holds the raw argument before Execute and the expanded path afterwards.
        /// </summary>
        public string Destination
        {
            get
            {
                return this._destination;
            }
        }
    }
}
