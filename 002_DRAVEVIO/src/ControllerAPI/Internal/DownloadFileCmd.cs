/*
 * Downloads one controller file to a local path. The source is expanded and checked on the
 * controller; the local destination is used as given.
 */
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	class DownloadFileCmd : FileSystemCmd
	{
		private readonly string _destination;

		private bool _overwrite;

		private string _source;

		public DownloadFileCmd(string source, string destination, bool overwrite)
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
			// A missing source throws before the local file is touched.
			if (!(browser.FileExists(_source)))
			{
				throw new FileNotFoundException("File does not exist: " + _source, _source);
			}

			if (File.Exists(_destination))
			{
				if (!(_overwrite))
				{
					throw new InvalidOperationException(_destination + " already exists and can't be overwritten.");
				}
				else
				{
					// The old local file is removed before the download starts, so it is already
					// gone if the download then fails.
					File.Delete(_destination);
				}
			}

			browser.Download(_source, _destination);
		}
	}
}
