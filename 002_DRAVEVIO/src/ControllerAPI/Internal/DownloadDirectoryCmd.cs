/*
 * Downloads a controller directory to a local path. Only the source is expanded and checked
 * through the controller's browser; the destination is a local path checked with System.IO and
 * used as given.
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
		public override void Execute(FileSystemInternal filesystem)
		{
			_source = filesystem.ExpandPath(_source);

			Adapters.FileBrowser browser = filesystem.Browser;

			// The source is checked first, so a missing source throws DirectoryNotFoundException
			// before any local directory is deleted.
			this.DemandValidSource(browser);

			this.DemandValidDestination();

			browser.DownloadDirectory(_source, _destination);
		}

		private void DemandValidDestination()
		{
			// Without overwrite, an existing local destination throws InvalidOperationException.
			if (Directory.Exists(_destination))
			{
				if (_overwrite)
				{
					// Overwrite removes the existing destination directory and its contents.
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
			if (!(browser.DirectoryExists(_source)))
			{
				throw new DirectoryNotFoundException(_source);
			}
		}
	}
}
