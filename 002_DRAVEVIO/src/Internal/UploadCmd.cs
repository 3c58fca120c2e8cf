/*
 * Two file system commands upload a local directory or file to the controller. Each expands the
 * remote path, checks that the local source exists, and where the target already exists either
 * throws InvalidOperationException or, with overwrite set, removes it before uploading.
 */
using System;
using System.IO;

namespace Internal
{
	internal class UploadDirectoryCmd : FileSystemCmd
	{
		private string _destination;

		private bool _overwrite;

		private string _source;

		public UploadDirectoryCmd(string source, string destination, bool overwrite)
		{
			_destination = destination;
			_source = source;
			_overwrite = overwrite;
		}

		public string Destination
		{
			get
			{
				return _destination;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
			// Stored back, so Destination returns the expanded path after Execute.
			_destination = filesystem.ExpandPath(_destination);

            DemandValidSource();
            Adapters.FileBrowser browser = filesystem.Browser;
            DemandValidDestination(browser);
            browser.UploadDirectory(_source, _destination);
		}

		private void DemandValidDestination(Adapters.FileBrowser browser)
		{
			bool flag = browser.DirectoryExists(_destination);
			if (flag)
			{
				if (!_overwrite)
				{
					throw new InvalidOperationException();
				}
				// Removed recursively, so an overwrite replaces the whole directory instead of
				// merging into it.
				browser.RemoveDirectoryW(_destination, true);
			}
		}

		private void DemandValidSource()
		{
			if (!Directory.Exists(_source))
			{
				throw new DirectoryNotFoundException();
			}
		}
	}


	internal class UploadFileCmd : FileSystemCmd
	{
		private string _localPath;

		private bool _overwrite;

		private string _remotePath;

		public UploadFileCmd(string local, string remote, bool overwrite)
		{
			_localPath = local;
			_remotePath = remote;
			_overwrite = overwrite;
		}

		public string Destination
		{
			get
			{
				return _remotePath;
			}
		}

		public override void Execute(FileSystem filesystem)
		{
            Adapters.FileBrowser browser = filesystem.Browser;
            // The local file is checked before the remote path is expanded or queried, so a
            // missing file throws FileNotFoundException first.
            bool flag = !File.Exists(_localPath);
			if (flag)
			{
				throw new FileNotFoundException();
			}
			_remotePath = filesystem.ExpandPath(_remotePath);

            bool flag2 = browser.FileExists(_remotePath);
			if (flag2)
			{
				bool flag3 = !_overwrite;
				if (flag3)
				{
					throw new InvalidOperationException();
				}
                browser.RemoveFile(_remotePath);
			}
            browser.Upload(_localPath, _remotePath);
		}
	}
}
