using System;
using DRAVEVIO.Robotics.Controllers;
using DRAVEVIO.Robotics.Controllers.RapidDomain;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
    /// <summary>
    /// This command calls the host system to perform its task.
    /// </summary>
    internal class CopyDirectoryCmd : FileSystemCmd
    {
        /// <summary>
        /// Initializes a new instance of the CopyDirectoryCmd class.
        /// </summary>
        /// <param name="source">The source directory.</param>
        /// <param name="destination">The destination directory.</param>
        /// <param name="overwrite">Whether to allow clients to delete the destination.</param>
        public CopyDirectoryCmd(string source, string destination, bool overwrite)
            : base()
        {
            _source = source;
            _destination = destination;
            _overwrite = overwrite;
        }

        /// <summary>
        /// Implemented by deriving classes to perform their particular command actions.
        /// </summary>
        /// <param name="filesystem"></param>
        public override void Execute(FileSystem filesystem)
        {
            // Paths are expanded before the existence checks, so those checks test the real
            // locations.
            this.ExpandPaths(filesystem);

            DemandSourceExists(filesystem);
            bool destinationExists = DestinationExists(filesystem);

            if (destinationExists)
            {
                if (_overwrite)
                {
                    DeleteDestination(filesystem);
                }
                else
                {
                    // The copy is refused when the destination exists and overwrite was not
                    // allowed. A missing source is also reported as InvalidOperationException.
                    throw new InvalidOperationException();
                }
            }

            CopyDirectory(filesystem);
        }

        /// <summary>
        /// Copies a directory recursively.
        /// </summary>
        /// <param name="filesystem"></param>
        private void CopyDirectory(FileSystem filesystem)
        {
            filesystem.Browser.CopyLocalDirectory(_source, _destination);
        }
        /// <summary>
        /// Demands that the source directory exist.
        /// </summary>
        /// <param name="filesystem"></param>
        private void DemandSourceExists(FileSystem filesystem)
        {
            if (!filesystem.Browser.DirectoryExists(_source))
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Deletes the destination directory.
        /// </summary>
        /// <param name="filesystem"></param>
        private void DeleteDestination(FileSystem filesystem)
        {
            // The true argument removes the destination together with everything it contains.
            filesystem.Browser.RemoveDirectoryW(_destination, true);
        }

        /// <summary>
        /// Determines whether the destination exists.
        /// </summary>
        /// <param name="filesystem"></param>
        /// <returns></returns>
        private bool DestinationExists(FileSystem filesystem)
        {
            return filesystem.Browser.DirectoryExists(_destination);
        }
        /// <summary>
        /// Expands the source and destination paths passed to this command.
        /// </summary>
        /// <param name="filesystem"></param>
        private void ExpandPaths(FileSystem filesystem)
        {
            _source = filesystem.ExpandPath(_source);
            _destination = filesystem.ExpandPath(_destination);
        }
        // Member variables.
        private string _source;
        private string _destination;
        private bool _overwrite;

    }
}
